using System.Security.Cryptography;
using System.Text;
using Evvador.Interfaces;

namespace Evvador.WindowsMobile
{
    /// <summary>
    /// The settings file's cipher: AES with a key and IV derived from the program's own phrase, so
    /// the program reads what it writes.
    /// </summary>
    public class CryptoProvider : ICryptoProvider
    {
        private const string Phrase = "Evvador settings";

        public ICryptoTransform CreateEncryptor()
        {
            using (Rijndael cipher = CreateCipher())
            {
                return cipher.CreateEncryptor();
            }
        }

        public ICryptoTransform CreateDecryptor()
        {
            using (Rijndael cipher = CreateCipher())
            {
                return cipher.CreateDecryptor();
            }
        }

        private static Rijndael CreateCipher()
        {
            Rijndael cipher = new RijndaelManaged();
            byte[] phrase = Encoding.UTF8.GetBytes(Phrase);
            cipher.Key = new SHA256Managed().ComputeHash(phrase);
            cipher.IV = new MD5CryptoServiceProvider().ComputeHash(phrase);
            return cipher;
        }
    }
}
