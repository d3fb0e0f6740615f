using System;
using System.IO;
using System.Reflection;

namespace Evvador
{
    public class PathUtility
    {
        public static string GetApplicationDataDirectory()
        {
            // Major version 5 or later uses the system folder. Older versions get a fixed root
            // path, which is the only branch that returns a trailing backslash.
            if (Environment.OSVersion.Version.Major >= 5)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            else
            {
                return "\\Application Data\\";
            }
        }

        public static string GetApplicationDirectory()
        {
            // Retrieve the location of the assembly,
            // without the name. AppPath

            string AssemblyCodeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;

            // Convert string to valid path

            string appDirPath = Path.GetDirectoryName(AssemblyCodeBase);


            // Off WinCE, GetDirectoryName leaves the code base URI's "file:\" (Windows) or "file:"
            // (Mono) prefix. It is stripped so a plain path is returned.
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                appDirPath = appDirPath.Replace(@"file:\", "").Replace("file:", "");
            }
            return appDirPath;
        }

        public static string GetMyDocumentsDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }
}
