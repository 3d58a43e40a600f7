/*
 * Exception carrying a processing error code, plus a fixed text looked up for that code alongside
 * the usual message.
 */
using System;
using System.Collections.Generic;

namespace uarm.Common.Tools {
  [Serializable]
  public class ProcessingException : System.Exception {
    /// <summary>
    /// Texts for AddMessage; "0001" and any code not listed give an empty text.
    /// </summary>
    static Dictionary<string, string> errorMsgs = new Dictionary<string, string>() {
      {"0000", "Common error"},
      {"0010", "Неизвестный формат сообщения"},
      {"1200", "Нарушен формат ЭС (пакета ЭС)"},

      {"0101", "Невозможно проверить КА или их количество не соответствует требуемому"},
      {"0102", "Некорректен КА"},
      {"0109", "Некорректный регламент сертификата КА"},
      {"0201", "Невозможно проверить ЗК или их количество не соответствует требуемому"},
      {"0202", "Некорректен ЗК"},
      {"0209", "Некорректный регламент сертификата ЗК"},
      {"0305", "Сертификат ЗК составителя и сертификат КА отправителя сообщения идентичны"},

      {"0001", ""},
    };

    public string Code { get; protected set; }
    public string AddMessage { get; protected set; }

    public ProcessingException(string code, string message) : base(message) {
      SetErrorCode(code);
    }

    /// <summary>
    /// Takes the inner exception's message and keeps that exception as InnerException.
    /// </summary>
    public ProcessingException(string code, System.Exception exception) : base(exception.Message, exception) {
      SetErrorCode(code);
    }

    void SetErrorCode(string code) {
      Code = code;
      string msg;
      // TryGetValue leaves msg null for an unlisted code such as "9999", which the next line turns
      // into an empty string; a null code throws here.
      errorMsgs.TryGetValue(code, out msg);
      AddMessage = msg ?? String.Empty;
    }
  }
}
