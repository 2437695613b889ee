/*
 * Loads plugin DLLs from a "plugins" folder under the working directory and runs the Windows Forms
 * window that hosts them. Main builds the window, then LoadPlugins creates one plugin per DLL,
 * passes it this Program as host and stores it in Plugins. The window is then given the plugins
 * and the message loop starts. Plugins call back through WriteToConsole, so the window must exist
 * before any plugin is initialized.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

using Galatea.GUI;

namespace Galatea
{
    public class Program : Galatea.IGalateaHost
    {
        List<Galatea.IGalateaPlugin> plugins = new List<Galatea.IGalateaPlugin>();
        public List<Galatea.IGalateaPlugin> Plugins { get { return this.plugins; } }

        private MainWindow mainWindow;
        public MainWindow MainWindow { get { return this.mainWindow; } }

        #region Implement IGalateaHost Interface

        /// <summary>
        /// Requires mainWindow to be set; Main creates it before LoadPlugins runs.
        /// </summary>
        public void WriteToConsole(string text)
        {
            this.mainWindow.console.PrintLine(text);
        }

        #endregion

        #region Core Functionality
        public void LoadPlugins()
        {
            // This is relative to the process's current directory, not the executable's folder.
            string directory = Directory.GetCurrentDirectory() + "\\plugins";
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Couldn't create plugin directory");
                }
                // On a first run the folder is created and nothing is loaded; a failed creation is
                // reported and also returns.
                return;
            }

            foreach (string path in Directory.GetFiles(directory))
            {
                FileInfo file = new FileInfo(path);
                // Lower-casing lets "Plugin.DLL" qualify too.
                if (file.Extension.ToLower() == ".dll")
                {
                    try
                    {
                        bool containsInterface = false;
                        Assembly asm = Assembly.LoadFrom(path);

                        Type typeFound = null;

                        Type[] types = asm.GetTypes();
                        foreach (Type type in types)
                        {
                            Type[] interfaces = type.GetInterfaces();
                            foreach (Type face in interfaces)
                            {
                                // Matches the simple name only, ignoring namespace; the first
                                // matching type wins, and any others in the same DLL are ignored.
                                if (face.Name == "IGalateaPlugin")
                                {
                                    typeFound = type;
                                    containsInterface = true;
                                }
                                if (containsInterface)
                                {
                                    break;
                                }
                            }

                            if (containsInterface)
                            {
                                break;
                            }
                        }

                        if (!containsInterface)
                        {
                            continue;
                        }

                        // If creation, the cast or Initialize throws, the catch reports it, skips
                        // this plugin and moves on to the next file.
                        IGalateaPlugin pluginInstance = (IGalateaPlugin)Activator.CreateInstance(typeFound);

                        pluginInstance.Initialize(this);

                        this.plugins.Add(pluginInstance);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message, "Error loading plugin \"" + file.Name + "\"");
                    }
                }
            }
        }
        #endregion

        #region Main
        public void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, so before MainWindow is constructed.
            Application.SetCompatibleTextRenderingDefault(false);

            this.mainWindow = new MainWindow(this);

            // The window exists first, so plugins may write to the console while they initialize.
            this.LoadPlugins();

            // Runs once Plugins is complete; Application.Run then blocks until the window closes.
            this.mainWindow.GUI_Plugins();
            Application.Run(this.mainWindow);
        }
        #endregion
    }
}
