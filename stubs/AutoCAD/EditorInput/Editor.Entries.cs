// Stands in for the host's text prompt: the answer is the next queued one.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        public PromptResult GetString(PromptStringOptions options)
        {
            object answer = NextAnswer(options?.Message);
            if (answer is PromptStatus status)
            {
                return new PromptResult(status, null);
            }
            return new PromptResult(PromptStatus.OK, System.Convert.ToString(answer, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
