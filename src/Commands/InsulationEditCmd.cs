/*
 * Insulation variant of the object edit dialog, keyed by the object type "DM": the base class
 * handles window layout and the reading and writing of the definition, while this class only
 * creates the insulation view model with its help topic and localized title.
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
	internal class InsulationEditCmd : ObjectEditCmd<InsulationParamsView, Ath_CSharp.Views.RepresentationParams.InsulationRepresentationParamsView>
	{
		internal InsulationEditCmd(IApplication app)
			: base(app, "DM")
		{
		}

		protected override EditObjectVM CreateVM(DefinitionObject definitionObject)
		{
			// If the read definition is not an AthInsulationDefinition, the as-cast passes null to
			// the view model.
			return new InsulationObjectEditAcadVM(definitionObject as AthInsulationDefinition)
			{
				HelpTopic = "~_INSUL",
				WindowTitle = Text.DB["ATH_DCL_DAEM_001", "Dämmung"]
			};
		}
	}
}
