/*
 * Defines the shared input-channel base and the client-side input channel. Each subclass sets the
 * header and IncomeFolder in init, which its constructor calls after the base has stored the gate
 * parameters. open then builds the receiver from the header's Uri, and close releases it.
 */
using obveza.Transport;
using obveza.Logs;
using uarm.Cfg;
using uarm.Transport;
using System.IO;


namespace uarm.Gate {
  public abstract class AInputGateChannel : AGateChannel, IInputGateChannel {
    public string IncomeFolder { get; protected set; }
    public IMessageReceiver Input { get; protected set; }
    protected ChannelResourceHeader InputHeader;

    protected AInputGateChannel(UarmCfg.GatePrm gate_parameters)
      : base(gate_parameters)
    {
    }

    public override void open() {
      // Each open replaces Input with a new receiver, so close must run first to release the old
      // one, as AGateConnection.reopen does.
      Input = MessageSourceCreator.CreateReceiver(InterfaceType, InputHeader.Uri, GateParameters);
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Открыт");
    }

    public override void close() {
      Input?.Close();
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Закрыт");
    }

    /// <summary>
    /// For a gate named "G" with suffix "-client", this yields a folder under the common Tmp
    /// directory, named by GateBase.MakeFolderName from "G-client", and creates it if it does not
    /// exist.
    /// </summary>
    protected string makeIncomeFolder(string name_suffix) {
      string input_folder_name = GateBase.MakeFolderName(GateParameters.Name + name_suffix);
      string res = Path.Combine(UarmCfg.Directories.Common.Tmp, input_folder_name);
      if (!Directory.Exists(res))
        Directory.CreateDirectory(res);
      return res;
    }

    public override void writeToLog(string gate_name) { ObvezaLog.Print(LogMsgTypes.Info, gate_name, InputHeader.Title); }
  }

  public class GateChannelFromClient : AInputGateChannel {
    public GateChannelFromClient(UarmCfg.GatePrm gate_parameters) : base(gate_parameters) { init(); }

    protected override void init() {
      Name = GateParameters.Name + "-from-client";
      InterfaceType = GateParameters.pointInterface.interfaceClient;

      // An interface type outside these three leaves InputHeader and IncomeFolder unset.
      switch (InterfaceType) {
        case InterfaceType.WebSphereMQ:
          InputHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.pointInterface.CliQueue, "для входящих сообщений");
          IncomeFolder = makeIncomeFolder("-client");
          break;
        case InterfaceType.Amqp:
          InputHeader = new ChannelResourceHeader("Ресурс {1} (amqp): {0}", GateParameters.pointInterface.AmqpFromClientQueue, "для входящих сообщений");
          IncomeFolder = makeIncomeFolder("-client");
          break;
        case InterfaceType.Folder:
          var folderHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.CliDir, "для входящих сообщений", false);
          IncomeFolder = folderHeader.Folder;
          InputHeader = folderHeader;
          break;
      }
    }
  }
}
