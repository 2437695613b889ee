using System;
using System.Windows.Forms;

namespace Galatea.GUI
{
    /// <summary>
    /// The main window's console: a read-only text box that lines are added to.
    /// </summary>
    public class ConsoleBox : TextBox
    {
        public ConsoleBox()
        {
            this.Multiline = true;
            this.ReadOnly = true;
            this.ScrollBars = ScrollBars.Vertical;
        }

        public void PrintLine(string text)
        {
            this.AppendText(text + Environment.NewLine);
        }
    }
}
