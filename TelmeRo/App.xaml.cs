/*
 * Keeps the WPF application running until its last open window closes.
 */
using System.Windows;

namespace TelmeRo
{
    public partial class App : Application
    {
        public App()
        {
            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }
    }
}
