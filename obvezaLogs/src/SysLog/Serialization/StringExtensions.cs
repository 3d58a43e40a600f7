namespace obveza.Logs.SysLog.Serialization
{
    using System;

    /// <summary>
    /// Множество статических методов для манипуляциии строками.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Форматизация строки для Syslog-а.
        /// </summary>
        /// <param name="parString">Строка для форматизации</param>
        /// <param name="parReplacementValue">Заменяющийся текст</param>
        /// <param name="parMaxLength">Максимальная длина</param>
        /// <returns>Выровненная строка для Syslog-а</returns>
        public static string FormatSyslogField(this string parString, string parReplacementValue,
            int? parMaxLength = null)
        {
            // Null, empty or whitespace-only input returns the replacement value unchanged.
            if (parString.IsNullOrWhitespace())
            {
                return parReplacementValue;
            }
            
            // Truncates by UTF-16 characters. With a limit of 32, a 40-character value keeps its
            // first 32 characters.
            if (parMaxLength != null && parString.Length > parMaxLength)
            {
                return parString.Substring(0, parMaxLength.Value);
            }

            return parString;
        }

        /// <summary>
        /// Метод, удаляющий все ascii символы с кодом >126 и <33.
        /// </summary>
        /// <param name="parString">Строка для удаления символов</param>
        /// <param name="parCharBuffer">Массив символов для вывода</param>
        /// <param name="parSdName">Задавать ли правила для имени (?)</param>
        /// <returns>Строка без неразрешенных символов</returns>
        internal static string RemoveNonAsciiChars(this string parString, char[] parCharBuffer, bool parSdName = false)
        {
            var idx = 0;
            for (var i = 0; i < parString.Length; ++i)
            {
                var ch = parString[i];
                // Keeps only printable ASCII from 33 to 126. Spaces, control characters and
                // non-ASCII characters are dropped.
                if (ch >= 0x21 && ch <= 0x7e)
                {
                    // In name mode, each character must also pass isAllowedChar.
                    if (!parSdName || SyslogRfc5424MessageSerializer.isAllowedChar(ch))
                    {
                        // The buffer must hold at least as many characters as the input; otherwise
                        // this throws IndexOutOfRangeException.
                        parCharBuffer[idx++] = ch;
                    }
                }
            }

            return new string(parCharBuffer, 0, idx);
        }

        /// <summary>
        /// Ограничение длины строки и форматизация.
        /// </summary>
        /// <param name="parString">Строка для обработки</param>
        /// <param name="parCharBuffer">Массив символов для вывода</param>
        /// <returns>Строка без неразрешенных символов</returns>
        public static string FormatSyslogSdNameField(this string parString, char[] parCharBuffer)
        {
            // Truncation to 32 happens before filtering, so the result can be shorter than 32.
            return FormatSyslogField(parString, "-", 32).RemoveNonAsciiChars(parCharBuffer, parSdName: true);
        }

        /// <summary>
        /// Проверка строки на пустоту.
        /// </summary>
        /// <param name="parValue">Строка</param>
        /// <returns>Пуста ли?</returns>
        public static bool IsNullOrWhitespace(this string parValue)
        {
            if (parValue == null)
            {
                return true;
            }

            // Whitespace-only strings count as empty.
            return string.IsNullOrEmpty(parValue.Trim());
        }
    }
}
