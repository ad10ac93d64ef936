/*
 * Connects the IFC import view model to AutoCAD. It picks a metric or imperial DWT template from
 * the working drawing's measurement setting. Import presets are kept under the "IFC_IMPORT" config
 * entry. Background progress reports drive an AutoCAD progress bar. One ShowProgress overload
 * filters percentages and forwards them to the other, which starts the bar on its first call and
 * feeds it increments. StopProgress discards the bar and resets the filter, so the next run starts
 * from zero.
 */
using System;
using System.IO;
using PLATIUM.ViewModels.Core;
using PLATIUM.GeometryModel.Reader;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.GeometryModel.ObjectGenerator;

using Ath_CSharp;
using Ath_Net;
using Ath_Net.Model.Libs;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using RalvoNor.GUI;
using Autodesk.AutoCAD.Windows;


using Cpl_Net;
using Main = Cpl_Net.Main;

namespace RalvoNor.VMs
{
    internal class IfcImportAcadVM : IfcImportVM
    {
        /// <summary>
        /// Highest percentage forwarded so far. Later reports must exceed it.
        /// </summary>
        int _CurrentProgress = 0;
        /// <summary>
        /// Last absolute value handed to the bar. The bar is fed the difference, not the total.
        /// </summary>
        int _MeterValue = 0;
        /// <summary>
        /// Null while no import is reporting. It is created on the first report.
        /// </summary>
        ACADProgressBar _ProgressMeter = null;


        internal IfcImportAcadVM(IIfcReader ifcReader, IEntityGenerator generator)
            : base(ifcReader, generator)
        {
            ExportTemplateFullFileName = GetDefaultTemplateFileName();
        }

        string GetDefaultTemplateFileName()
        {
            // English measurement selects ATH_Imperial.dwt; every other value selects
            // ATH_Metric.dwt. Both are looked up in the host TemplatePath folder.
            MeasurementValue mv = HostApplicationServices.WorkingDatabase.Measurement;

            string templatePath = HostApplicationServices.Current.GetEnvironmentVariable("TemplatePath");

            if(mv == MeasurementValue.English)
                return Path.Combine(templatePath, "ATH_Imperial.dwt");

            return Path.Combine(templatePath, "ATH_Metric.dwt");
        }

        #region Templates

        protected override Cpl_Net.DataItem UseTemplate()
        {
            // Looks up the stored preset by the two wildcard keys. SaveTemplate and DeleteTemplate
            // use the same "IFC_IMPORT" name.
            return Main.cfgGet(new object[] { "*ATH_OBJ_PROP*", "*IFC_IMPORT*" });
        }
        protected override void SaveTemplate(Cpl_Net.DataItem data)
        {
            Ath.ObjPresetSave("IFC_IMPORT", data);
        }
        protected override void DeleteTemplate()
        {
            Ath.ObjPresetRem("IFC_IMPORT");
        }

        #endregion

        #region Öffnendialog

        protected override string OpenFile(string initFileName, FileType fileType, bool checkFileExists)
        {
            //Template wurde noch nicht gesetzt
            if (fileType == FileType.Dwt && String.IsNullOrEmpty(initFileName))
                initFileName = GetDefaultTemplateFileName();

            return base.OpenFile(initFileName, fileType, checkFileExists);
        }
        #endregion

        protected override void ShowProgress(int percentProgress, object userState)
        {
            //aus irgendeinem Grund geht der ProzentWert manchmal auf über 100
            //das verursacht Fehler beim Progress meter
            //daher für diese Werte ignorieren
            if (percentProgress > 100)
                return;

            //Forward wegen anderer Fehler auch keine kleineren Werte immer ignorien
            if (percentProgress <= _CurrentProgress)
                return;

            _CurrentProgress = percentProgress;

            // Percentages are treated as a value out of a fixed maximum of 100.
            ShowProgress(percentProgress, 100);
        }
        protected override void ShowProgress(int value, int maximum)
        {
            if (_ProgressMeter == null)
            {
                _ProgressMeter = new ACADProgressBar();
                // ProgressState is captured only when the bar starts. Later changes to it are not
                // shown for this run.
                _ProgressMeter.Start(ProgressState, maximum);
                _MeterValue = 0;
            }

            // Feeds the increment since the last call. Reports of 10 then 25 add 10 and then 15.
            // Math.Max keeps a lower value from becoming a huge uint after the cast.
            _ProgressMeter.Progress((uint)Math.Max(0, value - _MeterValue));
            _MeterValue = value;
            // Reaching the maximum ends the run and releases the bar.
            if (value >= maximum)
                StopProgress();
        }
        protected override void StopProgress()
        {
            // Expects a running bar. _MeterValue is not reset here because it is reset when the
            // next bar starts.
            _ProgressMeter.Stop();
            _ProgressMeter = null;
            _CurrentProgress = 0;
        }

        #region Hilfsmethoden
        private bool IsDocumentOpen(string drawingFileName)
        {
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                // Plain string equality, so the stored document name must match the given path
                // exactly, including case.
                if (doc.Name == drawingFileName)
                    return true;
            }
            return false;
        }

        #endregion

        #region Übergreifende Methoden (->public)

        protected override bool CanApply(out string errorMessage)
        {
            // When the target drawing exists and is already open in AutoCAD, both paths are
            // cleared before validation, so the base check runs against empty names.
            if (System.IO.File.Exists(ExportFullFileName) && IsDocumentOpen(ExportFullFileName))
            {
                ImportFullFileName = "";
                ExportFullFileName = "";
            }

            return base.CanApply(out errorMessage);
        }

        protected override bool OnApply()
        {
            // Passes on the base result unchanged.
            if (!base.OnApply())
                return false;

            return true;
        }

        #endregion

    }
}
