// Stands in for the platform's view model of the IFC import: the files, the preset, and the import (IFC read into meshes, meshes written to a new drawing).
using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Cpl_Net;
using PLATIUM.GeometryModel.Geometry;
using PLATIUM.GeometryModel.ObjectGenerator;
using PLATIUM.GeometryModel.Reader;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class IfcImportVM : PLATIUM.ViewModels.Core.CommandVM
    {
        private readonly IIfcReader _Reader;
        private readonly IEntityGenerator _Generator;
        private bool _ProgressOpen;

        protected IfcImportVM(IIfcReader ifcReader, IEntityGenerator generator)
        {
            _Reader = ifcReader;
            _Generator = generator;
        }

        /// <summary>The IFC file to read.</summary>
        public string ImportFullFileName { get; set; } = "";

        /// <summary>The drawing file to write.</summary>
        public string ExportFullFileName { get; set; } = "";

        /// <summary>The template the new drawing starts from (none or missing: a default drawing).</summary>
        public string ExportTemplateFullFileName { get; set; } = "";

        /// <summary>Meshes become solids where they can; else faces in a block.</summary>
        public bool TryCreateSolid { get; set; } = true;

        /// <summary>What the import is doing, for the progress display.</summary>
        public string ProgressState { get; protected set; } = "";

        /// <summary>Why the last import was refused.</summary>
        public string ErrorMessage { get; private set; } = "";

        #region Preset

        /// <summary>Takes the stored preset (template and solid creation).</summary>
        public ICommand CmdUseTemplate => new RelayCommand(o => LoadPreset());

        public ICommand CmdSaveTemplate => new RelayCommand(o => SavePreset());

        public ICommand CmdDeleteTemplate => new RelayCommand(o => DeleteTemplate());

        private void LoadPreset()
        {
            DataItem data = UseTemplate();
            if (data == null)
            {
                return;
            }
            string template = ExportTemplateFullFileName;
            int solid = TryCreateSolid ? 1 : 0;
            data.get("TEMPLATE", ref template);
            data.get("SOLID", ref solid);
            ExportTemplateFullFileName = template;
            TryCreateSolid = solid != 0;
        }

        private void SavePreset()
        {
            var data = new DataItem();
            data.set("TEMPLATE", ExportTemplateFullFileName);
            data.set("SOLID", TryCreateSolid ? 1 : 0);
            SaveTemplate(data);
        }

        protected virtual DataItem UseTemplate() => null;

        protected virtual void SaveTemplate(DataItem data)
        {
        }

        protected virtual void DeleteTemplate()
        {
        }

        #endregion

        #region Files

        public ICommand CmdOpenIfcFile => new RelayCommand(o => ImportFullFileName = OpenFile(ImportFullFileName, FileType.Ifc, true));

        public ICommand CmdOpenDwgFile => new RelayCommand(o => ExportFullFileName = OpenFile(ExportFullFileName, FileType.Dwg, false));

        public ICommand CmdOpenTemplateFile => new RelayCommand(o => ExportTemplateFullFileName = OpenFile(ExportTemplateFullFileName, FileType.Dwt, true));

        /// <summary>The file dialog: the proposed file is taken when it may be (it exists, where it must); else none.</summary>
        protected virtual string OpenFile(string initFileName, FileType fileType, bool checkFileExists)
        {
            if (string.IsNullOrEmpty(initFileName) || (checkFileExists && !File.Exists(initFileName)))
            {
                return "";
            }
            return initFileName;
        }

        #endregion

        #region Progress

        protected virtual void ShowProgress(int percentProgress, object userState)
        {
        }

        protected virtual void ShowProgress(int value, int maximum)
        {
        }

        protected virtual void StopProgress()
        {
        }

        #endregion

        #region Import

        protected virtual bool CanApply(out string errorMessage)
        {
            if (string.IsNullOrEmpty(ImportFullFileName) || !File.Exists(ImportFullFileName))
            {
                errorMessage = "IFC file not found: " + ImportFullFileName;
                return false;
            }
            if (string.IsNullOrWhiteSpace(ExportFullFileName))
            {
                errorMessage = "No drawing file chosen.";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Reads the IFC file (progress in percent) and writes its meshes to the new drawing (progress
        /// in meshes); false when the files are refused.
        /// </summary>
        protected virtual bool OnApply()
        {
            string error;
            if (!CanApply(out error))
            {
                ErrorMessage = error;
                return false;
            }
            ErrorMessage = "";
            _ProgressOpen = false;
            try
            {
                using (var cancellation = new CancellationTokenSource())
                {
                    ProgressState = "IFC: " + Path.GetFileName(ImportFullFileName);
                    SurfaceData data = _Reader.Read(ImportFullFileName, percent =>
                    {
                        _ProgressOpen = percent < 100;
                        ShowProgress(percent, ProgressState);
                    }, cancellation.Token);

                    ProgressState = "DWG: " + Path.GetFileName(ExportFullFileName);
                    _Generator.GenerateEntities(data, ExportFullFileName, ExportTemplateFullFileName, TryCreateSolid, cancellation.Token);
                    if (_Generator.MaximumMeshCount > 0)
                    {
                        _ProgressOpen = _Generator.CurrentMeshCount < _Generator.MaximumMeshCount;
                        ShowProgress(_Generator.CurrentMeshCount, _Generator.MaximumMeshCount);
                    }
                }
            }
            finally
            {
                // a progress display that did not reach its end is closed
                if (_ProgressOpen)
                {
                    _ProgressOpen = false;
                    StopProgress();
                }
            }
            return true;
        }

        /// <summary>The dialog's import button: imports and closes the dialog as accepted.</summary>
        public ICommand CmdOk => new RelayCommand(o =>
        {
            if (OnApply())
            {
                CompleteAction?.Invoke((int)ResultTypes.Accepted);
            }
        });

        public ICommand CmdCancel => new RelayCommand(o => CompleteAction?.Invoke((int)ResultTypes.Cancelled));

        #endregion
    }
}
