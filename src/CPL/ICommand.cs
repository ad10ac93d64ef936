/*
 * A base command contract, extended for editing an Ename entity and for palettes fed from an
 * AutoCAD document.
 */
using Cpl_Net;

namespace CPL {
	public interface ICommand {
		int Run(string helpTopic = null);
		bool Active();
	}
	public interface IObjCommand : ICommand {
		int Edit(Ename ename);
		bool initFavObj(int Index);
	}
	public interface IPaletteCommand : ICommand {
		void RefreshData(Autodesk.AutoCAD.ApplicationServices.Document activeDoc);
		void Update(Autodesk.AutoCAD.ApplicationServices.Document activeDoc);
	}
}
