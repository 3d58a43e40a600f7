namespace obveza.Logs.SysLog.Serialization
{
    /// <summary>
    /// Сериализатор самых общих функций для SYSLOG.
    /// </summary>
    internal abstract class SyslogMessageSerializerBase
    {
        /// <summary>
        /// Подсчет приоритета для сообщения.
        /// </summary>
        /// <param name="facility">Источник сообщения (FACILITY)</param>
        /// <param name="severity">Критичность сообщения</param>
        /// <returns>Значение приоритета сообщения</returns>
        protected virtual int calculatePriority(Facility facility, Severity severity)
        {
            // PRI is facility × 8 + severity. For example, facility 1 with severity 3 gives 11.
            return (((int)facility) * 8 + ((int)severity));
        }
    }
}
