// Stands in for the host's options of a selection prompt; typed keywords are reported through KeywordInput.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }

        public string MessageForRemoval { get; set; }

        public bool SingleOnly { get; set; }

        public bool SinglePickInSpace { get; set; }

        public bool AllowDuplicates { get; set; }

        public bool RejectObjectsOnLockedLayers { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public event SelectionTextInputEventHandler KeywordInput;

        internal void RaiseKeywordInput(string input)
        {
            KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(input));
        }
    }
}
