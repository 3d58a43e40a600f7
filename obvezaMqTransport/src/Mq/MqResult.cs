namespace obveza.Mq
{
    /// <summary>
    /// Результат вызова MQ: код завершения и код причины.
    /// </summary>
    public class MqResult
    {
        public int CompletionCode { get; private set; }
        public int ReasonCode { get; private set; }
        /// <summary>
        /// Starts true only for MQCC_OK (0); a warning (1) is not a success until set so.
        /// </summary>
        public bool Successful { get; set; }

        public MqResult(int completion_code, int reason_code)
        {
            CompletionCode = completion_code;
            ReasonCode = reason_code;
            Successful = completion_code == 0;
        }
    }
}
