/*
 * Tests the command entries against the host. They cover a LISP result-buffer round trip, private
 * argument readers reached by reflection, the execute command's encoding handling, its search-path
 * lookup and command-line output, the paths dialog's accept and cancel, and the statics load-case
 * favourites. Each test gets its own temporary folder and an active document. The constructor and
 * Dispose clear the editor's queued answers, and Dispose sets the *STIK* and *ATH_PATHS*
 * configuration keys to null and removes the ACAD path, so tests of the shared Host collection see
 * no leftovers. Output is checked through Doc.SentStrings, the strings the commands sent to the
 * active document.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Cpl_Net;
using RalvoNor.Commands;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Tests
{
    /// <summary>The entries' own work: the LISP round trip, ath_execute, paths, statics load cases.</summary>
    [Collection("Host")]
    public class EntriesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "entries-" + Guid.NewGuid().ToString("N"));

        public EntriesTests()
        {
            Directory.CreateDirectory(_Dir);
            // Doc and its SentStrings need an active document; one is added only when none is
            // open, so earlier documents are reused.
            if (CoreApp.DocumentManager.MdiActiveDocument == null)
            {
                CoreApp.DocumentManager.Add("Drawing1.dwg");
            }
            // Leftover answers from a failed test would otherwise feed the next test's prompts.
            Editor.Answers.Clear();
        }

        public void Dispose()
        {
            Editor.Answers.Clear();
            Main.cfgSet("*STIK*", null);
            Main.cfgSet("*ATH_PATHS*", null);
            HostApplicationServices.Current.Environment.Remove("ACAD");
            Directory.Delete(_Dir, true);
        }

        private static Document Doc => CoreApp.DocumentManager.MdiActiveDocument;

        [Fact]
        public void LispRoundTripGivesANestedList()
        {
            ResultBuffer rb = NetCommands.AthCommands.LispToCSharpToLisp2(null);
            // The result buffer is flat, so the nesting shows only in the order of the six type
            // codes.
            Assert.Equal(new short[] { 5005, 5016, 5005, 5005, 5017, 5005 }, rb.AsArray().Select(v => v.TypeCode));
            Assert.Equal("Nested List Item 2", rb.AsArray()[3].Value);
        }

        [Fact]
        public void ANilWhereTextIsExpectedIsAnArgumentErrorThatTheEntriesCatch()
        {
            var getText = typeof(NetCommands.AthCommands).GetMethod("GetTextArg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Invoke wraps whatever the method throws in a TargetInvocationException, so the inner
            // exception is checked, and only by type name. The argument is a single typed value
            // with no payload, read at index 0.
            var e = Assert.Throws<System.Reflection.TargetInvocationException>(() => getText.Invoke(null, new object[] { new[] { new TypedValue(5019) }, 0 }));
            Assert.Equal("ArgumentTypeMissmatch", e.InnerException.GetType().Name);
        }

        [Fact]
        public void AnIntegerWhereANumberIsExpectedIsReadAsItsValue()
        {
            var num = typeof(NetCommands.AthCommands).GetMethod("RB_NUM", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Both a short and an int typed value come back as doubles, 2 becomes 2.0 and 7
            // becomes 7.0.
            Assert.Equal(2.0, num.Invoke(null, new object[] { new TypedValue(5003, (short)2) }));
            Assert.Equal(7.0, num.Invoke(null, new object[] { new TypedValue(5010, 7) }));
        }

        [Fact]
        public void ExecuteGuessesTheEncodingAndDropsTheByteOrderMark()
        {
            byte[] utf8 = Encoding.UTF8.GetBytes("(princ \"Grüße\")");
            byte[] withBom = new byte[] { 0xEF, 0xBB, 0xBF }.Concat(utf8).ToArray();
            // The bytes are not UTF-8 text, so the expected result is the same bytes read with the
            // system's default encoding.
            byte[] ansi = { 0x28, 0xE4, 0x41, 0x42, 0x43, 0x29 };

            Assert.Equal("(princ \"Grüße\")", AthExecuteCmd.ConvertToUtf8WithBom(utf8));
            // With the three-byte mark in front, the result is the same text as without it, so the
            // mark is dropped rather than turned into a character.
            Assert.Equal("(princ \"Grüße\")", AthExecuteCmd.ConvertToUtf8WithBom(withBom));
            Assert.Equal(Encoding.Default.GetString(ansi), AthExecuteCmd.ConvertToUtf8WithBom(ansi));
        }

        [Fact]
        public void ExecuteSendsTheFileFoundOnTheSearchPathWithOrWithoutBom()
        {
            File.WriteAllText(Path.Combine(_Dir, "plain.lsp"), "(setq a 1)\r\n(setq b 2)", new UTF8Encoding(false));
            File.WriteAllText(Path.Combine(_Dir, "bom.lsp"), "(setq c 3)", new UTF8Encoding(true));
            Directory.CreateDirectory(Path.Combine(_Dir, "other"));
            // The first search folder is empty, so FindFile has to go on to the second entry to
            // find the files.
            HostApplicationServices.Current.Environment["ACAD"] = Path.Combine(_Dir, "other") + ";" + _Dir;
            var cmd = new AthExecuteCmd();

            foreach (string name in new[] { "plain.lsp", "bom.lsp" })
            {
                string file = AthExecuteCmd.FindFile(name);
                Assert.Equal(Path.Combine(_Dir, name), file);
                cmd.LispBytes = File.ReadAllBytes(file);
                // Run gives 0, and Active is false afterwards, for a plain file and for one with a
                // byte order mark.
                Assert.Equal(0, cmd.Run());
                Assert.False(cmd.Active());
            }

            // The file's forms are wrapped in one quoted list evaluated by mapcar, its CRLF turned
            // into LF. The two files' strings are the last two sent, in the loop's order.
            Assert.Equal("(mapcar 'eval '((setq a 1)\n(setq b 2)))\n", Doc.SentStrings[Doc.SentStrings.Count - 2]);
            Assert.Equal("(mapcar 'eval '((setq c 3)))\n", Doc.SentStrings[Doc.SentStrings.Count - 1]);
            Assert.Null(AthExecuteCmd.FindFile("missing.lsp"));
        }

        [Fact]
        public void ExecuteAsksForTextWhenTheFileIsEmptyAndSendsNothingOnCancel()
        {
            // With no bytes to run, the command prompts for the text instead.
            var cmd = new AthExecuteCmd { LispBytes = new byte[0] };
            int sent = Doc.SentStrings.Count;

            Editor.Answers.Enqueue("(princ)");
            cmd.Run();
            Assert.Equal("(mapcar 'eval '((princ)))\n", Doc.SentStrings.Last());

            Editor.Answers.Enqueue(PromptStatus.Cancel);
            cmd.Run();
            // The accepted prompt added exactly one string; the cancelled one added none.
            Assert.Equal(sent + 1, Doc.SentStrings.Count);
        }

        [Fact]
        public void PathsAreWrittenAndTheMenusReloadedOnlyOnAccept()
        {
            Main.cfgSet(new object[] { "*ATH_PATHS*", "LIB" }, "C:\\lib");
            int sent = Doc.SentStrings.Count;

            var vm = new AthPathsACADVM();
            Assert.Equal("C:\\lib", vm.Paths["LIB"]);
            vm.Paths["LIB"] = "D:\\lib";
            // Cancel discards the edit and sends nothing to the command line.
            vm.Cancel();
            Assert.Equal(sent, Doc.SentStrings.Count);

            int result = -1;
            // The completion callback receives the dialog's result, which is 1 after Accept.
            vm.CompleteAction = o => result = (int)o;
            vm.Paths["TPL"] = "D:\\tpl";
            vm.Accept();

            Assert.Equal(1, result);
            Assert.Equal("ath_cui_reload\n", Doc.SentStrings.Last());
            string lib = "", tpl = "";
            Assert.True(Main.cfgGet(new object[] { "*ATH_PATHS*", "LIB" }, ref lib));
            Assert.True(Main.cfgGet(new object[] { "*ATH_PATHS*", "TPL" }, ref tpl));
            // Both the edited LIB and the newly added TPL are stored, so Accept writes every entry
            // of Paths.
            Assert.Equal("D:\\lib|D:\\tpl", lib + "|" + tpl);
        }

        [Fact]
        public void LoadcaseFavouriteBecomesTheCurrentLoadCaseAndAMissingOneIsRefused()
        {
            Main.cfgSet(new object[] { "*STIK*", "FAV", 2, "LOAD" }, 1.5);
            var cmd = new LoadcaseStaticCmd();

            // A negative number and a favourite that has no entry are both refused, and neither
            // creates the GEN branch.
            Assert.False(cmd.initFavObj(-1));
            Assert.False(cmd.initFavObj(1));
            Assert.Null(Main.cfgGet(new object[] { "*STIK*", "GEN" }));

            Assert.True(cmd.initFavObj(2));
            double load = 0;
            // Favourite 2's LOAD value 1.5 is copied under GEN as the current load case.
            Assert.True(Main.cfgGet(new object[] { "*STIK*", "GEN", "LOAD" }, ref load));
            Assert.Equal(1.5, load);
        }

        [Fact]
        public void LoadcaseDialogGivesTheUsersAnswer()
        {
            var cmd = new LoadcaseStaticCmd();
            Editor.Answers.Enqueue("1");
            // The queued answer "1" makes Run give 1. Edit on a drawing object gives 0 and leaves
            // the command inactive.
            Assert.Equal(1, cmd.Run("~_STIK"));
            Assert.Equal(0, cmd.Edit(new Ename(0x42)));
            Assert.False(cmd.Active());
        }
    }
}
