/*
 * Defines the shared output-channel base and the client-side output channel. init picks an
 * OutputHeader from the client interface type. open turns its Uri into a sender and, when that
 * sender is file-based, applies Overwrite.
 */
using obveza.Transport;
using obveza.Logs;
using uarm.Cfg;
using uarm.Transport;


namespace uarm.Gate {
  public abstract class AOutputGateChannel : AGateChannel, IOutputGateChannel {
    public IMessageSender Output { get; protected set; }
    /// <summary>
    /// Overwrite is read only in open, so a change takes effect on the next open.
    /// </summary>
    public bool Overwrite { get; set; } = true;
    protected ChannelResourceHeader OutputHeader;

    protected AOutputGateChannel(UarmCfg.GatePrm gate_parameters) : base(gate_parameters) { }

    public override void open() {
      Output = MessageSourceCreator.CreateSender(InterfaceType, OutputHeader.Uri, GateParameters);
      (Output as obveza.Transport.FileInteraction.FileSender)?.SetOverwriteFile(Overwrite);
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Открыт");
    }

    public override void close() {
      Output?.Close();
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Закрыт");
    }

    public override void writeToLog(string gate_name) { ObvezaLog.Print(LogMsgTypes.Info, gate_name, OutputHeader.Title); }
  }

  public class GateChannelToClient : AOutputGateChannel {
    public GateChannelToClient(UarmCfg.GatePrm gate_parameters) : base(gate_parameters) { init(); }

    protected override void init() {
      Name = GateParameters.Name + "-to-client";
      InterfaceType = GateParameters.pointInterface.interfaceClient;

      // Unlike the report channel's info and error folders, this folder sender overwrites existing
      // files unless Overwrite is cleared before open. Any type outside these three leaves
      // OutputHeader unset.
      switch (InterfaceType) {
        case InterfaceType.WebSphereMQ:
          OutputHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.pointInterface.RcvQueue, "для исходящих сообщений");
          break;
        case InterfaceType.Folder:
          OutputHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.RcvDir, "для исходящих сообщений", false);
          break;
        case InterfaceType.Amqp:
          OutputHeader = new ChannelResourceHeader("Ресурс {1} (amqp): {0}", GateParameters.pointInterface.AmqpToClientQueue, "для исходящих сообщений");
          break;
      }
    }
  }
}
