/*
 * Membrane variant of the object edit dialog under the object type "FOLIE"; the base class drives
 * the dialog, and this class builds the view model and picks its title from configuration.
 */
using AplDictColVM;
using Ath_CSharp.Data;
using RalvoNor.VMs;
using Autodesk.AutoCAD.DatabaseServices;
using CPL;
using NetBase.Utilities;
using PLATIUM.Model;
using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.Views.CommandViews;
using PLATIUM.Views.ObjectParamsViews;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Cpl_Net;
using PLATIUM.Views.GraphView;
using Path = System.IO.Path;

namespace RalvoNor.Commands
{
	internal class MembraneEditCmd : ObjectEditCmd<MembraneParamsView, Ath_CSharp.Views.RepresentationParams.MembraneRepresentationParamsView>
	{
		internal MembraneEditCmd(IApplication app)
			: base(app, "FOLIE")
		{
		}

		protected override EditObjectVM CreateVM(DefinitionObject definitionObject)
		{
			var viewModel = new MembraneObjectEditAcadVM(definitionObject as AthMembraneDefinition);
			viewModel.HelpTopic = "~_MEMBRANE";
			viewModel.WindowTitle = Cpl_Net.Main.cfgGet(new object[] { "*HZ_FOLIE*", "SN" }) != null
					? Text.DB["HZ169", "Schicht"]
					: Text.DB["ATH_DCL_HLBZ_035", "Folie"];
			return viewModel;
		}
	}
}
