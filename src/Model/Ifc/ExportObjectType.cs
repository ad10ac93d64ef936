/*
 * Fixed int codes for export object kinds; Unknown is 0, the enum's default.
 */
namespace RalvoNor.Model.Ifc {
	public enum ExportObjectType : int {
		Unknown = 0,
		BAR = 1,
		BUILD = 2,
		PANEL = 3,
		ELEM = 4,
		FRONT = 5,
		LOGI_ELEM = 6,
		GROUP = 7,
		SOLID = 8,
		ESHEET = 9,
		EXTR = 10,
		DIN = 11,
		BGR = 12,
	}
}
