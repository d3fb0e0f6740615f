using System;
using System.IO;
using System.Text.RegularExpressions;
using Evvador.Interfaces;

namespace Evvador.MeldaZa
{
    public class MeldaZaVersionInfoDeserializer : IStreamDeserializer
    {
        #region IDeserializer Members

        public object Deserialize(Stream stream)
        {
            StreamReader sr = new StreamReader(stream);
            IVersionInfo ret = VersionInfo.Empty;

            try
            {
                while (!sr.EndOfStream)
                {
                    // Each version line replaces the previous result, so the last one wins. With no
                    // such line, VersionInfo.Empty is returned.
                    string line = sr.ReadLine().Trim();
                    if (line.Length > 0)
                    {
                        // A version line has at least two quoted fields separated by "," and
                        // optional whitespace: the version, then the download link. Other lines,
                        // such as a status line, are skipped.
                        string[] split = Regex.Split(line, "\\\",\\s*\\\"");
                        if (split.Length < 2)
                            continue;

                        ret = VersionInfo.FromString(split[0].Replace("\"", "").Trim());
                        ret.Url = split[1].Replace("\"", "").Trim();
                    }
                }
            }
            finally
            {
                sr.Close();
            }
            return ret;
        }

        #endregion
    }
}
