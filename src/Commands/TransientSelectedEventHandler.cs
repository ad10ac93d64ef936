/*
 * Declares an internal event delegate whose sender is the selected SelectableTransient.
 */
using System;

namespace RalvoNor.Commands {
	internal delegate void TransientSelectedEventHandler(SelectableTransient sender, EventArgs args);
}
