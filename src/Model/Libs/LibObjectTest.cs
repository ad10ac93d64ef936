/*
 * Decides whether a bar or assembly library definition can be tried out and, if so, opens the
 * matching parameter dialog for it. CanTestDefinition reads the definition's raw data through a
 * DtaFilePointer and applies a check chosen by object type. TestDefinition needs an Ename in the
 * current drawing. Definitions from a catalogue or library file are therefore first imported into
 * a temporary database that briefly becomes the working database, and the method then calls itself
 * on the imported copy.
 */
using System;
using Ath_CSharp.Models.Libs;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using static Ath_Net.LspDlg;
using static Ath_CSharp.ath;
using BarParmDlg = Ath_CSharp.Dialoge.BarParmDlg;

namespace RalvoNor.Model.Libs
{
    internal class LibObjectTest : ILibObjectTest
    {
        public bool CanTestDefinition(Library source, LibObjectDefinition definition)
        {
            // Only BAR and ASSEMBLY definitions are testable, and any other type returns false
            // before the definition data is read.
            if (definition.ObjectType != LibraryObjectType.BAR &&
                definition.ObjectType != LibraryObjectType.ASSEMBLY)
                return false;

            var data = source.GetDefinitionData(definition);
            // The pointer is disposed when the using block ends, so each per-type check has to
            // finish with it before returning.
            using (DtaFilePointer bgrlib = DtaFilePointer.open(DtaType.BGRLIB, DtaFilePointer.kReadWrite, data))
            {
                switch (definition.ObjectType)
                {
                    case LibraryObjectType.BAR:
                        return CanTestBarDefinition(bgrlib);
                    case LibraryObjectType.ASSEMBLY:
                        return CanTestAssemblyDefinition(bgrlib);
                    default:
                        return false;
                }
            }            
        }


        private static bool CanTestBarDefinition(DtaFilePointer fp)
        {
            return bar_parmp(fp);
        }


        private static bool CanTestAssemblyDefinition(DtaFilePointer fp)
        {
            // An assembly counts as testable when a lookup whose key path ends in "CODE" yields a
            // non-null value.
            return fp.get(new[] { "", "CODE" }) != null;
        }


        public void TestDefinition(Library source , LibObjectDefinition definition, IntPtr ownerWindow)
        {
            if (definition.ObjectType != LibraryObjectType.BAR &&
                definition.ObjectType != LibraryObjectType.ASSEMBLY)
                return;
            
            // Definitions already in the current drawing are tested directly through their entity
            // id.
            if (source.Reader is CurrentDwgLibReader cdlr)
            {
                Ename eid = cdlr.GetSourceId(definition.Id);
                switch (definition.ObjectType)
                {
                    case LibraryObjectType.BAR:
                        TestBarDefinition(eid);
                        break;
                    case LibraryObjectType.ASSEMBLY:
                        TestAssemblyDefinition(eid, ownerWindow);
                        break;
                }
            }
            else
            {
                //Find source id by Definition
                var definitionSource = source.Reader is CatalogueReader cr
                                        ? cr.GetSourceId(definition)
                                        : (source.Reader as LibraryReader)?.GetSourceId(definition);
                // If no source id can be resolved, the definition is simply not tested and the
                // caller is not told.
                if (String.IsNullOrWhiteSpace(definitionSource)) return;

                
                (source.Reader as LibraryReader)?.SetActive(false);
                // The working database is saved so that finally can restore it whether the import
                // and test succeed or throw.
                Database savedDatabase = HostApplicationServices.WorkingDatabase;
                Database tmp = null;
                try
                {
                    tmp = LibraryReader.CreateTempDatabase(savedDatabase);
                    HostApplicationServices.WorkingDatabase = tmp;
                    
                    // The factory builds a CurrentDwg library around a CurrentDwgLibReader, so the
                    // recursive call below takes the direct branch for the imported copy.
                    Library lib = LibraryFactory.Create(source.LibraryType).Create(LibSourceType.CurrentDwg);
                    lib.Load();
                    LibObjectDefinition newDefinition = lib.ImportFrom(source, definition, IntPtr.Zero);
                    TestDefinition(lib, newDefinition, ownerWindow);
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so the caller gets no signal that the test
                    // failed.
                    ExceptionLogger.logException(e);
                }
                finally
                {
                    // The saved database is restored before tmp is disposed, so the host is not
                    // left pointing at a disposed database.
                    HostApplicationServices.WorkingDatabase = savedDatabase;
                    tmp?.Dispose();
                }
            }
        }


        private static void TestBarDefinition(Ename id)
        {
            BarParmDlg.ath_bar_parm_default(id);
        }


        private static void TestAssemblyDefinition(Ename id, IntPtr ownerWindow)
        {
            // call the main bgr parameter dialog
            BgrParm(id, ownerWindow);
        }
    }
}
