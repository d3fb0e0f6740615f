using System;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.WindowsMobile6.Standard;

namespace Evvador.WindowsMobile6.Professional
{
    static class Program
    {
        /// <summary>
        /// Public and static so the rest of the application can reach the running shell.
        /// </summary>
        public static ApplicationShell Shell;
        [MTAThread]
        static void Main(){
            Shell = new Shell();
            Shell.Run();
        }

    }
}
