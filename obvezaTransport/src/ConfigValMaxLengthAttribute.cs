using System;

namespace obveza.Transport
{
    /// <summary>
    /// Наибольшая длина значения параметра конфигурации (для полей ввода настройки).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigValMaxLengthAttribute : Attribute
    {
        public const int HTTP_ADDR_LENGTH = 256;
        /// <summary>
        /// Длина имени объекта MQ.
        /// </summary>
        public const int MQ_ADDR_LENGTH = 48;
        public const int MQ_CHANNEL_LENGTH = 20;

        public int Length { get; private set; }

        public ConfigValMaxLengthAttribute(int length)
        {
            Length = length;
        }
    }
}
