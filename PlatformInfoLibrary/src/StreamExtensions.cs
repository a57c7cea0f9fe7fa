/*
 * Copies the whole content of a seekable stream into a byte array.
 */
using System;

namespace PlatformInfoLibrary
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(this System.IO.Stream stream)
        {
            // Rewinding means bytes the caller already consumed are read again, and the stream
            // must support Position and Length.
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            // Read may return fewer bytes than asked for, so the offset advances by each returned
            // count until Length bytes are in the buffer.
            for (int totalBytesCopied = 0; totalBytesCopied < stream.Length; )
                totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);
            return buffer;
        }
    }
}
