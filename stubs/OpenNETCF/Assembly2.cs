// Stand-in for the OpenNETCF Smart Device Framework: only Assembly2.GetEntryAssembly, which the
// .NET Compact Framework lacks. Here the desktop runtime's own entry assembly is returned.
using System.Diagnostics;
using System.Reflection;

namespace OpenNETCF.Reflection
{
    /// <summary>
    /// Assembly helpers missing from the Compact Framework.
    /// </summary>
    public static class Assembly2
    {
        /// <summary>
        /// The assembly holding the program's entry point. When the runtime reports none (the code
        /// runs hosted, for example under a test runner), the assembly of the outermost method on
        /// the calling thread's stack is returned instead.
        /// </summary>
        public static Assembly GetEntryAssembly()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
                return entry;

            StackTrace trace = new StackTrace(false);
            for (int i = trace.FrameCount - 1; i >= 0; i--)
            {
                MethodBase method = trace.GetFrame(i).GetMethod();
                if (method != null && method.Module != null)
                    return method.Module.Assembly;
            }
            return typeof(Assembly2).Assembly;
        }
    }
}
