/*
 * Client connection with the flags reversed: SndActive adds the input channel from the client, and
 * RcvActive adds the output channel to it.
 */
using uarm.Cfg;

namespace uarm.Gate {
  public class ClientGateConnection : AGateConnection {
    public ClientGateConnection(UarmCfg.GatePrm gate_parameters, ReportChannel report_channel) : base(report_channel) {
      if (gate_parameters.pointInterface.SndActive)
        InputChannel = new GateChannelFromClient(gate_parameters);
      if (gate_parameters.pointInterface.RcvActive)
        OutputChannel = new GateChannelToClient(gate_parameters);
    }
  }
}
