/*
 * Void callback delegate shapes taking from zero to three typed arguments.
 */
namespace Evvador
{
    public delegate void MethodInvoker();
    public delegate void MethodInvoker<T>(T arg);
    public delegate void MethodInvoker<T, U>(T arg1, U arg2);
    public delegate void MethodInvoker<T, U, V>(T arg1, U arg2, V arg3);
}
