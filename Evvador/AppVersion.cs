/*
 * Keeps one process-wide VersionInfo: Initialize stores it, Get returns it, and Get returns null
 * before Initialize is called.
 */
namespace Evvador
{
	public class AppVersion
	{
		static VersionInfo s_versionInfo;

		public static void Initialize(VersionInfo versionInfo)
		{
			s_versionInfo = versionInfo;
		}

		public static VersionInfo Get()
		{
			return s_versionInfo;
		}
	}
}
