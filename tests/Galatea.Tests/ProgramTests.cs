/*
 * Tests plug-in loading and the main window inside a temporary working directory whose plugins
 * folder holds this test assembly and the xUnit assembly. The constructor builds that folder,
 * switches into it and resets TestPlugin's static fields, so each test starts with no host and no
 * line. Dispose switches back and deletes the folder. TestPlugin keeps the host that Initialize
 * receives, which lets the window test write to the console from outside the program.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Galatea.Tests
{
    /// <summary>
    /// The plug-in this test assembly offers once it is copied into a plugins folder.
    /// </summary>
    public class TestPlugin : IGalateaPlugin
    {
        public static IGalateaHost Host;
        /// <summary>
        /// When set, Initialize writes it to the host's console.
        /// </summary>
        public static string Line;

        public void Initialize(IGalateaHost host)
        {
            Host = host;
            if (Line != null)
                host.WriteToConsole(Line);
        }
    }

    public class ProgramTests : IDisposable
    {
        private readonly string _oldDirectory = Directory.GetCurrentDirectory();
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            string plugins = Path.Combine(_directory, "plugins");
            Directory.CreateDirectory(plugins);
            File.Copy(typeof(TestPlugin).Assembly.Location, Path.Combine(plugins, "TestPlugin.dll"));
            // A library with no plug-in type in it, which LoadPlugins has to pass over without
            // adding anything.
            File.Copy(typeof(FactAttribute).Assembly.Location, Path.Combine(plugins, "NoPlugin.dll"));
            Directory.SetCurrentDirectory(_directory);
            // Static fields outlive a test, so they are cleared here before each one.
            TestPlugin.Host = null;
            TestPlugin.Line = null;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_oldDirectory);
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void LoadPlugins_CreatesAndInitializesPluginTypes_AndSkipsOtherLibraries()
        {
            Program program = new Program();

            program.LoadPlugins();

            IGalateaPlugin plugin = Assert.Single(program.Plugins);
            Assert.Equal(typeof(TestPlugin).FullName, plugin.GetType().FullName);
            Assert.Same(program, TestPlugin.Host);
        }

        [Fact]
        public void Main_OpensWindow_WherePluginTextShowsInConsole()
        {
            Program program = new Program();
            TestPlugin.Line = "written while initializing";
            // Main keeps running until the window closes, so it gets its own thread, which must be
            // set to STA before Start.
            Thread ui = new Thread(program.Main);
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Waits up to 20 seconds for the window's handle, because Invoke needs one.
            Assert.True(SpinWait.SpinUntil(() => program.MainWindow != null && program.MainWindow.IsHandleCreated, 20000));

            // Invoke runs both the write and the read on the window's own thread, which owns the
            // console list.
            object[] lines = (object[])program.MainWindow.Invoke(new Func<object[]>(() =>
            {
                TestPlugin.Host.WriteToConsole("hello from a plug-in");
                return program.MainWindow.console.Items.Cast<object>().ToArray();
            }));
            program.MainWindow.Invoke(new Action(program.MainWindow.Close));
            ui.Join();

            Assert.Equal(new object[] { "written while initializing", "hello from a plug-in" }, lines);
        }
    }
}
