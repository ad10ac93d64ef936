using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace RalvoNor.Commands
{
	/// <summary>
	/// Highlight overrule used while selecting transient graphics.
	/// The highlight methods of the entities are disabled.
	/// </summary>
	internal class TransientSelectionHighlightOverrule : HighlightOverrule
	{
		/// <inheritdoc />
		/// <summary>
		/// Overrides the highlight method - do nothing.
		/// </summary>
		/// <param name="entity">added to the highlighting list.</param>
		/// <param name="subId">added to the highlighting list (Description taken from <see cref="Highlight"/>).</param>
		/// <param name="highlightAll">added to the highlighting list(Description taken from <see cref="Highlight"/>).</param>
		public override void Highlight(Entity entity, FullSubentityPath subId, bool highlightAll)
		{
		}

		/// <inheritdoc />
		/// <summary>
		/// Checker method, is the overrule applicable for the <see cref="Entity"/>.
		/// The overrule is always applicable.
		/// </summary>
		/// <param name="overruledSubject">to check.</param>
		/// <returns>true</returns>
		public override bool IsApplicable(RXObject overruledSubject)
		{
			// Applies to every entity, so while registered no entity highlights itself and only
			// the transient highlight mode is shown.
			return true;
		}
	}
}
