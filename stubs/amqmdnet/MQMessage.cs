// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): a message with the descriptor
// fields its callers use and a body buffer, plus the get and put options.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IBM.WMQ
{
    public class MQMessage
    {
        private MemoryStream body = new MemoryStream();

        public int Version { get; set; } = MQC.MQMD_VERSION_1;
        public byte[] MessageId { get; set; } = MQC.MQMI_NONE;
        public string Format { get; set; } = MQC.MQFMT_NONE;
        public int Expiry { get; set; } = MQC.MQEI_UNLIMITED;
        public int Encoding { get; set; } = MQC.MQENC_NATIVE;
        public int MessageFlags { get; set; }
        public int MessageType { get; set; } = MQC.MQMT_DATAGRAM;
        public int Report { get; set; }
        public string ReplyToQueueName { get; set; } = "";
        public string ReplyToQueueManagerName { get; set; } = "";

        /// <summary>
        /// Length of the whole body.
        /// </summary>
        public int MessageLength { get { return (int)body.Length; } }

        /// <summary>
        /// Bytes left to read from the current position.
        /// </summary>
        public int DataLength { get { return (int)(body.Length - body.Position); } }

        public void Write(byte[] buffer, int offset, int count)
        {
            body.Write(buffer, offset, count);
        }

        /// <summary>
        /// Writes the text as UTF-8 (this stand-in keeps no character set).
        /// </summary>
        public void WriteString(string text)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            body.Write(bytes, 0, bytes.Length);
        }

        public byte[] ReadBytes(int count)
        {
            byte[] result = new byte[count];
            if (body.Read(result, 0, count) < count)
                throw new EndOfStreamException();
            return result;
        }

        public void ClearMessage()
        {
            body = new MemoryStream();
        }

        internal bool HasId
        {
            get { return MessageId != null && Array.Exists(MessageId, b => b != 0); }
        }

        /// <summary>
        /// The stored form: "Name: value" lines, an empty line, then the body.
        /// </summary>
        internal byte[] Save()
        {
            string header = "MsgId: " + HexId(MessageId) + "\n" +
                "Format: " + Format + "\n" +
                "Report: " + Report + "\n" +
                "ReplyToQ: " + ReplyToQueueName + "\n" +
                "ReplyToQMgr: " + ReplyToQueueManagerName + "\n\n";
            MemoryStream file = new MemoryStream();
            byte[] head = System.Text.Encoding.UTF8.GetBytes(header);
            file.Write(head, 0, head.Length);
            body.WriteTo(file);
            return file.ToArray();
        }

        /// <summary>
        /// Only MsgId, Format, Report and the two reply-to names are read back. Version, Expiry,
        /// Encoding, MessageFlags and MessageType keep whatever the receiving object held, unlike
        /// IBM MQ, where a get fills in the whole descriptor.
        /// </summary>
        internal void Load(byte[] file)
        {
            int end = 0;
            while (end + 1 < file.Length && !(file[end] == '\n' && file[end + 1] == '\n'))
                end++;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string line in System.Text.Encoding.UTF8.GetString(file, 0, end).Split('\n'))
            {
                int colon = line.IndexOf(": ");
                if (colon > 0)
                    fields[line.Substring(0, colon)] = line.Substring(colon + 2);
            }
            MessageId = IdFromHex(fields["MsgId"]);
            Format = fields["Format"];
            Report = int.Parse(fields["Report"]);
            ReplyToQueueName = fields["ReplyToQ"];
            ReplyToQueueManagerName = fields["ReplyToQMgr"];
            body = new MemoryStream();
            body.Write(file, end + 2, file.Length - end - 2);
            body.Position = 0;
        }

        internal static string HexId(byte[] id)
        {
            return BitConverter.ToString(id).Replace("-", "");
        }

        private static byte[] IdFromHex(string hex)
        {
            byte[] id = new byte[hex.Length / 2];
            for (int i = 0; i < id.Length; i++)
                id[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return id;
        }
    }

    /// <summary>
    /// This stub carries only Options. The IBM MQ class also has members such as WaitInterval and
    /// MatchOptions.
    /// </summary>
    public class MQGetMessageOptions
    {
        public int Options { get; set; }
    }

    /// <summary>
    /// This stub is empty. The IBM MQ class has an Options property, among others.
    /// </summary>
    public class MQPutMessageOptions
    {
    }
}
