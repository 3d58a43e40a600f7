/*
 * Central-bank connection: RcvActive adds an input channel from that side and SndActive an output
 * channel to it; either one may stay null.
 */
using uarm.Cfg;

namespace uarm.Gate {
  public class CentralBankGateConnection : AGateConnection {
    public CentralBankGateConnection(UarmCfg.GatePrm gate_parameters, ReportChannel report_channel) : base(report_channel) {
      if (gate_parameters.pointInterface.RcvActive)
        InputChannel = new GateChannelFromCbr(gate_parameters);
      if (gate_parameters.pointInterface.SndActive)
        OutputChannel = new GateChannelToCbr(gate_parameters);
    }
  }
}
