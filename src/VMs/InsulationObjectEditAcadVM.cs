/*
 * Connects the insulation definition editor to the AutoCAD host. Properties read and write the
 * wrapped AthInsulationDefinition. Changes to geometry call UpdatePreview, then raise notices for
 * dependent properties. ConstructionType controls which thickness and dividing-line controls are
 * visible, so its setter re-announces all of them. Hatch and layer choices are pushed to host
 * settings through PlatformFunctionality. The dialog commands feed their results back through
 * those setters. Option lists for form types, layer/hatch sources and construction types are built
 * once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Ath_CSharp;
using Ath_CSharp.Data;
using RalvoNor.Model.Libs;
using RalvoNor.GUI;
using Ath_Net.Model;
using Ath_Net;
using Ath_Net.Model.Libs;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.GdxFolder;
using RelayCommand = PLATIUM.ViewModels.CommandVMs.RelayCommand;

namespace RalvoNor.VMs
{
    internal class InsulationObjectEditAcadVM : InsulationObjectEditVM
    {
        readonly List<Tuple<FormType, string>> _FormTypes;
        readonly List<Tuple<LayerHatchType, string>> _LayerHatchTypes;
        /// <summary>
        /// Pairs every ConstructionType enum value with its ToString name, in enum order.
        /// </summary>
        readonly List<Tuple<ConstructionType, string>> _ConstructionTypes;

        internal InsulationObjectEditAcadVM(AthInsulationDefinition definition)
            : base(definition, new AcadVMFunctionality("DM"), new LibObjectPreviewFactory())
        {
            _FormTypes = new List<Tuple<FormType, string>>();
            foreach (FormType t in Enum.GetValues(typeof(FormType)))
                _FormTypes.Add(Tuple.Create(t, t.ToString()));
            // Offers only SYSTEM, MATERIAL and PROJECT. None stays reserved as the dialog's
            // "nothing chosen" result.
            _LayerHatchTypes = new List<Tuple<LayerHatchType, string>>
            {
                Tuple.Create(LayerHatchType.SYSTEM, LayerHatchType.SYSTEM.ToString()),
                Tuple.Create(LayerHatchType.MATERIAL, LayerHatchType.MATERIAL.ToString()),
                Tuple.Create(LayerHatchType.PROJECT, LayerHatchType.PROJECT.ToString())
            };
            _ConstructionTypes = new List<Tuple<ConstructionType, string>>();
            foreach (ConstructionType t in Enum.GetValues(typeof(ConstructionType)))
                _ConstructionTypes.Add(Tuple.Create(t, t.ToString()));
        }

        #region Insulation

        /// <summary>
        /// A typed view of the base object. If the object is not an AthInsulationDefinition, the
        /// cast gives null and the members below throw.
        /// </summary>
        AthInsulationDefinition DataObject
        {
            get { return base.DataObject as AthInsulationDefinition; }
        }

        #region BaseVM
        protected override void NotifyAll()
        {
            base.NotifyAll();
        }
        #endregion

        public override ConstructionType ConstructionType
        {
            get
            {
                return DataObject.ConstructionType;
            }
            // Unlike the other setters, this one has no equality check. Every assignment rebuilds
            // the preview and re-announces the four visibility properties that depend on the
            // construction type.
            set
            {
                DataObject.ConstructionType = value;
                UpdatePreview();
                NotifyPropertyChanged("ConstructionType");
                NotifyPropertyChanged("IsCornerJointTypeVisible");
                NotifyPropertyChanged("StartThickVisible");
                NotifyPropertyChanged("EndThickVisible");
                NotifyPropertyChanged("DividingLinesVisible");
            }
        }

        /// <summary>
        /// Collapsed in edit mode and for ArbitraryPress, ArbitraryExt, Pressure and Expansion. For
        /// example, Pressure hides the start thickness while EndThickVisible keeps the end
        /// thickness.
        /// </summary>
        public Visibility StartThickVisible
        {
            get
            {
                if (EditMode) return Visibility.Collapsed;
                if (ConstructionType == ConstructionType.ArbitraryPress ||
                    ConstructionType == ConstructionType.ArbitraryExt ||
                    ConstructionType == ConstructionType.Pressure ||
                    ConstructionType == ConstructionType.Expansion)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Same rule as the start thickness, except that Pressure keeps the end thickness visible.
        /// </summary>
        public Visibility EndThickVisible
        {
            get
            {
                if (EditMode) return Visibility.Collapsed;
                if ((ConstructionType == ConstructionType.ArbitraryPress) ||
                    (ConstructionType == ConstructionType.ArbitraryExt) ||
                    (ConstructionType == ConstructionType.Expansion))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }


        public List<Tuple<ConstructionType, string>> ConstructionTypes
        {
            get { return _ConstructionTypes; }
        }

        /// <summary>
        /// Only stores and announces the value. No preview rebuild follows.
        /// </summary>
        public bool IsIsle
        {
            get { return DataObject.IsIsle; }
            set
            {
                if (IsIsle != value)
                {
                    DataObject.IsIsle = value;
                    NotifyPropertyChanged("IsIsle");
                }
            }
        }

        public FormType FormType
        {
            get { return DataObject.FormType; }
            set
            {
                // Skips unchanged values. isHatchEnable is re-announced because it is derived from
                // FormType.
                if (FormType != value)
                {
                    DataObject.FormType = value;

                    UpdatePreview();
                    NotifyPropertyChanged("FormType");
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
        /// True only for Fill. It reads the FormType property, which returns the definition's
        /// value.
        /// </summary>
        public bool isHatchEnable
        {
            get
            {
                return (FormType == FormType.Fill);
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
                    // Applies the source to host hatch settings without a dialog (false) before
                    // rebuilding the preview.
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
                // The command is created on first access and then reused.
                if (_CmdSetHatch == null)
                {
                    _CmdSetHatch = new RelayCommand((o) =>
                    {
                        LayerHatchType lht = PlatformFunctionality.EditHatchSettings(false);
                        // None means the dialog gave no choice, and nothing changes.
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

        /// <summary>
        /// A new array on every read, offering four preset factors. WidthFactor itself accepts any
        /// value.
        /// </summary>
        public double[] WidthLst
        {
            get
            {
                return new double[] { 0.5, 0.6, 0.8, 1.0 };
            }
        }

        public double WidthFactor
        {
            get { return DataObject.WidthFactor; }
            set
            {
                // Exact double comparison. Any different value, even a tiny rounding difference,
                // rebuilds the preview.
                if (WidthFactor != value)
                {
                    DataObject.WidthFactor = value;

                    UpdatePreview();
                    NotifyPropertyChanged("WidthFactor");
                }
            }
        }

        public Visibility DividingLinesVisible
        {
            // Independent of EditMode. Hidden only for ArbitraryExt and Expansion.
            get
            {
                if (ConstructionType == ConstructionType.ArbitraryExt || ConstructionType == ConstructionType.Expansion)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public bool DividingLines
        {
            get { return DataObject.DividingLines; }
            set
            {
                // Changing the flag alters the drawn lines, so the preview is rebuilt before the
                // notice.
                if (DividingLines != value)
                {
                    DataObject.DividingLines = value;
                    UpdatePreview();
                    NotifyPropertyChanged("DividingLines");
                }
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
                        // Only a dialog result of 1 triggers a refresh of ObjLabel.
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

        protected override bool OnApply()
        {
            // Passes on the base result unchanged.
            if (!base.OnApply())
                return false;

            return true;
        }
    }
}
