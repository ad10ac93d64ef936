// Stands in for the platform's message box with its own button texts (the answers are queued like the others).
namespace PLATIUM.Views.Controls
{
    using PLATIUM.Views.Controls.GeneralMessageBox;

    public static partial class GeneralMessageBoxHelper
    {
        /// <summary>The button texts of the last box asked with its own buttons (Yes, No, Cancel).</summary>
        public static string[] LastButtons { get; private set; }

        /// <summary>Asks with three buttons standing for Yes, No and Cancel.</summary>
        public static MessageBoxResult ShowMessageBox(string message, string yesText, string noText, string cancelText)
        {
            LastButtons = new[] { yesText, noText, cancelText };
            return ShowMessageBox(message);
        }
    }
}
