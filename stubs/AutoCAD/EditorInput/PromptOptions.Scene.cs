// Stands in for the host's common prompt options: message and keywords.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptOptions
    {
        public PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public bool AppendKeywordsToMessage { get; set; } = true;

        public bool AllowNone { get; set; }

        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            // Here each global name also serves as the keyword's local and display name, and the
            // bracketed list in the message is not read; AutoCAD takes the local names from that
            // list in the message.
            foreach (string keyword in globalKeywords.Split(' '))
            {
                if (keyword.Length > 0)
                {
                    Keywords.Add(keyword);
                }
            }
        }
    }
}
