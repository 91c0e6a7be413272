using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BriteNo.Extensions
{
    public static class StreamExtension
    {
        public static async Task<string> ReadAsync(this Stream stream, int toRead = 1024, CancellationToken cancellationToken = default(CancellationToken))
        {
            byte[] readBuffer = new byte[toRead];
            // Reads on until a line ends, the buffer is full or the other end closes, and decodes
            // only the bytes read. ASCII turns bytes above 127 into '?'.
            int count = 0, read;
            do
            {
                read = await stream.ReadAsync(readBuffer, count, readBuffer.Length - count, cancellationToken);
                count += read;
            } while (read > 0 && count < readBuffer.Length && Array.IndexOf(readBuffer, (byte)'\n', 0, count) < 0);
            return Encoding.ASCII.GetString(readBuffer, 0, count);
        }

        public static async Task WriteAsync(this Stream stream, string message, CancellationToken cancellationToken = default(CancellationToken))
        {
            byte[] data = Encoding.ASCII.GetBytes(message);
            await stream.WriteAsync(data, 0, data.Length, cancellationToken);
            // Flushes so the command is fully written before the caller starts reading.
            await stream.FlushAsync(cancellationToken);
        }
    }
}
