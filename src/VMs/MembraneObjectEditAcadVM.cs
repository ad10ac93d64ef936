/*
 * Connects the membrane definition editor to the AutoCAD host. Properties read and write the
 * wrapped AthMembraneDefinition and call UpdatePreview when the drawing changes. FormType controls
 * both hatch enabling and the division controls, so its setter re-announces both. Hatch and layer
 * choices go to host settings through PlatformFunctionality. The dialog commands route their
 * results back through those setters. The constructor builds the form type, layer/hatch source and
 * membrane type option lists once.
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
    internal class MembraneObjectEditAcadVM : MembraneObjectEditVM
    {
        readonly List<Tuple<FormType, string>> _FormTypes;
        readonly List<Tuple<LayerHatchType, string>> _LayerHatchTypes;
        /// <summary>
        /// Pairs every MembraneType enum value with its ToString name, in enum order.
        /// </summary>
        readonly List<Tuple<MembraneType, string>> _MembraneTypes;

        internal MembraneObjectEditAcadVM(AthMembraneDefinition definition)
            : base(definition, new AcadVMFunctionality("FOLIE"), new LibObjectPreviewFactory())
        {
            _FormTypes = new List<Tuple<FormType, string>>();
            foreach (FormType t in Enum.GetValues(typeof(FormType)))
                _FormTypes.Add(Tuple.Create(t, t.ToString()));
            // Offers only SYSTEM, MATERIAL and PROJECT. None is left for the dialogs' "nothing
            // chosen" result.
            _LayerHatchTypes = new List<Tuple<LayerHatchType, string>>
            {
                Tuple.Create(LayerHatchType.SYSTEM, LayerHatchType.SYSTEM.ToString()),
                Tuple.Create(LayerHatchType.MATERIAL, LayerHatchType.MATERIAL.ToString()),
                Tuple.Create(LayerHatchType.PROJECT, LayerHatchType.PROJECT.ToString())
            };
            _MembraneTypes = new List<Tuple<MembraneType, string>>();
            foreach (MembraneType t in Enum.GetValues(typeof(MembraneType)))
                _MembraneTypes.Add(Tuple.Create(t, t.ToString()));
        }

        #region BaseVM
        protected override void NotifyAll()
        {
            base.NotifyAll();
        }
        #endregion


        #region Membrane

        /// <summary>
        /// A typed view of the base object. A different definition type gives null here, and member
        /// access below then throws.
        /// </summary>
        AthMembraneDefinition DataObject
        {
            get
            {
                return base.DataObject as AthMembraneDefinition;
            }
        }

        /// <summary>
        /// The membrane type choice is hidden while EditMode is true.
        /// </summary>
        public Visibility MembraneTypesVisible
        {
            get
            {
                if (EditMode) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public List<Tuple<MembraneType, string>> MembraneTypes
        {
            get { return _MembraneTypes; }
        }

        public override MembraneType MembraneType
        {
            get { return DataObject.MembraneType; }
            // No equality check: every assignment rebuilds the preview and raises the notice.
            set
            {
                DataObject.MembraneType = value;
                UpdatePreview();
                NotifyPropertyChanged("MembraneType");
            }
        }

        public FormType FormType
        {
            get { return DataObject.FormType; }
            set
            {
                // Unchanged values are ignored. The two notices after the preview cover properties
                // derived from FormType.
                if (FormType != value)
                {
                    DataObject.FormType = value;

                    UpdatePreview();
                    NotifyPropertyChanged("FormType");
                    NotifyPropertyChanged("DivisionVisible");
                    NotifyPropertyChanged("isHatchEnable");
                }
            }
        }

        public List<Tuple<FormType, string>> FormTypes
        {
            get { return _FormTypes; }
        }

        /// <summary>
        /// Shown only when the definition is not a layer. Nothing in this class announces a change
        /// to IsLayer.
        /// </summary>
        public Visibility FilletRadiusVisible
        {
            get
            {
                if (!DataObject.IsLayer)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility DivisionVisible
        {
            get
            {
                // Division controls appear only for FormType.Division. For example, Fill hides
                // them and enables hatching instead.
                if (DataObject.FormType != FormType.Division)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public List<Tuple<LayerHatchType, string>> LayerHatchTypes
        {
            get { return _LayerHatchTypes; }
        }

        public bool isHatchEnable
        {
            get
            {
                // True only for Fill, the same test that the FormType setter re-announces.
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
                    // Applies the source to the host hatch settings without a dialog before the
                    // preview is rebuilt.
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
                // Case-sensitive exact match against "SYSTEM". A null Material gives false.
                if (Material != "SYSTEM") return false;
                return true;
            }
        }

        ICommand _CmdSetHatch;
        public ICommand CmdSetHatch
        {
            get
            {
                // The command is created on first access and then cached.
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
                            // Refreshes even when the setter skipped because the same source was
                            // chosen again.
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
                    // Applies the layer source to the host without a dialog, then refreshes the
                    // preview.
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
                        // The layer dialog returns None when nothing is chosen, and the current
                        // layer source is kept.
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
                        // Only a result of 1 re-announces ObjLabel.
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
                    // Hatch source and the SYSTEM check depend on the material, so both are
                    // re-announced after the base stores it.
                    NotifyPropertyChanged("HatchType");
                    NotifyPropertyChanged("IsSystem");
                }
            }
        }

        #endregion

    }
}
