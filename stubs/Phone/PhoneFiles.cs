// Stand-in for the Windows Mobile phone (radio interface layer and SMS): the folder of text files
// that plays the phone. EVVADOR_PHONE names it; otherwise it is ApplicationData/Phone.
using System;
using System.IO;

namespace Phone
{
    public static class PhoneFiles
    {
        public const string CellFileName = "cell.txt";
        public const string InboxFolderName = "inbox";
        public const string OutboxFolderName = "outbox";
        public const string ReadFolderName = "read";

        /// <summary>
        /// The phone's folder, created with its inbox and outbox subfolders when missing.
        /// </summary>
        public static string Directory
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("EVVADOR_PHONE");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Phone");
                System.IO.Directory.CreateDirectory(Path.Combine(folder, InboxFolderName));
                System.IO.Directory.CreateDirectory(Path.Combine(folder, OutboxFolderName));
                return folder;
            }
        }

        internal static string Inbox
        {
            get { return Path.Combine(Directory, InboxFolderName); }
        }

        internal static string Outbox
        {
            get { return Path.Combine(Directory, OutboxFolderName); }
        }
    }
}
