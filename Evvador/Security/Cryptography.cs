/*
 * Hashes text with SHA-1 and returns the digest as lowercase hex.
 */
using System.Text;
using System.Security.Cryptography;

namespace Evvador.Security
{
	public class Cryptography
    {
        public static string SHA1Hash(string message)
        {
            SHA1 sha1 = new SHA1Managed();
            ASCIIEncoding encoder = new ASCIIEncoding();

            // ASCII encoding turns characters outside 0 to 127 into '?', so strings that differ
            // only in such characters hash alike.
            byte[] bytes = encoder.GetBytes(message);
            return GetAsHexString(sha1.ComputeHash(bytes));
        }

        private static string GetAsHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                // x2 gives two lowercase digits per byte, so 0x0A becomes "0a" and the 20-byte
                // digest yields 40 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
	}
}
