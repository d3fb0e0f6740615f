using System;
using System.Security.Cryptography;
using System.Text;
using Evvador.Interfaces;

namespace Evvador.WindowsMobile
{
    /// <summary>
    /// Signatures for OAuth: Plaintext is the key itself, SHA1 the hash of the data, HMACSHA1 the
    /// data keyed with the key; the two hashes come back in Base64.
    /// </summary>
    public class HashProvider : IHashProvider
    {
        public string ComputeHash(SignatureTypes signatureType, byte[] key, string data)
        {
            switch (signatureType)
            {
                case SignatureTypes.Plaintext:
                    return Encoding.ASCII.GetString(key);
                case SignatureTypes.SHA1:
                    return Convert.ToBase64String(new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(data)));
                default:
                    return Convert.ToBase64String(new HMACSHA1(key).ComputeHash(Encoding.ASCII.GetBytes(data)));
            }
        }
    }
}
