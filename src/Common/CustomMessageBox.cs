using System.Windows.Forms;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The buttons of a CustomMessageBox; each has the value of its MessageBoxButtons twin.
    /// </summary>
    public enum CustomMessageButtons
    {
        OK = MessageBoxButtons.OK
    }

    /// <summary>
    /// The add-in's modal message box.
    /// </summary>
    public static class CustomMessageBox
    {
        public static DialogResult Show(string text, string caption, CustomMessageButtons buttons)
        {
            return MessageBox.Show(text, caption, (MessageBoxButtons)buttons);
        }
    }
}
