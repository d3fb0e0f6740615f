/*
 * Entry point: builds the application shell, stores it in the public static Shell field, then
 * hands control to its Run method.
 */
using System;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;

namespace Evvador.WindowsMobile6.Standard
{
    static class Program
    {
        public static ApplicationShell Shell;
        
        [MTAThread]
        static void Main()
        {
            Shell = new Shell();
            Shell.Run();
        }
    }
}
