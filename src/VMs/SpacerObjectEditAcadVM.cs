/*
 * View model for editing a spacer definition, binding form type, hatch, layer, label, material and
 * view direction to the underlying AthSpacerDefinition. Setters write to the definition, push
 * hatch and layer choices to the platform functionality, rebuild the preview and raise change
 * notifications for dependent properties such as isHatchEnable, HeightWeightEnable and IsSystem.
 * Commands open platform dialogs and apply a result only when one was chosen.
 */
using Ath_CSharp.Data;
using RalvoNor.Model;
using RalvoNor.Model.Libs;
using RalvoNor.Properties;
using Cpl_Net.Automation;
using PLATIUM.Model.Interfaces;
using PLATIUM.ViewModels;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.GdxFolder;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace RalvoNor.VMs
{
    internal class SpacerObjectEditAcadVM : SpacerObjectEditVM
    {
		#region Member

		/// <summary>
		/// Filled in the constructor with every FormType value paired with its enum name as display
		/// text.
		/// </summary>
		private readonly List<Tuple<FormType, string>> _FormTypes;
		/// <summary>
		/// Fixed list of three choices, so None and any other enum values are not offered for
		/// selection.
		/// </summary>
		private readonly List<Tuple<LayerHatchType, string>> _LayerHatchTypes;
		private ICommand _CmdSetHatch;
		private ICommand _CmdSetLayer;
		private ICommand _CmdSetLabel;

		#endregion Member

		#region Methods

		internal SpacerObjectEditAcadVM ( AthSpacerDefinition definition )
			: base( definition, new GUI.AcadVMFunctionality( "KLOTZ" ), new LibObjectPreviewFactory() ) {
			_FormTypes = new List<Tuple<FormType, string>>();
			foreach ( FormType t in Enum.GetValues( typeof( FormType ) ) )
				_FormTypes.Add( Tuple.Create( t, t.ToString() ) );
			_LayerHatchTypes = new List<Tuple<LayerHatchType, string>> {
				Tuple.Create( LayerHatchType.SYSTEM, LayerHatchType.SYSTEM.ToString() ),
				Tuple.Create( LayerHatchType.MATERIAL, LayerHatchType.MATERIAL.ToString() ),
				Tuple.Create( LayerHatchType.PROJECT, LayerHatchType.PROJECT.ToString() )
			};
		}

		protected override void NotifyAll () {
			base.NotifyAll();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Cast with as, so this is null when the base data object is not an AthSpacerDefinition.
		/// </summary>
		private AthSpacerDefinition DataObject {
			get { return base.DataObject as AthSpacerDefinition; }
		}

		/// <summary>
		/// Collapsed while EditMode is true, visible otherwise.
		/// </summary>
		public System.Windows.Visibility VisibleInEditMode {
			get {
				if ( EditMode == true )
					return System.Windows.Visibility.Collapsed;
				else
					return System.Windows.Visibility.Visible;
			}
		}

		public bool DetermineOnScreen {
			get {
				return DataObject.DetermineOnScreen;
			}
			set {
				// Without interaction the flag is forced to false whatever value is assigned; both
				// notifications are raised on every set because HeightWeightEnable is derived from
				// this flag.
				if ( this.AllowInteraction == true ) {
					if ( this.DetermineOnScreen != value ) {
						DataObject.DetermineOnScreen = value;
					}
				} else {
					DataObject.DetermineOnScreen = false;
				}
				this.NotifyPropertyChanged("DetermineOnScreen");
				this.NotifyPropertyChanged("HeightWeightEnable");
			}
		}

		public bool HeightWeightEnable {
			get {
				return !DetermineOnScreen;
			}
		}

		public FormType FormType {
			get { return DataObject.FormType; }
			set {
				if ( FormType != value ) {
					DataObject.FormType = value;
					UpdatePreview ();
					NotifyPropertyChanged("FormType");
					// isHatchEnable depends on FormType being Surface, so it is notified together
					// with FormType.
					this.NotifyPropertyChanged("isHatchEnable");
				}
			}
		}

		public List<Tuple<FormType, string>> FormTypes {
			get { return _FormTypes; }
		}

		public List<Tuple<LayerHatchType, string>> LayerHatchTypes {
			get { return _LayerHatchTypes; }
		}

		public bool isHatchEnable {
			get { return DataObject.FormType == FormType.Surface; }
		}

		public LayerHatchType HatchType {
			get {
				return DataObject.HatchType;
			}
			set {
				if ( HatchType != value ) {
					DataObject.HatchType = value;
					// The new hatch type is applied on the platform without a dialog before the
					// preview is rebuilt.
					PlatformFunctionality.EditHatchSettingsWithoutDlg( value , false);
					UpdatePreview ();
					NotifyPropertyChanged("HatchType");
				}
			}
		}

		public bool IsSystem {
			get {
				// Exact, case-sensitive comparison with "SYSTEM"; any other material, including
				// null, gives false.
				if ( Material != "SYSTEM" )
					return false;
				return true;
			}
		}

		public ICommand CmdSetHatch {
			get {
				if ( _CmdSetHatch == null ) {
					_CmdSetHatch = new RelayCommand((o) => {
						var result = PlatformFunctionality.EditHatchSettings(false);
						// A None result leaves the hatch type unchanged; any other result goes
						// through the HatchType setter, which also applies it on the platform.
						if ( result != LayerHatchType.None ) {
							HatchType = result;
							UpdatePreview();
						}
					});
				}

				return _CmdSetHatch;
			}
		}

		public LayerHatchType LayerType {
			get {
				return DataObject.LayerType;
			}
			set {
				if ( LayerType != value ) {
					DataObject.LayerType = value;
					PlatformFunctionality.EditLayerSettingsWithoutDlg(value);
					UpdatePreview ();
					NotifyPropertyChanged("LayerType");
				}
			}
		}

		public ICommand CmdSetLayer {
			get {
				if ( _CmdSetLayer == null ) {
					_CmdSetLayer = new RelayCommand( o =>
					{
						var result = PlatformFunctionality.EditLayerSettings();
						// As with the hatch command, None keeps the current layer type and
						// anything else is routed through the LayerType setter.
						if (result != LayerHatchType.None) {
							LayerType = result;
							UpdatePreview();
						}
					});
				}
				return _CmdSetLayer;
			}
		}

		public ICommand CmdSetLabel {
			get {
				if ( _CmdSetLabel == null ) {
					_CmdSetLabel = new RelayCommand(SetLabel);
				}
				return _CmdSetLabel;
			}
		}

		private void SetLabel(object o) {
			// ObjLabel is only re-read by bindings when the label dialog returns 1.
			if (PlatformFunctionality.EditLabelSettings() == 1) {
				NotifyPropertyChanged("ObjLabel");
			}
		}

		public override string Material {
			get {
				return base.Material;
			}

			set {
				if ( Material != value ) {
					base.Material = value;
					// IsSystem is computed from Material, so it and HatchType are notified
					// whenever the material actually changes.
					NotifyPropertyChanged("HatchType");
					NotifyPropertyChanged("IsSystem");
				}
			}
		}

		public override ViewDirection CurrentViewDirection {
			get {
				return base.CurrentViewDirection;
			}
			set {
				// The converted geometry view is stored on the definition first, then the base
				// class takes over the direction itself.
				DataObject.View = LibObjectPreviewFactory.ToGeometryView(value);
				base.CurrentViewDirection = value;
			}
		}

		#endregion Properties
	}
}
