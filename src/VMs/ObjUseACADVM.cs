/*
 * Lets the user choose a library object definition, either from the library tree or by picking a
 * matching object in the drawing, together with a use mode. The list of modes offered depends on
 * the current library type. The constructor picks that mode list and the use type, then restores
 * the mode last applied for the same use type from a static dictionary shared by every instance.
 * On apply, the imported definition's id is translated to its source id in the drawing and the
 * chosen mode is remembered for the next dialog.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ath_CSharp;
using Ath_CSharp.Dialoge;
using Ath_CSharp.Interfaces;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries;
using RalvoNor.Model.Libs;
using Cpl_Net;
using NetBase.VMs;
using NetCommands;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RalvoNor.VMs
{
    public class ObjUseACADVM : ObjUseVM
    {
        /// <summary>
        /// Kept so that objects picked in the drawing can be checked against this object type.
        /// </summary>
        private readonly LibraryObjectType _DefaultFilter;

        /// <summary>
        /// Each message carries a text key and a German fallback text.
        /// </summary>
        private static readonly Message _MessageInvalidObject = new Message("ATH_LIB_008", "Objekt nicht geeignet");
        private static readonly Message _MessageSelectObject = new Message("ATH_LIB_009", "Objekt wählen");

        internal ObjUseACADVM(
            Libraries libraries,
            LibObjectDefinition preSelection,
            ILibObjectPreviewFactory previewFactory,
            ILibObjectTest libObjectTest,
            LibraryObjectType defaultFilter)
            : base(libraries, preSelection, previewFactory, libObjectTest, defaultFilter)
        {
            _DefaultFilter = defaultFilter;

            // SetUseModes must run before SetPrevUseMode. It sets CurrentUseType, which the lookup
            // uses, and resets SelectedUseModeType to the first mode; in the other order a
            // remembered mode would be overwritten.
            SetUseModes();
            if (CurrentUseType != UseType.Undefined)
            {
                LibTreeRoot.CurrentUseType = CurrentUseType;
            }

            SetPrevUseMode();
        }

        /// <summary>
        /// Filled in only by OnApply when a definition was imported; otherwise it keeps its
        /// previous value.
        /// </summary>
        public Ename ImportedDefinitionId { get; private set; }

        /// <summary>
        /// Besides the base checks, Apply needs a defined use mode.
        /// </summary>
        protected override bool CanApply()
        {
            if (!base.CanApply())
                return false;

            return SelectedUseModeType != UseModeType.Undefined;
        }

        protected override void OnApply()
        {
            base.OnApply();

            if (ImportedDefinition == null)
            {
                return;
            }

            // The current library's reader is cast to CurrentDwgLibReader to map the imported
            // definition's id back to its source entity.
            ImportedDefinitionId = (CurrentLibrary.Reader as CurrentDwgLibReader).GetSourceId(ImportedDefinition.Id);

            // The mode is saved only after an apply that imported a definition, because the early
            // return above skips it.
            SaveSelectedMode();
        }

        protected override LibObjectDefinition GetDefinitionFromObject()
        {
            // The drawing selection runs through ExecuteWithUserInteraction, which wraps
            // SelectDefinitionFromObject.
            return this.ExecuteWithUserInteraction(SelectDefinitionFromObject);
        }

        /// <summary>
        /// Repeats the pick until the object's TYPE maps to the default filter and it yields a NAME
        /// or BGR reference. Each rejected object shows a warning and prompts again. A failed or
        /// empty pick returns null.
        /// </summary>
        private LibObjectDefinition SelectDefinitionFromObject()
        {
            var scene = new ACADScene(
                Application.DocumentManager.MdiActiveDocument);

            Ename ename = null;
            Scene3DErrorCode errorCode;

            while (true)
            {
                Ename gdxameObject = scene.SelectEntity(_MessageSelectObject, HelpAction, out errorCode);

                if (errorCode != Scene3DErrorCode.eSuccess)
                {
                    return null;
                }

                if (Ename.isNullOrEmpty(gdxameObject))
                    return null;

                using (DtaFilePointer gdxObject = DtaFilePointer.open(
                    DtaType.GDXAME, DtaFilePointer.kRead, gdxameObject))
                {
                    string typeName = string.Empty;
                    gdxObject.get("TYPE", ref typeName);
                    // Reset on every pass so that a reference read from a rejected object is not
                    // carried into the check.
                    ename = null;
                    // NAME is read first, and BGR only if NAME could not be read.
                    if (!gdxObject.get("NAME", ref ename))
                    {
                        gdxObject.get("BGR", ref ename);
                    }

                    if (LibraryHelper.ToObjectType(typeName) == _DefaultFilter && !Ename.isNullOrEmpty(ename))
                        break;

                    MessageBox.Show(_MessageInvalidObject,
                        ApplicationSettingsVM.ProductName,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // Returns null when the library is not read through a CurrentDwgLibReader.
            var reader = CurrentLibrary.Reader as CurrentDwgLibReader;
            if (reader == null)
                return null;

            return reader.GetObjectDefinition(ename);
        }

        private void SaveSelectedMode()
        {
            // Undefined is never stored, so an empty choice does not replace a remembered mode.
            if (SelectedUseModeType == UseModeType.Undefined)
                return;

            PreSelectedMode[CurrentUseType] = SelectedUseModeType;
        }

        private void SetPrevUseMode()
        {
            // Only a defined mode remembered for the current use type is restored; otherwise the
            // first mode chosen by SetUseModes stays.
            if (!PreSelectedMode.ContainsKey(CurrentUseType))
                return;

            PreSelectedMode.TryGetValue(CurrentUseType, out UseModeType useModeType);

            if (useModeType == UseModeType.Undefined)
                return;
            SelectedUseModeType = useModeType;
        }

        /// <summary>
        /// Static, so the choice outlives the dialog. Because it is keyed by UseType, library types
        /// that share a use type share one entry; for example, TBAR and BAR both map to
        /// UseType.TBAR.
        /// </summary>
        public static Dictionary<UseType, UseModeType> PreSelectedMode { get; private set; } = new Dictionary<UseType, UseModeType>();

        private ICommand _CmdPartProps;
        public ICommand CmdPartProps
        {
            get
            {
                // Created once on first access and always executable. The preview is refreshed
                // only when the property dialog returns true.
                return _CmdPartProps ?? (_CmdPartProps = new RelayCommand(o =>
                {
                    if (BarCsPropDlg.ath_bar_cs_prop())
                        LibTreeRoot.UpdatePreview();
                },
                o => true
                ));
            }
        }

        #region UseMode

        /// <summary>
        /// Mode lists offered per library type. SetUseModes assigns them by reference, and some
        /// lists serve two library types.
        /// </summary>
        private readonly List<UseModeType> _BarOrPanelUseModes = new List<UseModeType>
        {
            UseModeType.ChangeBarAndBracing,
            UseModeType.DefaultValues,
            UseModeType.DefaultValuesAlignedWithDependentObjects,
            UseModeType.CopyArms,
            UseModeType.CopyFlags
        };

        private readonly List<UseModeType> _BgrUseModes = new List<UseModeType>
        {
            UseModeType.SharePicture,
            UseModeType.CopyShowBorder,
            UseModeType.CopyArms
        };

        private readonly List<UseModeType> _ElemUseModes = new List<UseModeType>
        {
            UseModeType.ChangeBarAndBracing,
            UseModeType.DefaultValues,
            UseModeType.DefaultValuesAlignedWithDependentObjects,
            UseModeType.CopyArms
        };

        private readonly List<UseModeType> _RegionOrWallUseModes = new List<UseModeType>
        {
            UseModeType.ChangeBarAndBracing,
            UseModeType.CopyArms
        };

        private readonly List<UseModeType> _BarLibUseModes = new List<UseModeType>
        {
            UseModeType.Insert,
            UseModeType.Detatch,
            UseModeType.Attach,
            UseModeType.Update,
            UseModeType.EditParams
        };

        private readonly List<UseModeType> _PanelLibUseModes = new List<UseModeType>
        {
            UseModeType.New,
            UseModeType.Detach,
            UseModeType.Attach,
            UseModeType.Update,
            UseModeType.Insert
        };

        private readonly List<UseModeType> _BgrLibUseModes = new List<UseModeType>
        {
            UseModeType.ObjBlock,
            UseModeType.ObjSolid,
            UseModeType.ObjProjection
        };

        private readonly List<UseModeType> _RegionLibUseModes = new List<UseModeType>
        {
            UseModeType.New,
            UseModeType.Update
        };

        private readonly List<UseModeType> _ElemOrWallLibUseModes = new List<UseModeType>
        {
            UseModeType.New,
            UseModeType.Detach,
            UseModeType.Attach,
            UseModeType.Update
        };

        /// <summary>
        /// Stays empty until SetUseModes assigns a list, or if the library type is not matched.
        /// </summary>
        private List<UseModeType> _UseModes = new List<UseModeType>();

        public List<UseModeType> UseModes
        {
            get { return _UseModes; }
            private set
            {
                _UseModes = value; this.NotifyPropertyChanged("UseModes");
            }
        }

        /// <summary>
        /// Maps the current library type to a use type and a mode list. The REGION case assigns
        /// only the list and leaves CurrentUseType as it was. With no current library, nothing is
        /// assigned.
        /// </summary>
        private void SetUseModes()
        {
            if (LibTreeRoot.CurrentLibrary != null)
            {
                switch (LibTreeRoot.CurrentLibrary.LibraryType.Value)
                {
                    case LibraryType.TBAR:
                        CurrentUseType = UseType.TBAR;
                        UseModes = _BarOrPanelUseModes;
                        break;
                    case LibraryType.TBARCABLECHANNEL:
                    case LibraryType.TBARCABLECHANNELMOUNTED:
                        CurrentUseType = UseType.TBARCableChannel;
                        UseModes = _BarOrPanelUseModes;
                        break;
                    case LibraryType.TBGR:
                        CurrentUseType = UseType.TBGR;
                        UseModes = _BgrUseModes;
                        break;
                    case LibraryType.TELEM:
                        CurrentUseType = UseType.TELEM;
                        UseModes = _ElemUseModes;
                        break;
                    case LibraryType.TPLAT:
                        CurrentUseType = UseType.TPLAT;
                        UseModes = _RegionOrWallUseModes;
                        break;
                    case LibraryType.TWAND:
                        CurrentUseType = UseType.TWAND;
                        UseModes = _RegionOrWallUseModes;
                        break;
                    case LibraryType.BAR:
                        CurrentUseType = UseType.TBAR;
                        UseModes = _BarLibUseModes;
                        break;
                    case LibraryType.BGR_OBJECT:
                        CurrentUseType = UseType.TBGR;
                        UseModes = _BgrLibUseModes;
                        break;
                    case LibraryType.ELEM:
                        CurrentUseType = UseType.TELEM;
                        UseModes = _ElemOrWallLibUseModes;
                        break;
                    case LibraryType.PANEL:
                        CurrentUseType = UseType.TPLAT;
                        UseModes = _PanelLibUseModes;
                        break;
                    case LibraryType.REGION:
                        UseModes = _RegionLibUseModes;
                        break;
                    case LibraryType.WALL:
                        CurrentUseType = UseType.TWAND;
                        UseModes = _ElemOrWallLibUseModes;
                        break;
                }
            }

            // The first mode in the list becomes the selection; for TBGR that is SharePicture. An
            // empty list yields the enum's default value.
            SelectedUseModeType = UseModes.FirstOrDefault();
        }

        private UseModeType _SelectedUseModeType;

        public UseModeType SelectedUseModeType
        {
            get { return _SelectedUseModeType; }
            set
            {
                // Notifies only on a real change, so reassigning the same mode does not trigger
                // bound views.
                if (_SelectedUseModeType != value)
                {
                    _SelectedUseModeType = value;
                    this.NotifyPropertyChanged("SelectedUseModeType");
                }
            }
        }

        #endregion
    }
}
