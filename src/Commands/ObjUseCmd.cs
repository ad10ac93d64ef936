/*
 * Base for the library use commands. It builds the library model for the subclass's object type
 * and opens the use dialog, preselecting the definition last chosen. When the dialog is accepted
 * it stores the new selection and hands the chosen mode and the imported definition to the
 * subclass. The selection memory is an instance field, so it lasts only as long as the command
 * object. The active flag is reset in a finally block, so it clears even when the dialog or the
 * subclass throws.
 */
using Ath_CSharp.Models.Libs;
using Ath_CSharp.Resources.Styles;
using Ath_CSharp.VMs.Libraries;
using RalvoNor.Commands;
using RalvoNor.Model.Libs;
using RalvoNor.VMs;
using CPL;
using NetBase.VMs;
using PLATIUM.GeometryModel.Directions;
using PLATIUM.ViewModels.GdxFolder;
using Cpl_Net;
using Ath_CSharp.Views.Libraries;

namespace RalvoNor.Commands
{
	/// <summary>
	/// Command class to show obj use command.
	/// </summary>
	internal abstract class ObjUseCmd : ICommand
	{
		private bool _Active = false;
		/// <summary>
		/// Remembers the last library and definition chosen; CreateVM reads it and Run updates it
		/// after an accepted dialog.
		/// </summary>
		private readonly RalvoNor.Model.Libs.LibraryObjectSelection m_SelectionInfo = new RalvoNor.Model.Libs.LibraryObjectSelection();

		/// <summary>
		/// Gets the context instance of this command.
		/// </summary>
		protected abstract Ath_CSharp.Models.Libs.LibraryObjectType ObjectType { get; }

		public bool Active()
		{
			return this._Active;
		}

		public Cpl_Net.Message WindowTitle { get; protected set; }

		/// <summary>
		/// Creates new data model instance.
		/// </summary>
		/// <returns>new <see cref="Libraries"/> instance</returns>
		internal Ath_CSharp.Models.Libs.Libraries CreateLibraries()
		{
			// The object type is turned into its string form and then into a library type, which
			// selects the libraries to create.
			return LibraryFactory.CreateLibraries(LibraryHelper.ToLibraryType(LibraryHelper.ToStringType(ObjectType)));
		}

		/// <summary>
		/// Creates new view model instance.
		/// </summary>
		/// <param name="model">the <see cref="Libraries"/> instance</param>
		/// <param name="preSelection">the <see cref="LibObjectDefinition"/> instance</param>
		/// <returns>new <see cref="ObjUseACADVM"/> instance</returns>
		internal ObjUseACADVM CreateVM(Ath_CSharp.Models.Libs.Libraries libraries, Ath_CSharp.Models.Libs.LibObjectDefinition preSelection)
		{
			// An explicit preselection wins, and the stored last selection is used only when it is
			// null; Run always passes null.
			preSelection = preSelection ?? this.m_SelectionInfo.GetLastSelection(libraries, ObjectType);
			return new ObjUseACADVM(libraries, preSelection, new LibObjectPreviewFactory(), new LibObjectTest(), ObjectType);
		}

		public int Run(string helpTopic = null)
		{
			this._Active = true;
			Ath_CSharp.Models.Libs.Libraries libraries = CreateLibraries();
			ObjUseACADVM objUseVM = CreateVM(libraries, preSelection: null);
			objUseVM.HelpTopic = helpTopic;
			objUseVM.WindowTitle = (string)WindowTitle;

			try
			{
				if (ExtensionMethods.ShowModalWindow(new ObjUseView(), objUseVM, true, true) == (int)CommandVM.ResultTypes.Accepted)
				{
					m_SelectionInfo.StoreSelection(libraries, objUseVM.SelectedLibrary, objUseVM.SelectedDefinition);
					// Runs only after the selection is stored, so a throwing use-mode step still
					// leaves the choice remembered.
					ExecuteUseMode(objUseVM.SelectedUseModeType, objUseVM.ImportedDefinitionId, objUseVM.SelectedViewDirection, objUseVM.SelectedViewMode);
					return (int)CommandVM.ResultTypes.Accepted;
				}

				return (int)CommandVM.ResultTypes.Cancel;
			}
			finally
			{
				this._Active = false;
			}
		}

		protected abstract void ExecuteUseMode(UseModeType useModeType, Ename selectedDefinitionId, PLATIUM.ViewModels.GdxFolder.ViewDirection selectedViewDirection, PLATIUM.ViewModels.GdxFolder.ViewType selectedViewMode);
	}
}
