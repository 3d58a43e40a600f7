using System;
using System.Runtime.Serialization;
using obveza.Vcpia2;

namespace obveza.Sign
{
    /// <summary>
    /// Serializable together with the private serialization constructor, which deserialization
    /// needs.
    /// </summary>
    [Serializable]
    public sealed class SignatureProxyException : Exception
    {
        /// <summary>
        /// Генерирует исключение с пользовательским сообщением.
        /// </summary>
        /// <param name="message">Пользовательское сообщение.</param>
        public SignatureProxyException(string message)
            : base(message)
        {
        }


        /// <summary>
        /// Конструктор для сериализации.
        /// </summary>
        /// <param name="info">Информация о сериализации состояния объекта.</param>
        /// <param name="context">Информация о контексте сериализации.</param>
        /// <remarks>
        /// Это не обязательный конструктор. Следует его включить только
        /// тогда, когда собираетесь получить доступ к вашим
        /// пользовательским полям.
        /// </remarks>
        private SignatureProxyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Получить исключение с сообщением о ошибке криптографии обработчика транзакций VipNet CryptoService CSP 4.0.
        /// </summary>
        /// <param name="vcert_exception">Исключение обработчика транзакций VipNet CryptoService CSP 4.0.</param>
        public SignatureProxyException(VcertException vcert_exception)
            : base(vcert_exception.Message + getSignatureErrorDescription(vcert_exception.Error), vcert_exception)
        {
        }

        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Получить исключение с сообщением о ошибке криптографии, возбужденном функциями обработчика транзакций VipNet CryptoService CSP 4.0.
        /// </summary>
        /// <remarks>
        /// VipNet CryptoService CSP 4.0 не всегда использует путь генерации исключения, это может происходить и локально, поэтому этот конструктор может
        /// понадобиться в случае, если нужно получить код ошибки как свойство исключения.
        /// </remarks>
        /// <param name="result">результат выполнения операции.</param>
        public SignatureProxyException(VerifyResult result)
            : base(result.Description + getSignatureErrorDescription(result.RawStatus))
        {
        }

        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Получить текстовое описание ошибки.
        /// </summary>
        /// <param name="error_code">Код ошибки в криптографии обработчика транзакций VipNet CryptoService CSP 4.0.</param>
        /// <returns>Строковое описание ошибки.</returns>
        public static string getSignatureErrorDescription(uint error_code)
        {
            // The code is formatted as 8 uppercase hex digits. For example, 31 becomes "0000001F"
            // and is looked up as resource "obvezaSignatureError_0x0000001F" in the current
            // culture.
            string result_code = error_code.ToString("X8");

            string description = Properties.Resource.ResourceManager.GetString(string.Format("obvezaSignatureError_0x{0}", result_code), Properties.Resource.Culture);
            // Without a resource text, only the hex code goes into the frame.
            if (!string.IsNullOrEmpty(description))
            {
                result_code += " - " + description.Trim();
            }

            // Both library-error constructors append this framed code to the library's own
            // message.
            return string.Format(Properties.Resource.obvezaSignInitErrorCodeFrame, result_code);
        }
    }
}
