/*
 * Gasket variant of the object edit dialog, keyed by the object type "DICHT": the base class reads
 * and writes the definition and manages the window, while this class only builds the gasket view
 * model with its help topic and title.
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
	internal class GasketEditCmd : ObjectEditCmd<GasketParamsView, Ath_CSharp.Views.RepresentationParams.GasketRepresentationParamsView>
	{
		internal GasketEditCmd(IApplication app)
			: base(app, "DICHT")
		{
		}

		protected override EditObjectVM CreateVM(DefinitionObject definitionObject)
		{
			// If the read definition is not an AthGasketDefinition, the as-cast hands null to the
			// view model.
			return new GasketObjectEditAcadVM(definitionObject as AthGasketDefinition)
			{
				HelpTopic = "~_GASKET",
				WindowTitle = Text.DB["ATH_DCL_HLBZ_140", "Eigenschaften Dichtung"]
			};
		}
	}
}
