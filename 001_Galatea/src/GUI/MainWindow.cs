using System.Windows.Forms;

namespace Galatea.GUI
{
    /// <summary>
    /// The main window: the loaded plug-ins above, the console below.
    /// </summary>
    public class MainWindow : Form
    {
        private Program program;
        private ListBox pluginList = new ListBox();
        public ConsoleBox console = new ConsoleBox();

        public MainWindow(Program program)
        {
            this.program = program;
            this.Text = "Galatea";
            this.pluginList.Dock = DockStyle.Top;
            this.console.Dock = DockStyle.Fill;
            this.Controls.Add(this.console);
            this.Controls.Add(this.pluginList);
        }

        /// <summary>
        /// Lists each plug-in that the program has loaded.
        /// </summary>
        public void GUI_Plugins()
        {
            this.pluginList.Items.Clear();
            foreach (IGalateaPlugin plugin in this.program.Plugins)
            {
                this.pluginList.Items.Add(plugin.GetType().FullName);
            }
        }
    }
}
