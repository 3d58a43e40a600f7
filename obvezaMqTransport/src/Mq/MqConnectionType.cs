namespace obveza.Mq
{
    /// <summary>
    /// Тип подключения к менеджеру очередей.
    /// </summary>
    public enum MqConnectionType
    {
        HOST,
        BINDING,
        QA
    }
}
