/*
 * Wraps a message in a template file by replacing each <%Content%> marker with the message text.
 */
using System;
using System.Text;
using System.IO;
using Evvador.Interfaces;

namespace Evvador
{
	public class FileTemplateEngine : ITemplateEngine
	{
        private string m_templateFilePath = string.Empty;

        public FileTemplateEngine(string templateFilePath)
        {
            m_templateFilePath = templateFilePath;   
        }

        #region ITemplateEngine Members

        /// <summary>
        /// Opens the file, reads it in full and decodes it as UTF-8 on every call. FileMode.Open
        /// throws if the file does not exist, and Convert.ToInt32 throws OverflowException for
        /// files over 2 GB. The finally block closes the stream whether or not reading fails.
        /// </summary>
        public virtual string Process(string message)
        {
            FileStream inStr = new FileStream(m_templateFilePath, FileMode.Open);

            String result = "";
            try
            {
                int _len = Convert.ToInt32(inStr.Length);
                Byte[] _buffer = new Byte[_len];

                inStr.Read(_buffer, 0, _len);
                result = Encoding.UTF8.GetString(_buffer, 0, _len);
                result = result.Replace("<%Content%>", message);
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                inStr.Close();
            }

            return result;
        }

        #endregion
    }
}
