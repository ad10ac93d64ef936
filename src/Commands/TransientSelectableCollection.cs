/*
 * Keeps a set of selectable transients, each linked to an associated object, and tracks which
 * associated objects are currently selected by listening to the transients' SelectedChanged
 * events. While the collection exists, a highlight overrule is registered for every Entity.
 * Dispose removes that overrule, erases and disposes all transients, and disposes the transient
 * manager. Because the current selection is a hash set, associated objects that are equal to each
 * other count once.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace RalvoNor.Commands
{
	internal class TransientSelectableCollection<T> : IDisposable
	{
		private List<SelectableTransient> Selectables { get; } = new();

		private Dictionary<SelectableTransient, T> SelectableMap { get; } = new();
		private readonly HashSet<T> _CurrentSelection = new();

		private TransientManager _TransientManager;
		private TransientSelectionHighlightOverrule _HighlightOverrule;

		internal TransientSelectableCollection()
		{
			_TransientManager = TransientManager.CurrentTransientManager;
			_HighlightOverrule = new TransientSelectionHighlightOverrule();

			Overrule.AddOverrule(
				RXObject.GetClass(typeof(Entity)),
				_HighlightOverrule,
				false
			);
		}

		internal IReadOnlyCollection<T> CurrentSelection
			=> _CurrentSelection;

		internal void Add(
			SelectableTransient selectable,
			T associatedObject
		)
		{
			this.Selectables.Add(selectable);
			this.SelectableMap.Add(selectable, associatedObject);

			selectable.Init(_TransientManager);

			// Seeds the selection with the transient's initial state, since SelectedChanged fires
			// only on later changes.
			if (selectable.IsSelected)
				_CurrentSelection.Add(associatedObject);

			selectable.SelectedChanged += this.SelectedChanged;
		}

		private void SelectedChanged(SelectableTransient sender, EventArgs e)
		{
			// Events from transients that were not added here are ignored.
			if (this.SelectableMap.TryGetValue(sender, out T associatedObject))
			{
				if (sender.IsSelected)
				{
					_CurrentSelection.Add(associatedObject);
				}
				else
				{
					_CurrentSelection.Remove(associatedObject);
				}
			}
		}

		public void Dispose()
		{
			foreach (var selectable in this.Selectables)
			{
				selectable.SelectedChanged -= this.SelectedChanged;
				_TransientManager.EraseTransient(selectable, new IntegerCollection());
				selectable.Dispose();
			}

			this.Selectables.Clear();
			this.SelectableMap.Clear();

			_TransientManager.Dispose();
			_TransientManager = null;

			Overrule.RemoveOverrule(
				RXObject.GetClass(typeof(Entity)),
				_HighlightOverrule
			);

			_HighlightOverrule.Dispose();
			_HighlightOverrule = null;
		}
	}
}
