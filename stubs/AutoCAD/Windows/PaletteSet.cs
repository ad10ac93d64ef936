// Stands in for the host's palette sets and palette themes: state only, no window.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 2,
        ShowAutoHideButton = 4,
        ShowCloseButton = 8,
        NameEditable = 16,
        ShowTabForSingle = 64,
        UsePaletteNameAsTitleForSingle = 128,
        Snappable = 256,
    }

    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000,
    }

    public enum StateEventIndex
    {
        Show = 0,
        Hide = 1,
        ThemeChange = 2,
        ExpandedAutoroll = 3,
        CollapsedRolled = 4,
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState)
        {
            NewState = newState;
        }

        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteActivatedEventHandler(object sender, EventArgs e);
    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);
    public delegate void PaletteSetHelpEventHandler(object sender, EventArgs e);
    public delegate void PaletteSetDestroyEventHandler(object sender, EventArgs e);

    public partial class PaletteSet
    {
        private readonly List<KeyValuePair<string, object>> _Palettes = new List<KeyValuePair<string, object>>();
        private bool _Visible;
        private bool _RolledUp;

        /// <summary>
        /// The cmd argument is ignored in this stub, whereas AutoCAD keeps it as the command that
        /// shows the palette set again.
        /// </summary>
        public PaletteSet(string name, string cmd, Guid toolId)
        {
            Name = name;
            Id = toolId;
        }

        public Guid Id { get; }
        public string Name { get; set; }
        public bool KeepFocus { get; set; }
        public System.Drawing.Icon Icon { get; set; }
        public PaletteSetStyles Style { get; set; }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }
        public System.Drawing.Size Size { get; set; }
        public System.Drawing.Size MinimumSize { get; set; }
        public System.Drawing.Point Location { get; set; }
        public bool AutoRollUp { get; set; }
        public int Count => _Palettes.Count;

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
                }
            }
        }

        public bool RolledUp
        {
            get { return _RolledUp; }
            set
            {
                if (_RolledUp != value)
                {
                    _RolledUp = value;
                    StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.CollapsedRolled : StateEventIndex.ExpandedAutoroll));
                }
            }
        }

        public event PaletteActivatedEventHandler PaletteActivated;
        public event PaletteSetStateEventHandler StateChanged;
        public event PaletteSetHelpEventHandler Help;
        public event PaletteSetDestroyEventHandler PaletteSetDestroy;

        public object this[int index] => _Palettes[index].Value;

        public void Add(string name, System.Windows.Forms.Control control)
        {
            _Palettes.Add(new KeyValuePair<string, object>(name, control));
        }

        public void AddVisual(string name, System.Windows.Controls.Control control)
        {
            AddVisual(name, control, true);
        }

        /// <summary>
        /// The resize flag is ignored in this stub: the control is only appended, whereas AutoCAD
        /// uses the flag to decide whether WPF content is sized to the palette set.
        /// </summary>
        public void AddVisual(string name, System.Windows.Controls.Control control, bool bResizeContentToPaletteSize)
        {
            _Palettes.Add(new KeyValuePair<string, object>(name, control));
        }

        public void Remove(int index)
        {
            _Palettes.RemoveAt(index);
        }

        /// <summary>
        /// This stub only raises PaletteActivated, while AutoCAD moves focus to the palette set
        /// window.
        /// </summary>
        public void Focus()
        {
            PaletteActivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised by the host when the user asks for help on the palette set.</summary>
        public void RaiseHelp() => Help?.Invoke(this, EventArgs.Empty);

        /// <summary>Raised by the host when the palette set is destroyed.</summary>
        public void RaiseDestroy() => PaletteSetDestroy?.Invoke(this, EventArgs.Empty);
    }
}

namespace Autodesk.Windows.Palettes
{
    public static class PaletteThemeDefaults
    {
        public static readonly System.Drawing.Color DarkOverallColor = System.Drawing.Color.FromArgb(59, 68, 83);
        public static readonly System.Drawing.Color LightOverallColor = System.Drawing.Color.FromArgb(240, 240, 240);
    }

    /// <summary>Colours of the palettes, derived from the overall theme colour.</summary>
    public class PaletteTheme
    {
        public PaletteTheme(System.Drawing.Color overallColor)
        {
            PaletteTabBackgroundColor = overallColor;
            PaletteContainerBackgroundColor = Shade(overallColor, overallColor.GetBrightness() < 0.5f ? 16 : -16);
        }

        public System.Drawing.Color PaletteTabBackgroundColor { get; }
        public System.Drawing.Color PaletteContainerBackgroundColor { get; }

        private static System.Drawing.Color Shade(System.Drawing.Color c, int delta)
        {
            Func<int, int> clamp = v => Math.Max(0, Math.Min(255, v + delta));
            return System.Drawing.Color.FromArgb(c.A, clamp(c.R), clamp(c.G), clamp(c.B));
        }
    }
}
