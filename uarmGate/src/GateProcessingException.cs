/*
 * Exception for gate processing failures whose message puts the gate name, action and detail on
 * separate lines between a leading and a trailing newline; the protected constructor supports
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace uarm.Gate {
  [Serializable]
  public class GateProcessingException : Exception {
    public GateProcessingException(string gate_name, string action, string message) :
      base(makeMessage(gate_name, action, message)) { }

    public GateProcessingException(string gate_name, string action, string message, Exception innerException) :
      base(makeMessage(gate_name, action, message), innerException) { }

    protected GateProcessingException(SerializationInfo info, StreamingContext context) :
      base(info, context) { }

    static private string makeMessage(string gate_name, string action, string message) {
      return "\n" + gate_name + "\n" + action + "\n" + message + "\n";
    }
  }
}
