namespace obveza.Mq
{
    /// <summary>
    /// Параметры подключения к менеджеру очередей.
    /// </summary>
    public class MqConnectionParameters
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string ChannelName { get; set; }
        public string QueueManager { get; set; }
        public string ReplyQueueManager { get; set; }
        public string ReplyQueue { get; set; }
        public string InputQueue { get; set; }
        public string OutputQueue { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public MqConnectionType ConnectionType { get; set; }
        /// <summary>
        /// MQRO_* report options, combined bitwise.
        /// </summary>
        public int ReportType { get; set; }

        /// <summary>
        /// The MQ connection name form, e.g. "mq1(1414)".
        /// </summary>
        public string ConnectionName
        {
            get { return $"{Host}({Port})"; }
        }
    }
}
