using System;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Core.WindowsMobile;
using Evvador.Interfaces;
using Evvador.Interfaces.WindowsMobile;
using Evvador.Presenters.WindowsMobile;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;
using OpenNETCF.Threading;

namespace Evvador.WindowsMobile6.Standard
{
    static class Program
    {
        public static ApplicationShell Shell;
        
        [MTAThread]
        static void Main()
        {
            // Kept in a static field so the rest of the app can reach the running shell.
            Shell = new Shell();
            Shell.Run();
        }
    }
}
