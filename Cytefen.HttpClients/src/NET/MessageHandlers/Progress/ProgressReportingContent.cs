/*
 * Writes a buffered body in chunks, calling the callback after each write with the cumulative
 * bytes and percentage. Because TryComputeLength reports the length, the content length is known
 * before sending.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cytefen.HttpClients.NET.MessageHandlers.Progress
{
    /// <summary>
    /// A byte-array body written in chunks, telling the callback after each chunk.
    /// </summary>
    internal class ProgressReportingContent : HttpContent
    {
        private const int ChunkSize = 81920;

        private readonly byte[] _bytes;
        private readonly Action<HttpProgressEventArgs> _callback;

        public ProgressReportingContent(byte[] bytes, Action<HttpProgressEventArgs> callback)
        {
            _bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            long total = _bytes.Length;
            long sent = 0;
            // The do-while writes once even for an empty body, so the callback always fires at
            // least once.
            do
            {
                // Example: 200000 bytes go out as 81920, 81920 and 36080, reporting 40, 81 and 100
                // percent.
                var count = (int) Math.Min(ChunkSize, total - sent);
                await stream.WriteAsync(_bytes, (int) sent, count).ConfigureAwait(false);
                sent += count;
                // An empty body would divide by zero, so it reports 100.
                var percentage = total == 0 ? 100 : (int) (sent * 100 / total);
                _callback(new HttpProgressEventArgs(percentage, sent, total));
            } while (sent < total);
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _bytes.Length;
            return true;
        }
    }
}
