// Stand-in for the Windows Mobile SMS API: sending. Each sent message becomes a file
// outbox/<yyyyMMdd-HHmmss-fff>-<to>.txt whose first line is the number and the rest the body.
using System;
using System.IO;
using System.Text;

namespace Phone
{
    public static class Sms
    {
        private static readonly object m_sync = new object();

        public static void Send(string to, string body)
        {
            if (string.IsNullOrEmpty(to))
                throw new ArgumentException("A phone number is required.", "to");

            string number = to.Trim();
            StringBuilder safeNumber = new StringBuilder();
            foreach (char c in number)
                safeNumber.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 ? '_' : c);

            lock (m_sync)
            {
                string outbox = PhoneFiles.Outbox;
                string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + safeNumber;
                string path = Path.Combine(outbox, name + ".txt");
                for (int i = 1; File.Exists(path); i++)
                    path = Path.Combine(outbox, name + "-" + i + ".txt");

                // Written under another name first, so a watcher never sees half a message.
                string temporary = path + ".tmp";
                File.WriteAllText(temporary, number + Environment.NewLine + (body ?? string.Empty), new UTF8Encoding(false));
                File.Move(temporary, path);
            }
        }
    }
}
