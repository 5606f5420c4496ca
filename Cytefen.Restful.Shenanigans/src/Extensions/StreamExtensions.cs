namespace Cytefen.Restful.Shenanigans.Extensions
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Exceptions;
    
    /// <summary>
    /// Stream helpers for reading a whole body into memory.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads all the bytes within <paramref name="stream"/>
        /// </summary>
        /// <param name="stream">the stream to read</param>
        /// <returns>bytes</returns>
        /// <exception cref="ArgumentNullException">fires if <paramref name="stream"/> is NULL</exception>
        /// <exception cref="UnSeekableStreamAlreadyConsumedException">fires if pos != 0 and seek fails</exception>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            if (stream is null) throw new ArgumentNullException(nameof(stream));

            // A MemoryStream is copied whole from its start regardless of its current Position,
            // and no seek is performed.
            if (stream is MemoryStream memory)
                return memory.ToArray();

            // A seekable stream is rewound so earlier reads do not truncate the result; the
            // position is left at the end afterwards. An unseekable stream that keeps no position
            // (a network or request body stream) is read from where it stands.
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);
            else if (PositionOrZero(stream) != 0)
                throw new UnSeekableStreamAlreadyConsumedException(
                    $"{nameof(ReadAllBytesAsync)} cannot read all bytes of a stream that does not support seeking if something else has started to read the stream.");

            // The stream itself is not disposed here; ownership stays with the caller.
            using (var output = new MemoryStream())
            {
                await stream.CopyToAsync(output).ConfigureAwait(false);
                return output.ToArray();       
            }     
        }

        private static long PositionOrZero(Stream stream)
        {
            try { return stream.Position; }
            catch (NotSupportedException) { return 0; }
        }
    }
}
