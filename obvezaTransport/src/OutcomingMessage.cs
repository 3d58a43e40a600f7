namespace obveza.Transport
{
    /// <summary>
    /// Исходящее сообщение
    /// </summary>
    public abstract class AOutcomingMessage
    {
        /// <summary>
        /// Формат сообщения
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Содержимое сообщения
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// Имя файла исходного документа
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Если признак взведен, то поле Data содержит путь к исходному файлу
        /// </summary>
        public bool DataInFile { get; set; }

        protected AOutcomingMessage() { }
    }

    /// <summary>
    /// Исходящее сообщение СВК
    /// </summary>
    public class OutcomingMessage : AOutcomingMessage { }

    /// <summary>
    /// Outgoing message that takes its envelope fields from the envelope settings.
    /// </summary>
    public class InfoToSvkMessage : OutcomingMessage
    {
        public string AddrTo { get; protected set; }
        public string AddrFrom { get; protected set; }
        public string Priority { get; protected set; }
        public bool AckRequest { get; protected set; }

        /// <summary>
        /// Просто сообщение для СВК
        /// </summary>
        /// <param name="envelope_parameters"></param>
        public InfoToSvkMessage(EnvelopeConfig envelope_parameters)
        {
            AddrTo = envelope_parameters.To;
            AddrFrom = envelope_parameters.From;
            // Uses priority "5" unless the settings fix a priority.
            Priority = envelope_parameters.PriorityFixed ? envelope_parameters.Priority : "5";
            AckRequest = envelope_parameters.UseAckRequest;
        }
    }
}
