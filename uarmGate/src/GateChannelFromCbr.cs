/*
 * Input channel for messages arriving from the central-bank side, named after the gate with a
 * "-from-coi" suffix.
 */
using obveza.Transport;
using uarm.Cfg;

namespace uarm.Gate {
  public class GateChannelFromCbr : AInputGateChannel {
    public GateChannelFromCbr(UarmCfg.GatePrm gate_parameters) : base(gate_parameters) { init(); }

    protected override void init() {
      Name = GateParameters.Name + "-from-coi";
      InterfaceType = GateParameters.pointInterface.interfaceCOI;

      // Both SVK transports read from a queue or HTTP address and stage files in a gate-specific
      // temp folder; any other type reads straight from the configured incoming directory, which
      // then also serves as IncomeFolder.
      switch (InterfaceType) {
        case InterfaceType.WSMQOverSVK:
          InputHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.SvkParameters.mqAdrFrom(), "для входящих сообщений");
          IncomeFolder = makeIncomeFolder("-coi");
          break;
        case InterfaceType.HTTPOverSVK:
          InputHeader = new ChannelResourceHeader("Ресурс {1} (http): {0}", GateParameters.SvkParameters.httpAdrFrom(), "для входящих сообщений");
          IncomeFolder = makeIncomeFolder("-coi");
          break;
        default:
          var folderHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.IncDir, "для входящих сообщений", false);
          IncomeFolder = folderHeader.Folder;
          InputHeader = folderHeader;
          break;
      }
    }
  }
}
