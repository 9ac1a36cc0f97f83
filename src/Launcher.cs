using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Globalization;

/// <summary>
/// Starts the application and holds the folder settings it reads at startup.
/// </summary>
static class Launcher
{
    /// <summary>
    /// Value read from the application's XML file; part of the data folder name.
    /// </summary>
    public static string AppVersion;

    /// <summary>
    /// Path to the user work folder.
    /// </summary>
    public static string DataFolder;


    /// <summary>The main entry point for the application.</summary>
    [STAThread]
    static void Main()
    {
        // Enable the usage of Visual Styles provided by OS
        Application.EnableVisualStyles();

        // Use GDI instead of GDI+ for window controls
        Application.SetCompatibleTextRenderingDefault(false);

        // Set the provided culture to the thread,
        // so that the startup form message text loaded properly
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(MusicTool.Properties.Settings.Default.Culture);

        // A missing or unreadable XML file, or a missing node, stops startup before DataFolder is
        // set.
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Path.Combine(Application.StartupPath, StringResolver.Resolve(1448549103)));
            // This takes the selected node's Value, so the XPath must select a node that has a
            // value, such as an attribute.
            AppVersion = xmlDoc.SelectSingleNode(StringResolver.Resolve(1448549066)).Value;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // The folder lies under My Documents, and its name includes AppVersion, so each version
        // gets its own data folder.
        DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringResolver.Resolve(1448549079) + AppVersion + StringResolver.Resolve(1448548903));

        Application.Run(new MainForm());
    }


    public static bool HasArgument()
    {
        foreach (string s in Environment.GetCommandLineArgs())
        {
            // The comparison is exact and case-sensitive. The first element returned by
            // GetCommandLineArgs is the program path itself.
            if (s == StringResolver.Resolve(1448548914))
            {
                return true;
            }
        }
        return false;
    }


    public delegate void VoidAction();
}
