/*
 * One 14-byte record of log.hash: CR LF, then the date as eight code page 1251 bytes, then a
 * four-byte Int32 count in BitConverter byte order.
 */
using System;
using System.IO;

namespace obveza.Logs
{
    public class LogsCounter
    {
        public LogsCounter()
        {
            
        }

        public LogsCounter(string date, int value)
        {
            Date = date;
            Value = value;
            Directory = new HashedDateLogsDirectory(Date);
        }

        public int Value { get; protected set; }
        public string Date { get; protected set; }
        public HashedDateLogsDirectory Directory { get; protected set; }

        internal bool read(Stream instream)
        {
            var buf = new byte[12];
            // The two separator bytes are skipped without checking. If fewer than 12 bytes remain,
            // it returns false and leaves the object unchanged.
            instream.ReadByte();
            instream.ReadByte();
            if (instream.Read(buf, 0, buf.Length) != buf.Length)
            {
                return false;
            }
            Date = MainLogsHashFile.Win1251_Encoding.GetString(buf, 0, 8);
            Value = BitConverter.ToInt32(buf, 8);
            Directory = new HashedDateLogsDirectory(Date);
            return true;
        }

        internal void write(Stream outstream)
        {
            outstream.WriteByte(0x0d);
            outstream.WriteByte(0x0a);
            // Exactly eight bytes are written, so Date must encode to at least eight bytes, and
            // anything beyond that is dropped.
            outstream.Write(MainLogsHashFile.Win1251_Encoding.GetBytes(Date), 0, 8);
            outstream.Write(BitConverter.GetBytes(Value), 0, 4);
        }
    }
}
