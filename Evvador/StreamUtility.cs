using System.IO;

namespace Evvador
{
    public static class StreamUtility
    {
        /// <summary>
        /// Copies what is left of input to output. Neither stream is closed.
        /// </summary>
        public static void ReadWriteStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[4096];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
            output.Flush();
        }

        /// <summary>
        /// Copies what is left of input into a new MemoryStream, positioned at its start.
        /// </summary>
        public static MemoryStream CopyToMemoryStream(Stream input)
        {
            MemoryStream memoryStream = new MemoryStream();
            ReadWriteStream(input, memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
