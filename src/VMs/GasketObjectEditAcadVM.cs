/*
 * Connects the gasket definition editor to the AutoCAD host. Each bound property reads and writes
 * the wrapped AthGasketDefinition. Setters that change what is drawn call UpdatePreview and then
 * raise change notices for the properties that depend on them. Hatch and layer choices are written
 * to the definition and also pushed to the host settings through PlatformFunctionality. The three
 * command properties open host dialogs and route any chosen result back through those same
 * setters. The constructor builds the combo-box option lists once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Visibility = System.Windows.Visibility;
using Ath_CSharp;
using Ath_CSharp.Data;
using RalvoNor.Model.Libs;
using RalvoNor.GUI;
using Ath_Net.Model;
using Ath_Net;
using Ath_Net.Model.Libs;
using Autodesk.AutoCAD.DatabaseServices;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.GdxFolder;
using RelayCommand = PLATIUM.ViewModels.CommandVMs.RelayCommand;

namespace RalvoNor.VMs
{
    internal class GasketObjectEditAcadVM : GasketObjectEditVM
    {
        /// <summary>
        /// Pairs every FormType enum value with its ToString name, in enum order, for a combo box.
        /// </summary>
        readonly List<Tuple<FormType, string>> _FormTypes;
        /// <summary>
        /// Offers only the SYSTEM, MATERIAL and PROJECT sources. LayerHatchType.None is left out
        /// because the dialog commands use it to mean "nothing chosen".
        /// </summary>
        readonly List<Tuple<LayerHatchType, string>> _LayerHatchTypes;

        /// <summary>
        /// The base receives the host helper, created with the tag "DICHT", and a fresh preview
        /// factory. PlatformFunctionality and UpdatePreview below rely on these.
        /// </summary>
        internal GasketObjectEditAcadVM(AthGasketDefinition definition)
            : base(definition, new AcadVMFunctionality("DICHT"), new LibObjectPreviewFactory())
        {
            _FormTypes = new List<Tuple<FormType, string>>();
            foreach (FormType t in Enum.GetValues(typeof(FormType)))
                _FormTypes.Add(Tuple.Create(t, t.ToString()));
            _LayerHatchTypes = new List<Tuple<LayerHatchType, string>>
            {
                Tuple.Create(LayerHatchType.SYSTEM, LayerHatchType.SYSTEM.ToString()),
                Tuple.Create(LayerHatchType.MATERIAL, LayerHatchType.MATERIAL.ToString()),
                Tuple.Create(LayerHatchType.PROJECT, LayerHatchType.PROJECT.ToString())
            };
        }

        #region BaseVM
        protected override void NotifyAll()
        {
            base.NotifyAll();
        }

        #endregion


        #region Gasket

        /// <summary>
        /// Hides the base DataObject with a typed view. The as-cast yields null if the base object
        /// is not an AthGasketDefinition, and then every property below throws
        /// NullReferenceException.
        /// </summary>
        AthGasketDefinition DataObject
        {
            get
            {
                return base.DataObject as AthGasketDefinition;
            }
        }

        /// <summary>
        /// Returns Collapsed while EditMode is true and Visible otherwise, so bound controls appear
        /// only outside edit mode.
        /// </summary>
        public Visibility VisibleInEditMode
        {
            get
            {
                if (EditMode) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #region DetermineOnScreen

        public bool DetermineOnScreen
        {
            get { return DataObject.DetermineOnScreen; }
            // When AllowInteraction is false, the flag is forced to false whatever value is
            // passed. For example, setting true then stores false. The notice that follows makes
            // the bound checkbox re-read false and uncheck itself.
            set
            {
                if (AllowInteraction)
                {
                    if (DetermineOnScreen != value)
                        DataObject.DetermineOnScreen = value;
                }
                else
                    DataObject.DetermineOnScreen = false;

                NotifyPropertyChanged("DetermineOnScreen");
                // HeightWeightEnable is the negation of this flag, so it must be re-announced with
                // every write.
                NotifyPropertyChanged("HeightWeightEnable");
            }
        }

        #endregion

        public bool HeightWeightEnable
        {
            get
            {
                return !DetermineOnScreen;
            }
        }

        public FormType FormType
        {
            get { return DataObject.FormType; }
            set
            {
                // Nothing happens when the value is unchanged. This avoids redundant preview
                // rebuilds when bindings echo the current value back.
                if (FormType != value)
                {
                    DataObject.FormType = value;

                    UpdatePreview();
                    NotifyPropertyChanged("FormType");
                    // isHatchEnable is derived from FormType, so the UI must re-query it.
                    NotifyPropertyChanged("isHatchEnable");
                }
            }
        }

        public List<Tuple<FormType, string>> FormTypes
        {
            get { return _FormTypes; }
        }

        public List<Tuple<LayerHatchType, string>> LayerHatchTypes
        {
            get { return _LayerHatchTypes; }
        }

        /// <summary>
        /// True only for FormType.Fill. Hatch controls are enabled only for filled forms.
        /// </summary>
        public bool isHatchEnable
        {
            get
            {
                return (DataObject.FormType == FormType.Fill);
            }
        }

        public LayerHatchType HatchType
        {
            get { return DataObject.HatchType; }
            set
            {
                if (HatchType != value)
                {
                    DataObject.HatchType = value;
                    // Applies the new source to the host hatch settings without opening a dialog
                    // (second argument false) before the preview is rebuilt, so the preview uses
                    // it.
                    PlatformFunctionality.EditHatchSettingsWithoutDlg(value, false);
                    UpdatePreview();
                    NotifyPropertyChanged("HatchType");
                }
            }
        }

        public bool IsSystem
        {
            get
            {
                // Exact, case-sensitive match. "system" or a null Material gives false.
                if (Material != "SYSTEM") return false;
                return true;
            }
        }

        ICommand _CmdSetHatch;
        public ICommand CmdSetHatch
        {
            get
            {
                // The command is created on the first get and then cached, so every binding shares
                // one instance.
                if (_CmdSetHatch == null)
                {
                    _CmdSetHatch = new RelayCommand((o) =>
                    {
                        LayerHatchType lht = PlatformFunctionality.EditHatchSettings(false);
                        // None means the dialog produced no choice, and the current setting is
                        // kept.
                        if (lht != LayerHatchType.None)
                        {
                            HatchType = lht;
                            // The setter skips work when the value is unchanged. This second call
                            // refreshes the preview even when the same source was picked again.
                            UpdatePreview();
                        }
                    });
                }

                return _CmdSetHatch;
            }
        }

        public LayerHatchType LayerType
        {
            get
            {
                return DataObject.LayerType;
            }
            set
            {
                if (LayerType != value)
                {
                    DataObject.LayerType = value;
                    // Pushes the new layer source to the host without a dialog, matching the hatch
                    // setter, then refreshes the preview.
                    PlatformFunctionality.EditLayerSettingsWithoutDlg(value);
                    UpdatePreview();
                    NotifyPropertyChanged("LayerType");
                }
            }
        }

        ICommand _CmdSetLayer;
        public ICommand CmdSetLayer
        {
            get
            {
                if (_CmdSetLayer == null)
                {
                    _CmdSetLayer = new RelayCommand((o) =>
                    {
                        LayerHatchType lht = PlatformFunctionality.EditLayerSettings();
                        if (lht != LayerHatchType.None)
                        {
                            LayerType = lht;
                            UpdatePreview();
                        }
                    });
                }

                return _CmdSetLayer;
            }
        }

        ICommand _CmdSetLabel;
        public ICommand CmdSetLabel
        {
            get
            {
                if (_CmdSetLabel == null)
                {
                    _CmdSetLabel = new RelayCommand((o) =>
                    {
                        // Only a return of 1 re-announces ObjLabel. Any other result leaves the
                        // displayed label as it is.
                        if (PlatformFunctionality.EditLabelSettings() == 1)
                        {
                            NotifyPropertyChanged("ObjLabel");
                        }
                    });
                }

                return _CmdSetLabel;
            }
        }



        public override string Material
        {
            get { return base.Material; }
            set
            {
                if (Material != value)
                {
                    base.Material = value;
                    // Hatch source and the SYSTEM check can depend on the material, so both are
                    // re-announced after the base stores it.
                    NotifyPropertyChanged("HatchType");
                    NotifyPropertyChanged("IsSystem");
                }
            }
        }

        public override ViewDirection CurrentViewDirection
        {
            get { return base.CurrentViewDirection; }
            set
            {
                // Converts the direction to the geometry view and stores it on the definition
                // before the base setter runs, so the definition already holds the new view when
                // the base handles the change.
                DataObject.View = LibObjectPreviewFactory.ToGeometryView(value);
                base.CurrentViewDirection = value;
            }
        }

        #endregion

    }
}
