// Stand-in for the Windows Mobile SMS API: receiving. Every 500 ms the inbox folder is checked;
// each *.txt file there is one message (first line the sender's number, the rest the body). After
// MessageReceived is raised the file is moved to inbox/read/.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Phone
{
    public class SmsEventArgs : EventArgs
    {
        private string m_from;
        private string m_body;

        public SmsEventArgs(string from, string body)
        {
            m_from = from;
            m_body = body;
        }
        public string From { get { return m_from; } }
        public string Body { get { return m_body; } }
    }

    public class SmsReceiver : IDisposable
    {
        private const int PollMilliseconds = 500;

        private readonly object m_sync = new object();
        private Timer m_timer;
        private bool m_polling;

        public event EventHandler<SmsEventArgs> MessageReceived;

        /// <summary>
        /// Starts polling the inbox. Calling it again while started does nothing.
        /// </summary>
        public void Start()
        {
            lock (m_sync)
            {
                if (m_timer != null)
                    return;
                m_timer = new Timer(Poll, null, 0, PollMilliseconds);
            }
        }

        public void Dispose()
        {
            lock (m_sync)
            {
                if (m_timer == null)
                    return;
                m_timer.Dispose();
                m_timer = null;
            }
        }

        private void Poll(object state)
        {
            lock (m_sync)
            {
                // A slow handler must not let two polls deliver the same file.
                if (m_polling || m_timer == null)
                    return;
                m_polling = true;
            }
            try
            {
                string inbox = PhoneFiles.Inbox;
                string[] files = Directory.GetFiles(inbox, "*.txt");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    lock (m_sync)
                    {
                        if (m_timer == null)
                            return;
                    }
                    Deliver(inbox, file);
                }
            }
            catch (IOException e)
            {
                Trace.WriteLine("SMS inbox: " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                Trace.WriteLine("SMS inbox: " + e.Message);
            }
            finally
            {
                lock (m_sync)
                {
                    m_polling = false;
                }
            }
        }

        private void Deliver(string inbox, string file)
        {
            string text;
            try
            {
                // Exclusive access: a file still being written is left for the next poll.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                return;
            }

            int newLine = text.IndexOf('\n');
            string from = (newLine < 0 ? text : text.Substring(0, newLine)).Trim();
            // The line break an editor leaves at the end is not part of the message.
            string body = newLine < 0 ? string.Empty : text.Substring(newLine + 1).TrimEnd('\r', '\n');

            try
            {
                EventHandler<SmsEventArgs> handler = MessageReceived;
                if (handler != null)
                    handler(this, new SmsEventArgs(from, body));
            }
            finally
            {
                // Moved even when a handler throws, so one bad message is not delivered forever.
                string read = Path.Combine(inbox, PhoneFiles.ReadFolderName);
                Directory.CreateDirectory(read);
                string name = Path.GetFileNameWithoutExtension(file);
                string target = Path.Combine(read, name + ".txt");
                for (int i = 1; File.Exists(target); i++)
                    target = Path.Combine(read, name + "-" + i + ".txt");
                File.Move(file, target);
            }
        }
    }
}
