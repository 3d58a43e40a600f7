// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): a queue kept as a folder, one
// file "<time>-<MsgId hex>.msg" per message, oldest first by name.
using System;
using System.IO;
using System.Linq;

namespace IBM.WMQ
{
    public class MQQueue
    {
        private static readonly object TimeLock = new object();
        private static long lastTime;

        private readonly string folder;
        /// <summary>
        /// File name of the message the last browse stopped on.
        /// </summary>
        private string browseCursor;

        internal MQQueue(string folder)
        {
            if (!Directory.Exists(folder))
                throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_UNKNOWN_OBJECT_NAME);
            this.folder = folder;
        }

        public int CurrentDepth
        {
            get { return Directory.GetFiles(folder, "*.msg").Length; }
        }

        /// <summary>
        /// BROWSE_FIRST / BROWSE_NEXT read the first / next message after this queue's cursor and
        /// leave it; any other get removes the first message. A message id set on the message
        /// matches that id only. No message: 2033.
        /// </summary>
        public void Get(MQMessage message, MQGetMessageOptions getOptions)
        {
            bool browse = (getOptions.Options & (MQC.MQGMO_BROWSE_FIRST | MQC.MQGMO_BROWSE_NEXT)) != 0;
            string after = (getOptions.Options & MQC.MQGMO_BROWSE_NEXT) != 0 ? browseCursor : null;
            string id = message.HasId ? "-" + MQMessage.HexId(message.MessageId) + ".msg" : null;

            var names = Directory.GetFiles(folder, "*.msg").Select(Path.GetFileName)
                .Where(n => (after == null || string.CompareOrdinal(n, after) > 0) && (id == null || n.EndsWith(id)))
                .OrderBy(n => n, StringComparer.Ordinal);
            foreach (string name in names)
            {
                string path = Path.Combine(folder, name);
                try
                {
                    if (browse)
                    {
                        message.Load(File.ReadAllBytes(path));
                        browseCursor = name;
                    }
                    else
                    {
                        // Renaming first claims the message, so two readers never both get it.
                        string claimed = Path.ChangeExtension(path, ".got");
                        File.Move(path, claimed);
                        message.Load(File.ReadAllBytes(claimed));
                        File.Delete(claimed);
                    }
                    return;
                }
                catch (FileNotFoundException)
                {
                    // Taken by another reader meanwhile.
                }
            }
            throw new MQException(MQC.MQCC_FAILED, MQC.MQRC_NO_MSG_AVAILABLE);
        }

        public void Close()
        {
        }

        /// <summary>
        /// A message without an id gets a new 24-byte MsgId, left in message.MessageId. The file is
        /// written under another name and then renamed, so readers never see it half-written.
        /// </summary>
        internal void Put(MQMessage message)
        {
            if (!message.HasId)
                message.MessageId = Guid.NewGuid().ToByteArray().Concat(BitConverter.GetBytes(DateTime.UtcNow.Ticks)).ToArray();
            long time;
            lock (TimeLock)
            {
                time = lastTime = Math.Max(DateTime.UtcNow.Ticks, lastTime + 1);
            }
            string temp = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllBytes(temp, message.Save());
            File.Move(temp, Path.Combine(folder, time.ToString("D19") + "-" + MQMessage.HexId(message.MessageId) + ".msg"));
        }
    }
}
