/*
 * Startup installs handlers that write unhandled exceptions to text files, then creates the
 * overlay window, shows and hides it once, and makes it the application's main window.
 */
using System;
using System.Windows;
using GameOverlay;
using System.IO;

namespace ElleNo
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            AppDomain.CurrentDomain.UnhandledException += (s, ex) => File.WriteAllText("overlay_crash.txt", ex.ExceptionObject.ToString());
            // Setting Handled keeps the app running after a UI-thread exception; each write
            // replaces the previous file.
            this.DispatcherUnhandledException += (s, ex) => { File.WriteAllText("overlay_dispatcher_crash.txt", ex.Exception.ToString()); ex.Handled = true; };
            base.OnStartup(e);
            // Eagerly create and show-then-hide MainWindow
            var warmup = new GameOverlay.MainWindow();
            warmup.Show();
            warmup.Hide();
            System.Windows.Application.Current.MainWindow = warmup;
        }
    }
}
