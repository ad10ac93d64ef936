/*
 * Manages AutoCAD palette sets for a fixed set of palette kinds, keeping one native palette set
 * per kind together with its hosted WinForms control or WPF view. CreatePalette picks the content
 * for a kind and passes it to UpdatePallete, which either swaps the content of an existing set or
 * builds, configures and hooks up a new one. The three dictionaries keyed by Type are shared state
 * read by Show, Hide, Focus, IsVisible and the event handlers. SaveVisibilityStatus writes
 * per-workspace visibility flags to configuration, and RestoreVisible reads them back, creating
 * and showing each flagged palette before overwriting the stored entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Ath_CSharp.Paletten;
using PW = System.Windows;
using WC = System.Windows.Controls;
using WF = System.Windows.Forms;
using Ath_CSharp.Views;
using System.Linq;
using NetBase.VMs.General;
using System.Windows.Input;
using Ath_Net;
using Cpl_Net;
using NetBase.VMs;
using NetBase.Views;

namespace ATH.GUI
{
    /// <summary>
    /// Raised with the palette kind and whether its new state is CollapsedRolled; see
    /// PaletteStateChanged.
    /// </summary>
    public delegate void PaletteSetStateChanged(PaletteSet.Type type, Boolean bShow);

    public class PaletteSet
    {
        public enum Type
        {
            UNKNOWN,

            FPLATE,

            PBROWSER,

            ITEMPROPS
        } // Type

        /// <summary>
        /// Matching is exact and case-sensitive, so "fplate" or any other text, including null,
        /// yields UNKNOWN.
        /// </summary>
        public static Type String2Type(string s)
        {
            if (s == "FPLATE")
                return Type.FPLATE;
            if (s == "PBROWSER")
                return Type.PBROWSER;
            if (s == "ITEMPROPS")
                return Type.ITEMPROPS;

            return Type.UNKNOWN;
        }

        /// <summary>
        /// Inverse of String2Type for the three known kinds; UNKNOWN and any unnamed enum value
        /// give "UNKNOWN".
        /// </summary>
        public static string Type2String(Type t)
        {
            switch (t)
            {
                case Type.FPLATE:
                    return "FPLATE";

                case Type.PBROWSER:
                    return "PBROWSER";

                case Type.ITEMPROPS:
                    return "ITEMPROPS";

                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Per-kind identifiers handed to the native PaletteSet constructor through TypeGuid; each
        /// kind needs its own distinct value.
        /// </summary>
        private const string _guid_FPLATE = "1BE4E808-2AFA-467F-A1B9-12C25C5E5C81";
        private const string _guid_PBROWSER = "9C7346A6-2BE8-4089-AD23-F57A8417C6D3";
        private const string _guid_ITEMPROPS = "5E744CE7-9389-4D0F-B00C-B266F4E4A5C1";

        /// <summary>
        /// UNKNOWN and any unnamed value map to Guid.Empty.
        /// </summary>
        private static System.Guid TypeGuid(Type t)
        {
            switch (t)
            {
                case Type.FPLATE:
                    return new System.Guid(_guid_FPLATE);

                case Type.PBROWSER:
                    return new System.Guid(_guid_PBROWSER);

                case Type.ITEMPROPS:
                    return new System.Guid(_guid_ITEMPROPS);

                default:
                    return System.Guid.Empty;
            }
        }

        /// <summary>
        /// One native palette set per kind. UNKNOWN is never stored here, and only kinds in this
        /// map are reached by Show, Hide, Focus, IsVisible and the event handlers.
        /// </summary>
        private Dictionary<Type, Autodesk.AutoCAD.Windows.PaletteSet> _PaletteSets = new Dictionary<Type, Autodesk.AutoCAD.Windows.PaletteSet>();

        /// <summary>
        /// Current WinForms content per kind. UpdatePallete writes this map and _PaletteViews on
        /// every call, so at most one of the two is non-null for a kind.
        /// </summary>
        private Dictionary<Type, WF.Control> _PaletteControls = new Dictionary<Type, WF.Control>();

        /// <summary>
        /// Current WPF content per kind; GetWpfControl reads it so UpdatePallete can detach the
        /// view it replaces.
        /// </summary>
        private Dictionary<Type, WC.Control> _PaletteViews = new Dictionary<Type, WC.Control>();

        private const string _SysVarWSCURRENT = "WSCURRENT";
        /// <summary>
        /// Config key prefix built once in the static constructor and used as the first key level
        /// by SaveVisibilityStatus and RestoreVisible.
        /// </summary>
        private static readonly string _String_Palettes = null;
        /// <summary>
        /// Help action per kind, looked up by PaletteHelp; PBROWSER and ITEMPROPS share the same
        /// help target.
        /// </summary>
        private static readonly Dictionary<Type, HelpAction> _PaletteHelps = 
            new Dictionary<Type, HelpAction> { { Type.FPLATE, new HelpAction("~_FPLATE") },
                                               { Type.PBROWSER, new HelpAction("~_PROJECT_BROWSER") },
                                               { Type.ITEMPROPS, new HelpAction("~_PROJECT_BROWSER") }};

        /// <summary>
        /// Runs once before the class is first used, so the prefix stays fixed for the process even
        /// if the user setting changes later.
        /// </summary>
        static PaletteSet()
        {
            string User = "";
            Main.cfgGet(Main._DKCFG_ANWNDR, ref User);
            _String_Palettes = User + Main._DKCFG_PALETTES;
        }

        public PaletteSet()
        {
        } // PaletteSet

        ~PaletteSet()
        {
        } // ~PaletteSet

        public event PaletteSetStateChanged OnStateChanged;

        /// <summary>
        /// Lists the kinds whose palette set exists and is visible; kinds never created are left
        /// out, and the order follows dictionary enumeration.
        /// </summary>
        public IList<Type> GetActivePalletes()
        {
            List<Type> list = new List<Type>();
            foreach (KeyValuePair<Type, Autodesk.AutoCAD.Windows.PaletteSet> pair in _PaletteSets)
            {
                if (pair.Value.Visible)
                {
                    list.Add(pair.Key);
                }
            }
            return list;            
        }

        /// <summary>
        /// Throws if the kind already has a palette set, so callers such as RestoreVisible check
        /// Has first. FPLATE gets a WinForms control and PBROWSER and ITEMPROPS a WPF view; for
        /// UNKNOWN both stay null, and UpdatePallete builds an empty set that is not stored.
        /// </summary>
        public void CreatePalette(Type type)
        {
            if (Has(type))
            {
                throw new Exception(String.Format("Palette of type {0} already exists!", type.ToString()));
            }

            WC.Control wpfControl = null;
            WF.Control winFormControl = null;

            switch (type)
            {
                case Type.FPLATE:
                    winFormControl = new FPlateParmPal();
                    break;
                case Type.PBROWSER:
                case Type.ITEMPROPS:
                    wpfControl = CreateWpfControl(type);
                    break;
            }

            UpdatePallete(type, winFormControl, wpfControl, GetDisplayName(type));
        }

        /// <summary>
        /// Returns null for kinds without a WPF view. The focus handler is attached here, so each
        /// view made by this method toggles KeepFocus on its kind's palette set.
        /// </summary>
        public WC.Control CreateWpfControl(Type type)
        {
            WC.Control wpfControl = null;

            switch (type)
            {
                case Type.PBROWSER:

                    wpfControl = new AthProjectTreeView();

                    break;

                case Type.ITEMPROPS:

                    wpfControl = new AthItemPropsView();

                    break;
            }

            if(wpfControl != null)
            {
                wpfControl.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged(type);
            }

           return wpfControl;
        }

        /// <summary>
        /// Captures only the kind, so the set is looked up when the event fires; this works for
        /// views created before their set exists, and the event is ignored while no set is
        /// registered. KeepFocus is true exactly while keyboard focus is inside the view.
        /// </summary>
        private DependencyPropertyChangedEventHandler OnIsKeyboardFocusWithinChanged(Type type)
        {
            return new DependencyPropertyChangedEventHandler((sender, e) =>
            {
                Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

                if (_PaletteSets.TryGetValue(type, out palSet))
                {
                    if ((bool)e.NewValue)
                    {
                        palSet.KeepFocus = true;
                    }
                    else
                    {
                        palSet.KeepFocus = false;
                    }
                }

            });
        }

        /// <summary>
        /// Passes a message key and a default text to Main.msgGet for each known kind; UNKNOWN gets
        /// an empty name.
        /// </summary>
        public static string GetDisplayName(Type type)
        {
            switch (type)
            {
                case Type.PBROWSER:

                    return Main.msgGet("PB_034", "Projekt Browser");

                case Type.ITEMPROPS:

                    return Main.msgGet("PB_035", "Objekteigenschaften");

                case Type.FPLATE:

                    return Main.msgGet("ATH_FPLATE_001", "Verlegeplan Formblech");

                default:

                    return "";
            }
        }

        /// <summary>
        /// Does nothing for kinds without a palette set.
        /// </summary>
        public void UpdateDisplayName(Type type)
        {
            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(type, out palSet))
            {
                palSet.Name = GetDisplayName(type);
            }
        }

        // Update all palette areas
        public void UpdatePallete(Type Type, WF.Control Control, WC.Control wpfControl, String Name)
        {
            // Content is either a WinForms control or a WPF view, never both; passing both throws
            // before any state changes.
            if (!Equals(Control, null) && !Equals(wpfControl, null))
            {
                throw new Exception("Using Control and View at once is not supported");
            }

            // Captured before the maps are overwritten so the replaced view can be detached below.
            WC.Control former = GetWpfControl(Type);

            // Both maps are overwritten even with null, so a kind switched from a control to a
            // view no longer reports the old control.
            _PaletteControls[Type] = Control;
            _PaletteViews[Type] = wpfControl;

            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(Type, out palSet))
            {
                // Removes the palette at index 0, which holds the content this class adds, before
                // the replacement is added.
                palSet.Remove(0);
                // Clearing DataContext on the replaced view drops its bindings; it is skipped when
                // the same view is passed again, since that view is re-added right after.
                if (former != null && former != wpfControl)
                {
                    former.DataContext = null;
                }
                if (!Equals(Control, null)) palSet.Add("", Control);
                if (!Equals(wpfControl, null)) palSet.AddVisual("", wpfControl);
                palSet.Name = Name;
            }
            else
            {
                // A new set is created for UNKNOWN too, but only known kinds are stored, so later
                // calls cannot reach an UNKNOWN set.
                palSet = new Autodesk.AutoCAD.Windows.PaletteSet(Name, null, TypeGuid(Type));

                if (Type != Type.UNKNOWN)
                {
                    _PaletteSets.Add(Type, palSet);
                }

                //Set Icon to application icon
                palSet.Icon = ApplicationSettingsVM.Icon;

                palSet.Style = PaletteSetStyles.NameEditable |
                                PaletteSetStyles.ShowAutoHideButton |
                                PaletteSetStyles.ShowCloseButton |
                                PaletteSetStyles.ShowPropertiesMenu |
                                PaletteSetStyles.Snappable;

                palSet.Name = Name;

                palSet.DockEnabled = DockSides.Bottom | DockSides.Left | DockSides.Right | DockSides.Top;

                // Size adds 10 pixels to the control's width and height, so 300x200 becomes
                // 310x210, and it also becomes the minimum size.
                if (!Equals(Control, null)) //for winform controll
                {
                    palSet.Size = new System.Drawing.Size(Control.Width + 10, Control.Height + 10);
                    palSet.MinimumSize = palSet.Size;

                    palSet.Add("", Control);

                    // The visible, dock, hide and show sequence is needed because docking applies
                    // only while the set is hidden. Afterwards the set is moved to 20,20 and
                    // undocked, so it ends up floating and visible.
                    palSet.Visible = true;
                    palSet.Dock = DockSides.Left;
                    palSet.Visible = false; // docking will only happen, if its not visible
                    palSet.Visible = true;

                    palSet.Location = new System.Drawing.Point(20, 20);
                    palSet.Dock = DockSides.None;
                }
                else if (wpfControl != null)    // for wpf control
                {
                    // WPF palettes start hidden and without KeepFocus; Show or RestoreVisible
                    // makes them visible, and the focus handler from CreateWpfControl sets
                    // KeepFocus later.
                    palSet.AddVisual(Name, wpfControl, true);
                    palSet.KeepFocus = false;
                    palSet.Visible = false;
                }

                // Sets with auto roll-up enabled start rolled up.
                if (palSet.AutoRollUp)
                {
                    palSet.RolledUp = true;
                }

                // Handlers are attached only when a set is created, so replacing its content later
                // adds no duplicate subscriptions.
                palSet.PaletteActivated += new PaletteActivatedEventHandler(PaletteActivated);
                palSet.StateChanged += new PaletteSetStateEventHandler(PaletteStateChanged);
                palSet.Help += new PaletteSetHelpEventHandler(PaletteHelp);
                palSet.PaletteSetDestroy += new PaletteSetDestroyEventHandler(PaletteSetDestroy);
            }
        }

        public WF.Control GetControl(Type type)
        {
            WF.Control ctrl = null;

            _PaletteControls.TryGetValue(type, out ctrl);

            return ctrl;
        }

        public WC.Control GetWpfControl(Type type)
        {
            WC.Control ctrl = null;

            _PaletteViews.TryGetValue(type, out ctrl);

            return ctrl;
        }

        /// <summary>
        /// Does nothing for kinds without a palette set and never creates one. With rollDown, a
        /// rolled-up set is also expanded.
        /// </summary>
        public void Show(Type Type, bool rollDown = false)
        {
            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(Type, out palSet))
            {
                if (!Equals(palSet, null))
                {
                    if (!palSet.Visible)
                    {
                        palSet.Visible = true;
                    }

                    if (rollDown && palSet.RolledUp)
                        palSet.RolledUp = false;
                }
            }
        } // Show

        /// <summary>
        /// Only a set that is already visible gets focus; hidden or missing sets are left alone.
        /// </summary>
        public void Focus(Type Type)
        {
            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(Type, out palSet))
            {
                if (!Equals(palSet, null))
                {
                    if (palSet.Visible)
                    {
                        palSet.Focus();
                    }
                }
            }
        } // Focus

        public Boolean Has(Type Type)
        {
            return _PaletteSets.ContainsKey(Type);
        }

        /// <summary>
        /// Hides without removing, so the set and its content stay registered and Show can bring
        /// them back.
        /// </summary>
        public void Hide(Type Type)
        {
            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(Type, out palSet))
            {
                if (!Equals(palSet, null))
                {
                    if (palSet.Visible)
                    {
                        palSet.Visible = false;
                    }
                }
            }
        } // Hide

        /// <summary>
        /// Applies Hide to every registered kind.
        /// </summary>
        public void HideAll()
        {
            foreach (KeyValuePair<Type, Autodesk.AutoCAD.Windows.PaletteSet> item in _PaletteSets)
            {
                if (item.Value.Visible)
                {
                    item.Value.Visible = false;
                }
            }
        } // HideAll

        /// <summary>
        /// Keyed by the workspace name from WSCURRENT, so each workspace keeps its own flags. Null
        /// is written to the workspace entry first, then one visibility flag per registered kind
        /// goes under prefix, workspace, kind name. Nothing is written when WSCURRENT is
        /// unavailable.
        /// </summary>
        public void SaveVisibilityStatus()
        {
            object oWSCURRENT = Main.acadGetVar(_SysVarWSCURRENT);

            if (oWSCURRENT != null)
            {
                Main.cfgSet(new string[] { _String_Palettes, oWSCURRENT.ToString() }, null);

                foreach (KeyValuePair<Type, Autodesk.AutoCAD.Windows.PaletteSet> item in _PaletteSets)
                {
                    Main.cfgSet(new string[] { _String_Palettes, oWSCURRENT.ToString(), item.Key.ToString() }, item.Value.Visible);
                }
            }
        }

        /// <summary>
        /// Reads back what SaveVisibilityStatus wrote for the current workspace and returns early
        /// when the workspace name or its entry is missing. Each true flag creates its palette if
        /// needed and shows it. The workspace entry is overwritten with null once processed.
        /// </summary>
        public void RestoreVisible()
        {
            DataKey[] res = { };
            object oWSCURRENT = Main.acadGetVar(_SysVarWSCURRENT);
            if (oWSCURRENT == null)
            {
                return;
            }

            DataKey[] WhichWS = { _String_Palettes, oWSCURRENT.ToString() };
            DataItem di = Main.cfgGet(WhichWS);
            if (di == null)
            {
                return;
            }
            di.getKeyList(ref res);

            foreach (DataKey keyvar in res)
            {
                Boolean bShow = false;
                di.get(keyvar, ref bShow);
                Type type = Type.UNKNOWN;
                // bShow keeps false unless get sets it, and a key that does not parse to a Type is
                // skipped.
                if (bShow && Enum.TryParse(keyvar.ToString(), out type))
                {
                    if (!Has(type))
                    {
                        CreatePalette(type);
                    }

                    Show(type);
                }
            }

            Main.cfgSet(WhichWS, null);
        }

        /// <summary>
        /// Returns false for kinds never created.
        /// </summary>
        public Boolean IsVisible(Type Type)
        {
            Autodesk.AutoCAD.Windows.PaletteSet palSet = null;

            if (_PaletteSets.TryGetValue(Type, out palSet))
            {
                if (!Equals(palSet, null))
                {
                    return palSet.Visible;
                }
            }

            return false;
        } // IsVisible

        private void PaletteActivated(object sender, System.EventArgs e)
        {
            // palette activated
        }

        /// <summary>
        /// Finds the sender's kind by scanning the registered sets and does not forward the
        /// ExpandedAutoroll state. Subscribers get true only for CollapsedRolled; every other
        /// forwarded state reports false.
        /// </summary>
        private void PaletteStateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (OnStateChanged != null && e.NewState != StateEventIndex.ExpandedAutoroll)
            {
                foreach (KeyValuePair<Type, Autodesk.AutoCAD.Windows.PaletteSet> item in _PaletteSets)
                {
                    if (Equals(item.Value, sender))
                    {
                        OnStateChanged(item.Key, (e.NewState == StateEventIndex.CollapsedRolled));
                    }
                }
            }
        }

        /// <summary>
        /// For a sender that is not registered, FirstOrDefault yields a default pair whose key is
        /// UNKNOWN, which has no help entry, so nothing runs.
        /// </summary>
        private void PaletteHelp(object sender, System.EventArgs e)
        {
            var kvpPalette = _PaletteSets.FirstOrDefault(x => x.Value == sender);

            HelpAction helpAction;
            if (_PaletteHelps.TryGetValue(kvpPalette.Key, out helpAction))
            {
                helpAction.Execute();
            }
        }

        private static void PaletteSetDestroy(object sender, System.EventArgs e)
        {
            // palette set destroyed
        }
    }
} // PaletteSet
