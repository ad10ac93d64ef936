/*
 * Provides an AutoCAD edit view model for a seal definition, binding dialog controls to the
 * AthSealDefinition held by the base class. Most setters write through to the data object, refresh
 * the preview and raise change notifications, including for properties derived from the one that
 * changed. Hatch and layer choices reach the platform in two ways. Direct property changes call
 * the WithoutDlg functions, while the commands open the platform's settings dialogs and then
 * assign the result through those same properties.
 */
using System.Windows;
using Ath_CSharp;
using Ath_CSharp.Data;
using Cpl_Net;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PText = PLATIUM.ViewModels.Core.Text;
using Main = Cpl_Net.Main;
using RelayCommand = PLATIUM.ViewModels.CommandVMs.RelayCommand;

namespace RalvoNor.VMs
{
    internal class SealObjectEditAcadVM : SealObjectEditVM
    {
        internal SealObjectEditAcadVM(AthSealDefinition definition)
            : base(definition, new RalvoNor.GUI.AcadVMFunctionality(@"SILIKON"), new RalvoNor.Model.Libs.LibObjectPreviewFactory())
        {
            // Each pair holds a hatch type and its display text, which is simply the enum name.
            _LayerHatchTypes = new List<Tuple<LayerHatchType, string>>
            {
                Tuple.Create(LayerHatchType.SYSTEM, LayerHatchType.SYSTEM.ToString()),
                Tuple.Create(LayerHatchType.MATERIAL, LayerHatchType.MATERIAL.ToString()),
                Tuple.Create(LayerHatchType.PROJECT, LayerHatchType.PROJECT.ToString())
            };
        }

        #region Overrides of EditObjectVM

        /// <summary>
        /// Adds nothing beyond the base notification.
        /// </summary>
        protected override void NotifyAll()
        {
            base.NotifyAll();
        }

        #endregion
        /// <summary>
        /// Typed view of the base data object; it is null when the base object is not an
        /// AthSealDefinition.
        /// </summary>
        private AthSealDefinition DataObject
        {
            get { return base.DataObject as AthSealDefinition; }
        }

        /// <summary>
        /// Hidden while editing an existing object and shown otherwise.
        /// </summary>
        public Visibility VisibleInEditMode
        {
            get
            {
                if (EditMode)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// When interaction is not allowed, the setter forces false whatever value it receives.
        /// HeightWeightEnable is notified on every call because it is derived from this value.
        /// </summary>
        public bool DetermineOnScreen
        {
            get { return DataObject.DetermineOnScreen; }
            set
            {
                if (AllowInteraction)
                {
                    if (DetermineOnScreen != value)
                    {
                        DataObject.DetermineOnScreen = value;
                    }
                }
                else
                {
                    DataObject.DetermineOnScreen = false;
                }

                NotifyPropertyChanged(@"DetermineOnScreen");
                NotifyPropertyChanged(@"HeightWeightEnable");
            }
        }

        /// <summary>
        /// Height and weight inputs are enabled only when the size is not picked on screen.
        /// </summary>
        public bool HeightWeightEnable
        {
            get { return !DetermineOnScreen; }
        }

        /// <summary>
        /// IsAngleEnable is notified too, because its getter returns the negation of Cons.
        /// </summary>
        public bool Cons
        {
            get { return DataObject.Cons; }
            set
            {
                if (Cons != value)
                {
                    DataObject.Cons = value;
                    UpdatePreview();
                    NotifyPropertyChanged(@"Cons");
                    NotifyPropertyChanged(@"IsAngleEnable");
                }
            }
        }

        /// <summary>
        /// Both labels join two localized texts, each looked up by key with a German fallback.
        /// </summary>
        public string Label1
        {
            get { return PText.DB["ATH_DCL_HLBZ_152", @"Schraffur"] + " " + PText.DB["ATH_DCL_HLBZ_153", @"Silikon"]; }
        }

        public string Label2
        {
            get { return PText.DB["ATH_DCL_HLBZ_152", @"Schraffur"] + " " + PText.DB["ATH_DCL_HLBZ_154", @"Dichtschnur"]; }
        }

        /// <summary>
        /// A new array holding three fixed variant choices is returned on each read.
        /// </summary>
        public string[] VariantTypes
        {
            get
            {
                return new[] { "1", "2", "3" };
            }
        }

        public string VariantType
        {
            get { return DataObject.VariantType; }
            set
            {
                if (VariantType != value)
                {
                    DataObject.VariantType = value;
                    UpdatePreview();
                    NotifyPropertyChanged("VariantType");
                }
            }
        }

        public bool Hatch
        {
            get { return DataObject.Hatch; }
            set
            {
                if (Hatch != value)
                {
                    DataObject.Hatch = value;
                    UpdatePreview();
                    NotifyPropertyChanged(@"Hatch");
                }
            }
        }

        public bool Hatch2
        {
            get { return DataObject.Hatch2; }
            set
            {
                if (Hatch2 != value)
                {
                    DataObject.Hatch2 = value;
                    UpdatePreview();
                    NotifyPropertyChanged(@"Hatch2");
                }
            }
        }

        private readonly List<Tuple<LayerHatchType, string>> _LayerHatchTypes;
        public List<Tuple<LayerHatchType, string>> LayerHatchTypes
        {
            get { return _LayerHatchTypes; }
        }

        /// <summary>
        /// The new type is also pushed to the platform without a dialog. The second argument is
        /// false for the first hatch and true for the second, as in HatchType2.
        /// </summary>
        public LayerHatchType HatchType
        {
            get { return DataObject.HatchType; }
            set
            {
                if (HatchType != value)
                {
                    DataObject.HatchType = value;
                    PlatformFunctionality.EditHatchSettingsWithoutDlg(value, false);

                    UpdatePreview();
                    NotifyPropertyChanged(@"HatchType");
                }
            }
        }

        public LayerHatchType HatchType2
        {
            get { return DataObject.HatchType2; }
            set
            {
                if (HatchType2 != value)
                {
                    DataObject.HatchType2 = value;
                    PlatformFunctionality.EditHatchSettingsWithoutDlg(value, true);

                    UpdatePreview();
                    NotifyPropertyChanged(@"HatchType2");
                }
            }
        }

        /// <summary>
        /// True only when Material is exactly the string SYSTEM.
        /// </summary>
        public bool IsSystem
        {
            get
            {
                return Material == @"SYSTEM" 
                    ? true 
                    : false;
            }
        }

        private ICommand _CmdSetHatch;
        public ICommand CmdSetHatch
        {
            get
            {
                // The parameter string IsHatch2 selects the second hatch; any other value, or a
                // non-string, edits the first. A None result changes nothing. Otherwise the
                // assignment goes through the HatchType or HatchType2 setter, which also updates
                // the platform and the preview.
                return _CmdSetHatch ?? (_CmdSetHatch = new RelayCommand((o =>
                {
                    bool isHatch2 = false;
                    if ((o is string) && o.ToString() == @"IsHatch2")
                    {
                        isHatch2 = true;
                    }
                    var ltype = PlatformFunctionality.EditHatchSettings(isHatch2);
                    Main.cfgGet(@"*ATH_OBJ_HATCH*");

                    if (ltype != LayerHatchType.None)
                    {
                        if (!isHatch2)
                        {
                            HatchType = ltype;
                        }
                        else
                        {
                            HatchType2 = ltype;
                        }
                        UpdatePreview();
                    }
                })));
            }
        }

        public LayerHatchType LayerType
        {
            get { return DataObject.LayerType; }
            set
            {
                if (LayerType != value)
                {
                    DataObject.LayerType = value;
                    PlatformFunctionality.EditLayerSettingsWithoutDlg(value);
                    UpdatePreview();
                    NotifyPropertyChanged(@"LayerType");
                }
            }
        }

        private ICommand _CmdSetLayer;
        public ICommand CmdSetLayer
        {
            get
            {
                // A None result leaves the layer unchanged. Any other result goes through the
                // LayerType setter, which also applies it to the platform.
                return _CmdSetLayer ?? (_CmdSetLayer = new RelayCommand((o =>
                {
                    LayerHatchType layer = PlatformFunctionality.EditLayerSettings();
                    if (layer != LayerHatchType.None)
                    {
                        LayerType = layer;
                        UpdatePreview();
                    }
                })));
            }
        }

        private ICommand _CmdSetLabel;
        public ICommand CmdSetLabel
        {
            get
            {
                return _CmdSetLabel ?? (_CmdSetLabel = new RelayCommand((o =>
                {
                    // The command parameter is passed through, although EditLabel does not use it.
                    EditLabel(o);
                })));
            }
        }

        /// <summary>
        /// The getter ignores the stored base value and reports only whether Cons is off. The
        /// setter compares against that derived value before writing to the base.
        /// </summary>
        public override bool IsAngleEnable
        {
            get { return !Cons; }
            set
            {
                if (IsAngleEnable != value)
                {
                    base.IsAngleEnable = value;
                    NotifyPropertyChanged(@"IsAngleEnable");
                }
            }
        }

        /// <summary>
        /// A material change also notifies both hatch types and IsSystem, so bound views re-read
        /// them; IsSystem is derived from Material.
        /// </summary>
        public override string Material
        {
            get { return base.Material; }
            set
            {
                if (base.Material != value)
                {
                    base.Material = value;
                    NotifyPropertyChanged(@"HatchType");
                    NotifyPropertyChanged(@"HatchType2");
                    NotifyPropertyChanged(@"IsSystem");
                }
            }
        }

        /// <summary>
        /// ObjLabel is notified only when the label dialog returns 1.
        /// </summary>
        private void EditLabel(object o)
        {
            if (PlatformFunctionality.EditLabelSettings() == 1)
            {
                NotifyPropertyChanged(@"ObjLabel");
            }
        }
    }
}
