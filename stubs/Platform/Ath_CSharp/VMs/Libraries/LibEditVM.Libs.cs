// Stands in for the platform's view model of the library editor: the edited library and the editing its reader does.
using System;
using System.Collections.Generic;
using System.IO;
using Ath_CSharp.Models;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.Views.Interfaces;
using NetBase.VMs;

namespace Ath_CSharp.VMs.Libraries
{
    public partial class LibEditVM : CommandVM
    {
        private readonly ILibraryFactory _Factory;
        private readonly ILibLoadCmd _LibLoadCmd;

        public LibEditVM(Library library, ILibraryFactory factory, ILibLoadCmd libLoadCmd, ILibObjectPreviewFactory previewFactory, ILibObjectTest libObjectTest)
        {
            _Factory = factory;
            _LibLoadCmd = libLoadCmd;
            Open(library);
        }

        /// <summary>The library being edited.</summary>
        public Library Library { get; private set; }

        public void Open(Library library)
        {
            Library = library;
            library.Load();
            NotifyPropertyChanged(nameof(Library));
        }

        public void OpenFile(FileInfo file) => Open(_Factory.Create(file));

        public void OpenNew() => Open(_Factory.Create(LibSourceType.LibraryFile));

        /// <summary>Brings definitions chosen in the load dialog into the edited library.</summary>
        public bool Import() => _LibLoadCmd.ImportDefinitions(Library);

        public void Rename(LibObjectDefinition definition, string name) => Library.Reader.Rename(definition, name);

        public void Rename(LibraryFolder folder, string name) => Library.Reader.Rename(folder, name);

        public void Move(LibObjectDefinition definition, LibraryFolder target, string name) => Library.Reader.Move(definition, target, name);

        public void Move(LibraryFolder folder, LibraryFolder target, string name) => Library.Reader.Move(folder, target, name);

        public LibObjectDefinition Copy(LibObjectDefinition definition, LibraryFolder target, string name) => Library.Reader.Copy(definition, target, name);

        public LibraryFolder CreateFolder(LibraryFolder target, string name) => Library.Reader.CreateFolder(target, name);

        /// <summary>Deletes the definition and takes it out of its folder.</summary>
        public bool Delete(LibObjectDefinition definition)
        {
            if (!Library.Reader.Delete(definition))
            {
                return false;
            }
            definition.Parent?.Items.Remove(definition);
            return true;
        }

        public void Purge() => Library.Reader.Purge(Library);

        public bool Save() => Library.Reader.Save();

        public bool SaveAs(FileInfo file) => Library.Reader.SaveAs(file);
    }
}
