/*
 * Holds one error code and its text, prefixed with the gate name. set with a code formats the
 * template chosen by the code's numeric value, while set with only a message records an external
 * error.
 */
using System;

namespace uarm.Gate {
  public class GateError {
    public enum Code {
      E_SUCCESS,
      E_EXTERNAL,
      E_WRONG_DIR,
      E_SCH_NOT_FOUND,
      E_VALIDATION_ERR,
      E_WRONG_OID,
      E_NO_OID,
      E_WRONG_KEY_USAGE,
      /// <summary>
      /// The aliases share values with the primary codes, so they select the same template text.
      /// </summary>
      SUCCESS = E_SUCCESS, NoError = E_SUCCESS, NoErrors = E_SUCCESS,
      CommonError = E_EXTERNAL, NoCryptCert = E_NO_OID
    }

    public Code ErrorCode { get; private set; } = Code.E_SUCCESS;
    public string ErrorText { get; private set; } = ErrorTexts[0];
    protected string GateName;

    protected int ErrorIndex {
      get { return (int)ErrorCode; }
    }

    public GateError() {
      GateName = "";
    }

    public GateError(string gate_name) {
      GateName = gate_name;
    }

    public void set(Code error_code, string message = "???") {
      ErrorCode = error_code;
      // For example, set(Code.E_WRONG_DIR, "X") in gate "G" gives "G: " followed by the third
      // template with "X" in place of {0}; a code beyond the table uses the message as is.
      ErrorText = GateName + ": " + (ErrorIndex < ErrorTexts.Length ? String.Format(ErrorTexts[ErrorIndex], message) : message);
    }

    public void set(string message) {
      ErrorCode = Code.E_EXTERNAL;
      ErrorText = GateName + ": " + message;
    }

    protected static readonly string[] ErrorTexts = {
      "Нет ошибки",
      "<{0}>",
      "Неверный каталог : <{0}>",
      "В каталоге <{0}> не найдено ни одной схемы",
      "Ошибка валидации : <{0}>",
      "Идентификатор области использования ключа не входит в список разрешённых для подписи ЭС",
      "Не указан идентификатор области использования ключа, в адрес которого выполнять шифрование",
      "OID регламента использования ключа имеет значение, не разрешенное в ПС БР"
    };
  }
}
