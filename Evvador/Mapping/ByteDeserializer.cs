/*
 * Copies a stream to its end into a byte array, 4096 bytes at a time, and returns the array as an
 * object.
 */
using Evvador.Interfaces;
using System.IO;

namespace Evvador.Mapping
{
    public class ByteDeserializer : IStreamDeserializer
    {
        public object Deserialize(Stream stream)
        {
            byte[] chunk = new byte[4096];

            using (MemoryStream memStream = new MemoryStream())
            {
                int read;

                do
                {
                    read = stream.Read(chunk, 0, chunk.Length);

                    // On the last pass Read returns 0, so this writes nothing before the loop
                    // ends.
                    memStream.Write(chunk, 0, read);

                } while (read != 0);

                return memStream.ToArray();
            }
        }
    }
}
