using System;
using System.IO;
using System.Reflection;

namespace Evvador
{
    public static class ReflectionUtility
    {
        /// <summary>
        /// Creates typeName from the named assembly, which is looked for beside the program first.
        /// </summary>
        public static T CreateInstance<T>(string assemblyName, string typeName, object[] args)
        {
            string path = Path.Combine(PathUtility.GetApplicationDirectory(), assemblyName + ".dll");
            Assembly assembly = File.Exists(path) ? Assembly.LoadFrom(path) : Assembly.Load(assemblyName);
            Type type = assembly.GetType(typeName, true);
            return (T)Activator.CreateInstance(type, args);
        }
    }

    public class GpsDeviceException : Exception
    {
        public GpsDeviceException(string message) : base(message)
        {
        }
    }
}
