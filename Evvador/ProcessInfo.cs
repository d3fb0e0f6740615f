/*
 * Holds the process and thread handles and IDs that a native process-creation call fills in.
 */
namespace Evvador
{
	public class ProcessInfo
	{
		public int Process;
		public int Thread;
		public int ProcessID;
		public int ThreadID;
	}
}
