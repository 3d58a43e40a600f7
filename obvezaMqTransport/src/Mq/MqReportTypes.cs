namespace obveza.Mq
{
    /// <summary>
    /// Опции отчетов MQRO.
    /// </summary>
    public static class MqReportTypes
    {
        public const int MQRO_NONE = 0;
    }
}
