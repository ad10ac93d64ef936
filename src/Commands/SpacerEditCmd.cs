/*
 * Edit command for spacer definitions: the base ObjectEditCmd works with the spacer parameter and
 * representation views, and this class supplies the view model with its help topic and window
 * title.
 */
using Ath_CSharp.Data;
using Ath_CSharp.Views.RepresentationParams;
using RalvoNor.VMs;
using PLATIUM.Model;
using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.Views.ObjectParamsViews;

namespace RalvoNor.Commands
{
    internal class SpacerEditCmd : ObjectEditCmd<SpacerParamsView, SpacerRepresentationParamsView>
    {
        internal SpacerEditCmd(IApplication app) : base(app, "KLOTZ")
        {

        }

        protected override EditObjectVM CreateVM(DefinitionObject definitionObject)
        {
            // The as cast passes null when the object is not an AthSpacerDefinition.
            return new SpacerObjectEditAcadVM(definitionObject as AthSpacerDefinition)
            {
                HelpTopic = "~_SPACER",
                WindowTitle = Text.DB["ATH_DCL_HLBZ_133", "Eigenschaften Klotz"],
            };
        }
    }
}
