/*
 * A transient graphic that the user toggles by clicking. Its selectable entities are drawn in red
 * when selected and white otherwise, and its additional entities are attached as child transients
 * only while it is selected. A left click toggles selection, a mouse move sets the hover highlight
 * and a mouse leave clears it; every state change redraws the transient by erasing and re-adding
 * it. Init must be called with a transient manager before any redraw, since all drawing goes
 * through that manager. Selection changes are reported through SelectedChanged.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using WindowsPoint = System.Drawing.Point;
using Cursor = System.Windows.Forms.Cursor;

namespace RalvoNor.Commands
{
	internal class SelectableTransient : Transient
	{
		/// <summary>
		/// Win32 window message identifiers, compared against the message of each device input
		/// event.
		/// </summary>
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_MOUSELEAVE = 0x02A3;
		private const int WM_MOUSEMOVE = 0x0200;

		private readonly Entity[] _SelectableEntities;
		private readonly Entity[] _AdditionalEntities;
		private TransientManager _TransientManager;

		private bool IsHighlighted
		{
			get;
			set;
		}

		internal bool IsSelected
		{
			get;
			private set;
		}

		internal bool UseHighlighting
		{
			get;
			private set;
		}

		/// <summary>
		/// False only while ReDraw erases the transient; OnDeviceInput then skips click and hover
		/// handling and just calls the base.
		/// </summary>
		private bool EventsEnabled { get; set; } = true;

		public SelectableTransient(
			bool isSelected,
			bool useHighlighting,
			Entity[] entities,
			params Entity[] additionals
		)
		{
			IsSelected = isSelected;
			UseHighlighting = useHighlighting;
			_SelectableEntities = entities ?? throw new ArgumentNullException(nameof(entities));
			_AdditionalEntities = additionals ?? throw new ArgumentNullException(nameof(additionals));
		}

		protected override int SubSetAttributes(DrawableTraits traits)
		{
			// change color
			traits.TrueColor = this.IsSelected ? new EntityColor(255, 0, 0) : new EntityColor(255, 255, 255);

			return 0;
		}

		protected override void SubViewportDraw(ViewportDraw vd)
		{
			foreach (Entity entity in _SelectableEntities)
			{
				entity.ViewportDraw(vd);
			}
		}

		protected override bool SubWorldDraw(WorldDraw wd)
		{
			foreach (Entity entity in _SelectableEntities)
			{
				entity.WorldDraw(wd);
			}

			return true;
		}

		protected override void OnDeviceInput(DeviceInputEventArgs e)
		{
			if (this.EventsEnabled == false)
			{
				base.OnDeviceInput(e);
				return;
			}

			if (e.Message == WM_LBUTTONDOWN)
			{
				// The event is marked handled before toggling; a click on a selected transient
				// unselects it, and otherwise selects it.
				e.Handled = true;

				if (this.IsSelected)
				{
					this.UnSelect();
				}
				else
				{
					this.Select();
				}
			}
			else if (e.Message == WM_MOUSEMOVE)
			{
				this.HighLight();
			}
			else if (e.Message == WM_MOUSELEAVE)
			{
				this.UnHighLight();
			}

			// must call base
			base.OnDeviceInput(e);
		}

		protected override void OnPointInput(PointInputEventArgs e)
		{
			base.OnPointInput(e);
		}

		private void ForceMessage()
		{
			WindowsPoint p = Cursor.Position;
			Cursor.Position = new WindowsPoint(p.X, p.Y);
		}

		internal void Select()
		{
			if (this.IsSelected == false)
			{
				this.IsSelected = true;
				this.IsHighlighted = true;
				this.ReDraw();
				this.SelectedChanged?.Invoke(this, new EventArgs());
			}
		}

		internal void UnSelect()
		{
			if (this.IsSelected)
			{
				this.IsSelected = false;
				this.IsHighlighted = false;
				this.ReDraw();
				this.SelectedChanged?.Invoke(this, new EventArgs());
			}
		}

		internal void HighLight()
		{
			if (this.IsHighlighted == false)
			{
				this.IsHighlighted = true;
				this.ReDraw();
			}
		}

		internal void UnHighLight()
		{
			if (this.IsHighlighted)
			{
				this.IsHighlighted = false;
				this.ReDraw();
			}
		}

		private void Draw()
		{
			// Highlight mode is used only when highlighting is enabled and the transient is
			// highlighted or selected; every other case draws direct short-term.
			TransientDrawingMode mode = this.UseHighlighting
				? ((this.IsHighlighted || this.IsSelected) ? TransientDrawingMode.Highlight : TransientDrawingMode.DirectShortTerm)
				: TransientDrawingMode.DirectShortTerm;

			_TransientManager.AddTransient(this, mode, 128, new IntegerCollection());

			if (this.IsSelected)
			{
				foreach (var entity in _AdditionalEntities)
				{
					_TransientManager.AddChildTransient(entity, this);
				}
			}
		}

		private void ReDraw()
		{
			this.EventsEnabled = false;
			_TransientManager.EraseTransient(this, new IntegerCollection());
			this.EventsEnabled = true;

			this.Draw();

			// Setting the cursor to where it already is produces a new mouse-move message after
			// the redraw.
			ForceMessage();
		}

		internal void Init(
			TransientManager
			transientManager
		)
		{
			_TransientManager = transientManager;
			this.Draw();
		}

		internal event TransientSelectedEventHandler SelectedChanged;
	}
}
