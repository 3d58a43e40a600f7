// Stand-in for Microsoft.Web.Services2.Dime: writes and reads DIME messages (Direct Internet
// Message Encapsulation). A record is a 12-byte header (version 1 and the MB/ME/CF flags, TNF,
// options/id/type lengths of 16 bits and the data length of 32 bits, big-endian) followed by the
// options, id, type and data, each padded with zeros to 4 bytes.
using System;
using System.IO;
using System.Text;

namespace Microsoft.Web.Services2.Dime
{
    /// <summary>
    /// Type name format (TNF) of a record's type.
    /// </summary>
    public enum TypeFormat
    {
        Unchanged = 0,
        MediaType = 1,
        AbsoluteUri = 2,
        Unknown = 3,
        None = 4
    }

    /// <summary>
    /// One record. A written record goes to the message when it is closed.
    /// </summary>
    public class DimeRecord
    {
        private readonly DimeWriter writer;
        private readonly MemoryStream body;
        internal readonly string Id;
        internal readonly string Type;
        internal readonly TypeFormat Format;
        internal readonly bool Last;

        internal DimeRecord(DimeWriter writer, string id, string type, TypeFormat format, bool last)
        {
            this.writer = writer;
            body = new MemoryStream();
            Id = id;
            Type = type;
            Format = format;
            Last = last;
        }

        internal DimeRecord(byte[] data)
        {
            body = new MemoryStream(data, false);
        }

        public Stream BodyStream
        {
            get { return body; }
        }

        public int ContentLength
        {
            get { return (int)body.Length; }
        }

        public void Close()
        {
            // ToArray still works when the caller has closed BodyStream.
            writer?.WriteRecord(this, body.ToArray());
            body.Close();
        }
    }

    public class DimeWriter
    {
        private const int Version = 1;
        private readonly Stream stream;
        private bool first = true;

        public DimeWriter(Stream stream)
        {
            this.stream = stream;
        }

        public DimeRecord NewRecord(string id, string type, TypeFormat typeFormat)
        {
            return new DimeRecord(this, id, type, typeFormat, false);
        }

        /// <summary>
        /// The record that ends the message (ME).
        /// </summary>
        public DimeRecord LastRecord(string id, string type, TypeFormat typeFormat)
        {
            return new DimeRecord(this, id, type, typeFormat, true);
        }

        /// <summary>
        /// Records are already written when closed; the underlying stream stays open.
        /// </summary>
        public void Close()
        {
            stream.Flush();
        }

        internal void WriteRecord(DimeRecord record, byte[] data)
        {
            byte[] id = Encoding.UTF8.GetBytes(record.Id ?? "");
            byte[] type = Encoding.UTF8.GetBytes(record.Type ?? "");
            byte[] header = new byte[12];
            header[0] = (byte)(Version << 3 | (first ? 4 : 0) | (record.Last ? 2 : 0));
            header[1] = (byte)((int)record.Format << 4);
            header[4] = (byte)(id.Length >> 8);
            header[5] = (byte)id.Length;
            header[6] = (byte)(type.Length >> 8);
            header[7] = (byte)type.Length;
            header[8] = (byte)(data.Length >> 24);
            header[9] = (byte)(data.Length >> 16);
            header[10] = (byte)(data.Length >> 8);
            header[11] = (byte)data.Length;
            stream.Write(header, 0, header.Length);
            WritePadded(id);
            WritePadded(type);
            WritePadded(data);
            first = false;
        }

        private void WritePadded(byte[] field)
        {
            stream.Write(field, 0, field.Length);
            stream.Write(new byte[3], 0, (4 - field.Length % 4) % 4);
        }
    }

    public class DimeReader
    {
        private readonly Stream stream;
        private bool ended;
        private bool first = true;

        public DimeReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// The next record, chunks (CF) joined; null after the last one. Data that is not DIME
        /// throws.
        /// </summary>
        public DimeRecord ReadRecord()
        {
            if (ended)
                return null;
            MemoryStream data = new MemoryStream();
            bool chunked;
            do
            {
                byte[] header = new byte[12];
                int read = ReadFull(header);
                if (read == 0 && !first)
                    return null;
                if (read < header.Length || header[0] >> 3 != 1 || ((header[0] & 4) != 0) != first)
                    throw new FormatException("Not a DIME record");
                first = false;
                ended = (header[0] & 2) != 0;
                chunked = (header[0] & 1) != 0;
                Skip((header[2] << 8) | header[3]);
                Skip((header[4] << 8) | header[5]);
                Skip((header[6] << 8) | header[7]);
                byte[] chunk = new byte[(header[8] << 24) | (header[9] << 16) | (header[10] << 8) | header[11]];
                if (ReadFull(chunk) < chunk.Length)
                    throw new FormatException("DIME record is cut short");
                data.Write(chunk, 0, chunk.Length);
                Skip(0, chunk.Length);
            } while (chunked);
            return new DimeRecord(data.ToArray());
        }

        /// <summary>
        /// Skips a padded field of the given length, or only the padding after one already read.
        /// </summary>
        private void Skip(int length, int alreadyRead = 0)
        {
            byte[] field = new byte[(length + alreadyRead + 3) / 4 * 4 - alreadyRead];
            if (ReadFull(field) < field.Length)
                throw new FormatException("DIME record is cut short");
        }

        private int ReadFull(byte[] buffer)
        {
            int total = 0, count;
            while (total < buffer.Length && (count = stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += count;
            return total;
        }
    }
}
