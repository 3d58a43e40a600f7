/*
 * Base for gate channels: it keeps the gate parameters given at construction and leaves open,
 * close, init and logging to subclasses. reopen is close followed by open on the same instance.
 */
using uarm.Cfg;

namespace uarm.Gate
{
  public abstract class AGateChannel : IGateChannel
  {
    protected readonly uarm.Cfg.UarmCfg.GatePrm GateParameters;
    public InterfaceType InterfaceType { get; protected set; }
    public string Name { get; protected set; }
    public abstract void open();
    public abstract void close();
    public void reopen()
    {
      close();
      open();
    }
    public abstract void writeToLog(string gate_name);
    protected AGateChannel(uarm.Cfg.UarmCfg.GatePrm gate_parameters)
    {
      GateParameters = gate_parameters;
    }
    protected abstract void init();
  }
}
