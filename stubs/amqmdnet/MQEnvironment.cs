// Stand-in for the IBM MQ .NET client (IBM.WMQ in amqmdnet.dll): the process-wide connection
// settings that a new MQQueueManager reads.
namespace IBM.WMQ
{
    public static class MQEnvironment
    {
        public static string Hostname { get; set; }
        public static int Port { get; set; } = 1414;
        public static string Channel { get; set; }
    }
}
