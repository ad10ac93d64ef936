// Stands in for the platform's view model of the BIM export dialog: the items to choose, the kind of export and its file.
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Ath_CSharp.Models.BimExport;

namespace Ath_CSharp.VMs.BIMExport
{
    public partial class BimExportVM : NetBase.VMs.CommandVM
    {
        private BimExportType _ExportType = BimExportType.IFC;
        private readonly RevitFamilyExportVM _FamilyVM;

        public BimExportVM(BimProject project, RevitExportParameterData revitParameters, string documentName)
        {
            Project = project;
            _FamilyVM = new RevitFamilyExportVM(revitParameters);
            ExportPath = Path.ChangeExtension(documentName ?? "", ".ifc");
        }

        public BimProject Project { get; }

        public string HelpTopic { get; set; }

        public List<BimItem> SelectedItems { get; } = new List<BimItem>();

        public string ExportPath { get; set; }

        /// <summary>The kind of export; the family export proposes the stored folder and XML name, and the selected items' attributes as parameters.</summary>
        public BimExportType ExportType
        {
            get
            {
                return _ExportType;
            }
            set
            {
                _ExportType = value;
                RevitExportParameterData stored = _FamilyVM.ParameterData;
                if (value == BimExportType.REVIT_FAMILY && stored != null && !string.IsNullOrEmpty(stored.Folder))
                {
                    ExportPath = Path.Combine(stored.Folder, Path.ChangeExtension(stored.XmlFilename ?? "", ".ifc"));
                }
                if (value == BimExportType.REVIT_FAMILY)
                {
                    _FamilyVM.TakeAttributes(SelectedItems);
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(ContextVM));
            }
        }

        /// <summary>The view model of the part of the dialog that belongs to the kind of export.</summary>
        public object ContextVM => _ExportType == BimExportType.REVIT_FAMILY ? _FamilyVM : null;

        /// <summary>The dialog's OK: ends it with 1 (the command exports); Cancel with 0.</summary>
        public ICommand CmdOk => new RelayCommand(o => Complete(ResultTypes.Accepted));

        public ICommand CmdCancel => new RelayCommand(o => Complete(ResultTypes.Cancel));
    }
}
