using System;
using System.Text;

namespace obveza.MqTransport
{
    /// <summary>
    /// Класс для обработки записи RFH2 в сообщении.
    /// </summary>
    /// <remarks>
    /// Реализовано не всё! Только обработка нашли. Рассчитано, что в сообщении может быть только одна запись RFH2.
    /// </remarks>
    /// <see cref="http://publib.boulder.ibm.com/infocenter/wmqv7/v7r0/index.jsp?topic=%2Fcom.ibm.mq.dev.doc%2Fq039050_.htm"/>
    public static class MqRfh2Record
    {
        /// <summary>
        /// Структура записи RFH2 без информации об ID и без информации о полях (NameValueData).
        /// </summary>
        private const Int32 MQRFH_STRUC_LENGTH_FIXED_2 = 36;
        /// <summary>
        /// Длина типа данных Int32.
        /// </summary>
        private const Int32 INT32_LENGTH = 4;

        /// <summary>
        ///  Является ли запись записью RFH2.
        /// </summary>
        /// <param name="data">Буфер с данными.</param>
        /// <returns>True - Является RFH2 запись, false - Не является.</returns>
        public static Boolean IsRfhRecord(Byte[] data)
        {
            // Null or shorter than four bytes is not RFH2. Only the four-byte StrucId "RFH " is
            // compared; nothing else in the header is checked.
            if (data == null || data.Length < DEFAULT_STRUC_ID.Length)
            {
                return false;
            }

            for (int i = 0; i < DEFAULT_STRUC_ID.Length; i++)
            {
                if (data[i] != DEFAULT_STRUC_ID[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Получить длину записи Т.е. количество байта до NameValueData (Value  --  Поля сообщения).
        /// </summary>
        /// <param name="buffer">Буфер.</param>
        /// <returns>Длина записи.</returns>
        private static Int32 GetRfhRecordLength(Byte[] buffer)
        {
            Byte[] bytes = new Byte[INT32_LENGTH];

            // StrucLength sits at offset 8, after StrucId and Version. Reversing the bytes reads
            // it as big-endian on a little-endian host: 00 00 00 24 gives 36. A buffer under 12
            // bytes makes Array.Copy throw ArgumentException.
            Array.Copy(buffer, DEFAULT_STRUC_ID.Length + INT32_LENGTH, bytes, 0, INT32_LENGTH);
            Array.Reverse(bytes);

            Int32 result = BitConverter.ToInt32(bytes, 0);
            if (result < MQRFH_STRUC_LENGTH_FIXED_2)
            {
                throw new RfhRecordParseException($"Длина записи не может быть меньше, чем {MQRFH_STRUC_LENGTH_FIXED_2} байт");
            }
            return result;
        }

        /// <summary>
        /// Проверить запись и убрать её если запись является RFH2.
        /// </summary>
        /// <param name="buffer">Буфер.</param>
        /// <returns>Новый буфер (без записи RFH2).</returns>
        public static Byte[] GetRfhData(Byte[] buffer)
        {
            Int32 rfhRecordLength = GetRfhRecordLength(buffer);
            // Everything after StrucLength bytes is payload: a 100-byte message with StrucLength
            // 36 yields 64 bytes, and equal lengths yield an empty array.
            Int32 newBufferLength = buffer.Length - rfhRecordLength;

            if (newBufferLength < 0)
            {
                throw new RfhRecordParseException("Длина записи не может быть больше длины сообщения");
            }

            Byte[] newBuffer = new Byte[newBufferLength];

            Array.Copy(buffer, rfhRecordLength, newBuffer, 0, newBufferLength);

            return newBuffer;
        }

        /// <summary>
        ///  Байтовое представление ID записи RFH2.
        /// </summary>
        private static readonly Byte[] DEFAULT_STRUC_ID = Encoding.ASCII.GetBytes(new Char[] { 'R', 'F', 'H', ' ' });
    }
}
