/*
 * Channel contracts: every channel has a name, open, close and a log line; input channels add a
 * receiver and an income folder, and output channels add a sender and an overwrite flag.
 */
using obveza.Transport;

namespace uarm.Gate {
  public interface IGateChannel {
    string Name { get; }

    void open();

    void close();

    void writeToLog(string gate_name);
  }

  public interface IInputGateChannel : IGateChannel {
    string IncomeFolder { get; }
    IMessageReceiver Input { get; }
  }

  public interface IOutputGateChannel : IGateChannel {
    bool Overwrite { get; set; }
    IMessageSender Output { get; }
  }

  public abstract class AGateChannel : IGateChannel {
    public string Name { get; protected set; }
    public uarm.Cfg.InterfaceType InterfaceType { get; protected set; }
    protected uarm.Cfg.UarmCfg.GatePrm GateParameters;

    protected AGateChannel(uarm.Cfg.UarmCfg.GatePrm gate_parameters) { GateParameters = gate_parameters; }

    public abstract void open();

    public abstract void close();

    /// <summary>
    /// Concrete constructors call init after this base constructor returns, so GateParameters is
    /// already set when it runs.
    /// </summary>
    protected abstract void init();

    public abstract void writeToLog(string gate_name);
  }
}
