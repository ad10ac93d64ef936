// Stands in for the host's options of a keyword prompt.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message)
        {
        }

        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords)
        {
            SetMessageAndKeywords(messageAndKeywords, globalKeywords);
        }
    }
}
