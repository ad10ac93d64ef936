/*
 * Edit command for seal definitions: the base ObjectEditCmd works with the seal parameter and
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
    internal class SealEditCmd : ObjectEditCmd<SealParamsView, SealRepresentationParamsView>
    {
        internal SealEditCmd(IApplication app) : base(app, "SILIKON")
        {

        }

        protected override EditObjectVM CreateVM(DefinitionObject definitionObject)
        {
            // The as cast passes null when the object is not an AthSealDefinition.
            return new SealObjectEditAcadVM(definitionObject as AthSealDefinition)
            {
                HelpTopic = "~_SEAL",
                WindowTitle = Text.DB["HZ086", "Eigenschaften Versiegelung"],
            };
        }
    }
}
