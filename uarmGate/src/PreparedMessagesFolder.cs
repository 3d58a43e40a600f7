/*
 * Folder channel for messages prepared for sending, used as both input and output: one directory
 * from the SndDir setting backs a receiver and a sender that are created together in open.
 */
using obveza.Transport;
using obveza.Logs;
using uarm.Cfg;
using uarm.Transport;


namespace uarm.Gate {
  public class PreparedMessagesFolder : AGateChannel, IInputGateChannel, IOutputGateChannel {
    public string IncomeFolder { get; protected set; }
    public IMessageReceiver Input { get; protected set; }
    public IMessageSender Output { get; protected set; }

    public bool Overwrite { get; set; } = true;

    protected ChannelFolderResourceHeader FolderHeader;

    public PreparedMessagesFolder(UarmCfg.GatePrm gate_parameters)
      : base(gate_parameters)
    {
      init();
    }

    protected override void init() {
      Name = GateParameters.Name + "-prepared";
      // The interface type is fixed to Folder whatever the configuration says, so IncomeFolder is
      // the configured directory itself.
      InterfaceType = InterfaceType.Folder;
      FolderHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.SndDir, "для ЭС, подготовленных к отправке в ЦОИ", true);
      IncomeFolder = FolderHeader.Folder;
    }

    public override void open() {
      // The receiver and sender share the same Uri, so messages written through Output land where
      // Input reads.
      Input = MessageSourceCreator.CreateReceiver(InterfaceType, FolderHeader.Uri, GateParameters);
      Output = MessageSourceCreator.CreateSender(InterfaceType, FolderHeader.Uri, GateParameters);
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Открыт");
    }

    public override void close() {
      Input?.Close();
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Закрыт");
    }

    public override void writeToLog(string gate_name) {
      ObvezaLog.Print(LogMsgTypes.Info, gate_name, FolderHeader.Title);
    }
  }
}
