using System.Windows.Forms;

namespace Galatea.GUI
{
    /// <summary>
    /// The main window's console: a list that each printed line is added to, the newest shown.
    /// </summary>
    public class ConsoleBox : ListBox
    {
        public void PrintLine(string text)
        {
            this.TopIndex = this.Items.Add(text);
        }
    }
}
