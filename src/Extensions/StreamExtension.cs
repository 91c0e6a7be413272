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
            // Only the bytes actually read are decoded. ASCII turns bytes above 127 into '?'.
            int count = await stream.ReadAsync(readBuffer, 0, readBuffer.Length, cancellationToken);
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
