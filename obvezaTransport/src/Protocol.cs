namespace obveza.Transport
{

    /// <summary>
    /// Протокол передачи данных при работе через ОТП
    /// </summary>
    public enum Protocol
    {
        HTTP, MQ,
        Http = HTTP, Mq = MQ
    }
}
