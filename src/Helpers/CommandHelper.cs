/*
 * Reads UNDOCTL bits and sends UNDO BEGIN/END commands to group changes.
 */
using Autodesk.AutoCAD.ApplicationServices;

namespace RalvoNor.Helpers
{
	internal static class CommandHelper
	{
		internal static bool CanUseUndo()
		{			
			bool result = false;

			int ctrlBits;
			object ctrlBitsObj = Cpl_Net.Main.acadGetVar("UNDOCTL");
			if (ctrlBitsObj is int)
			{
				ctrlBits = (int)ctrlBitsObj;

				// Bit 1 is undo on, bit 2 limits undo to one command; for example 5 gives true, 3
				// gives false, and a non-int value gives false.
				result = ((ctrlBits & 1) == 1) && !((ctrlBits & 2) == 2);
				
			}

			return result;
		}

		internal static bool IsUndoGroupActive()
		{
			bool result = false;

			int ctrlBits;
			object ctrlBitsObj = Cpl_Net.Main.acadGetVar("UNDOCTL");
			if (ctrlBitsObj is int)
			{
				ctrlBits = (int)ctrlBitsObj;

				// Bit 8 marks an undo group already open.
				result = (ctrlBits & 8) == 8;
				
			}

			return result;
		}

		internal static void UndoBegin(Document doc)
		{
			doc.Editor.Command("_UNDO", "_BEGIN");
		}

		internal static void UndoEnd(Document doc)
		{
			doc.Editor.Command("_UNDO", "_END");
		}
	}
}
