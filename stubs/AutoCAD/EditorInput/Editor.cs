// Stands in for the host's editor: prompts answered from a queue, idle events, user interaction, commands.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    public partial class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public partial class PromptDoubleResult : PromptResult
    {
        public PromptDoubleResult(PromptStatus status, double value) : base(status, null)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public partial class Editor
    {
        /// <summary>
        /// The answers to the coming prompts, in order: the host console fills it from its input, a test directly.
        /// A <see cref="PromptStatus"/> in the queue answers the prompt with that status (Cancel, None, ...).
        /// </summary>
        public static readonly Queue<object> Answers = new Queue<object>();

        private readonly List<object[]> _Commands = new List<object[]>();

        internal Editor(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>The commands the plug-in ran with <see cref="Command"/>, in order.</summary>
        public IList<object[]> Commands => _Commands;

        /// <summary>The lines written to the command line.</summary>
        public IList<string> Messages { get; } = new List<string>();

        public event EventHandler EnteringQuiescentState;

        /// <summary>Raised by the host when the drawing goes idle.</summary>
        public void RaiseEnteringQuiescentState() => EnteringQuiescentState?.Invoke(this, EventArgs.Empty);

        public void WriteMessage(string message, params object[] parameter)
        {
            Messages.Add(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        public void Command(params object[] parameter)
        {
            _Commands.Add(parameter);
        }

        public IDisposable StartUserInteraction(IntPtr hwnd) => new UserInteraction();

        public IDisposable StartUserInteraction(System.Windows.Window window) => new UserInteraction();

        public PromptDoubleResult GetDistance(string message)
        {
            object answer = NextAnswer(message);
            if (answer is PromptStatus status)
            {
                return new PromptDoubleResult(status, 0.0);
            }
            return new PromptDoubleResult(PromptStatus.OK, Convert.ToDouble(answer, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Takes the next queued answer; an empty queue cancels the prompt.</summary>
        protected internal object NextAnswer(string message)
        {
            if (message != null)
            {
                Messages.Add(message);
            }
            return Answers.Count > 0 ? Answers.Dequeue() : PromptStatus.Cancel;
        }

        private class UserInteraction : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
