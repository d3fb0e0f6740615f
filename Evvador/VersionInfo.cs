using System;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// A four part version (major.minor.build.revision) with the download Url of that version.
    /// Versions compare part by part, major first.
    /// </summary>
    public class VersionInfo : IVersionInfo
    {
        private int m_major;
        private int m_minor;
        private int m_build;
        private int m_revision;
        private string m_url = string.Empty;

        private static readonly VersionInfo m_empty = new VersionInfo(0, 0, 0, 0);

        public VersionInfo(int major, int minor, int build, int revision)
        {
            m_major = major;
            m_minor = minor;
            m_build = build;
            m_revision = revision;
        }

        public static VersionInfo Empty
        {
            get { return m_empty; }
        }

        /// <summary>
        /// Reads "1.2.3.4"; missing parts are 0, so "1.2" is 1.2.0.0.
        /// </summary>
        public static VersionInfo FromString(string version)
        {
            string[] parts = version.Trim().Split('.');
            int[] values = new int[4];
            for (int i = 0; i < parts.Length && i < 4; i++)
            {
                values[i] = Int32.Parse(parts[i]);
            }
            return new VersionInfo(values[0], values[1], values[2], values[3]);
        }

        public int Major
        {
            get { return m_major; }
            set { m_major = value; }
        }

        public int Minor
        {
            get { return m_minor; }
            set { m_minor = value; }
        }

        public int Build
        {
            get { return m_build; }
            set { m_build = value; }
        }

        public int Revision
        {
            get { return m_revision; }
            set { m_revision = value; }
        }

        public string Version
        {
            get { return string.Format("{0}.{1}.{2}.{3}", m_major, m_minor, m_build, m_revision); }
        }

        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public bool IsNull
        {
            get { return ReferenceEquals(this, m_empty); }
        }

        private static int Compare(VersionInfo a, VersionInfo b)
        {
            int[] x = new int[] { a.m_major, a.m_minor, a.m_build, a.m_revision };
            int[] y = new int[] { b.m_major, b.m_minor, b.m_build, b.m_revision };
            for (int i = 0; i < 4; i++)
            {
                if (x[i] != y[i])
                    return x[i].CompareTo(y[i]);
            }
            return 0;
        }

        public static bool operator >(VersionInfo a, VersionInfo b)
        {
            return Compare(a, b) > 0;
        }

        public static bool operator <(VersionInfo a, VersionInfo b)
        {
            return Compare(a, b) < 0;
        }
    }
}
