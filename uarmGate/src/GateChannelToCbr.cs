/*
 * Output channel toward the central-bank side, named with a "-to-coi" suffix; it only chooses the
 * output header and leaves sender creation to the base open.
 */
using obveza.Transport;
using uarm.Cfg;

namespace uarm.Gate{
  public class GateChannelToCbr : AOutputGateChannel
  {
    public GateChannelToCbr(UarmCfg.GatePrm gate_parameters) : base(gate_parameters) { init(); }

    protected override void init() {
      Name = GateParameters.Name + "-to-coi";
      InterfaceType = GateParameters.pointInterface.interfaceCOI;

      // SVK transports write to a queue or HTTP address; any other type writes to the configured
      // outgoing directory.
      switch(InterfaceType)
      {
        case InterfaceType.WSMQOverSVK:
          OutputHeader = new ChannelResourceHeader("Ресурс {1} (wmq) {0}", GateParameters.SvkParameters.mqAdrTo(), "для исходящих сообщений");
          break;
        case InterfaceType.HTTPOverSVK:
          OutputHeader = new ChannelResourceHeader("Ресурс {1} (http) {0}", GateParameters.SvkParameters.httpAdrTo(), "для исходящих сообщений");
          break;
        default:
          OutputHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.OutDir, "для исходящих сообщений", false);
        break;
      }
    }
  }
}
