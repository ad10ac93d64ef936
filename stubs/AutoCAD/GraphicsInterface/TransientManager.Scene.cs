// Stands in for the host's transient graphics: the shown drawables with their mode and parent, drawn when added; device input is sent to one of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class TransientManager : IDisposable
    {
        private static readonly List<Shown> _Shown = new List<Shown>();

        /// <summary>A handle on the one set of transient graphics; disposing it leaves them as they are.</summary>
        public static TransientManager CurrentTransientManager => new TransientManager();

        /// <summary>The drawables shown now, parents before their children.</summary>
        public static IReadOnlyList<Drawable> Transients => _Shown.Select(s => s.Drawable).ToList();

        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (drawable == null || _Shown.Any(s => s.Drawable == drawable))
            {
                return false;
            }
            _Shown.Add(Draw(new Shown { Drawable = drawable, Mode = mode }));
            return true;
        }

        public bool AddChildTransient(Drawable child, Drawable parent)
        {
            Shown owner = _Shown.FirstOrDefault(s => s.Drawable == parent);
            if (owner == null || child == null)
            {
                return false;
            }
            _Shown.Add(Draw(new Shown { Drawable = child, Mode = owner.Mode, Parent = parent }));
            return true;
        }

        /// <summary>Takes the drawable off the screen, with its children.</summary>
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers)
        {
            int removed = _Shown.RemoveAll(s => s.Drawable == drawable || s.Parent == drawable);
            return removed > 0;
        }

        /// <summary>The mode the drawable is shown in; null when it is not shown.</summary>
        public static TransientDrawingMode? ModeOf(Drawable drawable) => _Shown.FirstOrDefault(s => s.Drawable == drawable)?.Mode;

        /// <summary>The traits the drawable set when it was last drawn; null when it is not shown.</summary>
        public static DrawableTraits TraitsOf(Drawable drawable) => _Shown.FirstOrDefault(s => s.Drawable == drawable)?.Traits;

        /// <summary>The host's part: a mouse message (WM_...) over the shown transient; gives whether it was handled.</summary>
        public static bool SendDeviceInput(Transient target, int message)
        {
            if (_Shown.All(s => s.Drawable != target))
            {
                return false;
            }
            var args = new DeviceInputEventArgs(message);
            target.RaiseDeviceInput(args);
            return args.Handled;
        }

        public void Dispose()
        {
        }

        private static Shown Draw(Shown shown)
        {
            shown.Traits = new DrawableTraits();
            shown.Drawable.SetAttributes(shown.Traits);
            shown.Drawable.WorldDraw(new WorldDraw());
            return shown;
        }

        private class Shown
        {
            public Drawable Drawable;
            public TransientDrawingMode Mode;
            public Drawable Parent;
            public DrawableTraits Traits;
        }
    }
}
