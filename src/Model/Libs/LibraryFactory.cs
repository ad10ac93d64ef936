/*
 * Builds Library objects and the Libraries collection, narrowing the allowed library types and
 * source kinds when the host application setting is "SCC". The static constructor reads that
 * setting once into _IsSCC, and GetAllowedLibTypes and GetAllowedSources consult it.
 * CreateLibraries feeds the narrowed type mask both into a factory instance and into the set of
 * offered sources. An instance only stores its type mask and passes it to every reader it creates,
 * whether by source kind or for a given .olbx or .dwg file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ath_CSharp.Models;
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Cpl_Net;
using NetBase.VMs;

namespace RalvoNor.Model.Libs
{
    /// <inheritdoc />
    internal class LibraryFactory : ILibraryFactory
    {
        internal static LibraryFactory Create(Bitmask<LibraryType> libraryType)
        {
            return new LibraryFactory(GetAllowedLibTypes(libraryType));
        }


        internal static Libraries CreateLibraries(Bitmask<LibraryType> libraryType)
        {
            var libTypes = GetAllowedLibTypes(libraryType);
            var sourceTypes = GetAllowedSources(libTypes);
            return new Libraries(Create(libTypes), sourceTypes);
        }


        private static Bitmask<LibraryType> GetAllowedLibTypes(Bitmask<LibraryType> requestedTypes)
        {
            if (!_IsSCC) return requestedTypes;
            // A mask whose value equals int.MaxValue is treated as a request for everything, which
            // under SCC becomes GenericLibrary | BgrCatalogue.
            if ((int)requestedTypes.Value == int.MaxValue)
            {
                return _SccLibTypes.Aggregate((x, y) => x | y);
            }

            // Under SCC an exact LibraryOrCatalogue request is replaced by GenericLibrary, and any
            // other mask passes through unchanged.
            return requestedTypes.Value == LibraryType.LibraryOrCatalogue
                       ? LibraryType.GenericLibrary
                       : requestedTypes;
        }


        private static ISet<LibSourceType> GetAllowedSources(Bitmask<LibraryType> libraryType)
        {
            if (!_IsSCC) return _AllSources;
            // If at least one requested flag is an SCC library type, all four source kinds are
            // offered. Otherwise only the current drawing is offered, so a mask holding only types
            // outside _SccLibTypes yields just CurrentDwg.
            return libraryType.GetFlags().Any(x => _SccLibTypes.Contains(x))
                       ? _AllSources
                       : _CurrentDocOnly;
        }


        static LibraryFactory()
        {
            // The comparison ignores case because the name is upper-cased first. The static field
            // initializers have already run when this body executes.
            _IsSCC = ApplicationSettingsVM.Application.ToUpper() == "SCC";
        }


        private LibraryFactory(Bitmask<LibraryType> libType)
        {
            LibType = libType;
        }


        public Bitmask<LibraryType> LibType { get; }


        public Library Create(LibSourceType libSource)
        {
            // SccProjectFolder has no case here, so asking for it throws InvalidOperationException
            // like any unknown value.
            switch (libSource)
            {
                case LibSourceType.CurrentDwg:
                    return new Library(_MessageCurrentDoc, new CurrentDwgLibReader(LibType));
                case LibSourceType.Catalogue:
                    return new Library(_MessageCatalogue, new CatalogueReader(LibType));
                case LibSourceType.LibraryFile:
                    return new Library(_MessageNewLib, new LibraryReader(LibType));
                default:
                    throw new InvalidOperationException();
            }
        }


        public Library Create(FileInfo file)
        {
            if (!file.Exists) throw new ArgumentException("file does not exist");
            // The extension check ignores case, so ".DWG" or ".OLBX" is accepted too.
            if (file.Extension.ToLowerInvariant() != ".olbx" && file.Extension.ToLowerInvariant() != ".dwg") throw new ArgumentException("invalid library extension");

            var reader = new LibraryReader(file, LibType);
            // A file library is named after its file name, while the other Create overload passes
            // a fixed Message instead.
            return new Library(file.Name, reader);
        }


        private static readonly ISet<LibSourceType>
            _AllSources = new HashSet<LibSourceType>
                          {
                              LibSourceType.CurrentDwg,
                              LibSourceType.Catalogue,
                              LibSourceType.LibraryFile,
                              LibSourceType.SccProjectFolder
                          };

        private static readonly ISet<LibSourceType>
            _CurrentDocOnly = new HashSet<LibSourceType>
                              {
                                  LibSourceType.CurrentDwg
                              };

        private static readonly Message _MessageNewLib     = new Message("ATH_LIB_005", "Neue Bibliothek");
        private static readonly Message _MessageCurrentDoc = new Message("ATH_LIB_006", "Aktuelle Zeichnung");
        private static readonly Message _MessageCatalogue  = new Message("ATH_LIB_007", "Katalog");
        private static readonly bool    _IsSCC;

        /// <summary>
        /// These two types serve both as the full mask for an "everything" request and as the test
        /// that decides whether all sources are allowed.
        /// </summary>
        private static readonly ISet<LibraryType> _SccLibTypes = new HashSet<LibraryType>
                                                                 {
                                                                     LibraryType.GenericLibrary,
                                                                     LibraryType.BgrCatalogue
                                                                 };
    }
}
