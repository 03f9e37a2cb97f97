/*
 * Saves the application's user settings when the app exits, then lets the base exit handling run.
 */
using System.Windows;

namespace ValvaVan
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnExit(ExitEventArgs e)
        {
            ValvaVan.Properties.Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
