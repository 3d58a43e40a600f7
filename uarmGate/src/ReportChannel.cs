/*
 * Report channel that sends processing results to the client side. It always has an info
 * destination and an errors destination, plus an error-messages destination when its queue or
 * directory is configured. init picks the headers from the client interface type, and open builds
 * one sender per header. Each send method serializes its Put behind its own lock, so parallel file
 * workers can share one channel.
 */
using System;
using obveza.Transport;
using obveza.Logs;
using uarm.Cfg;
using uarm.Transport;


namespace uarm.Gate {
  public class ReportChannel : AGateChannel
  {
    protected IMessageSender Info;
    protected IMessageSender Errors;
    protected IMessageSender ErrorMessages;
    protected ChannelResourceHeader InfoHeader;
    protected ChannelResourceHeader ErrorsHeader;
    protected ChannelResourceHeader ErrorMessagesHeader;

    /// <summary>
    /// InfoDestination and ErrorsDestination rely on init having matched a known interface type,
    /// while ErrorMessagesDestination yields null when no error-messages destination is configured.
    /// </summary>
    public string InfoDestination => InfoHeader.Destination;
    public string ErrorsDestination => ErrorsHeader.Destination;
    public string ErrorMessagesDestination => ErrorMessagesHeader?.Destination;

    /// <summary>
    /// Separate locks let sends of different kinds run at the same time, while each sender still
    /// sees only one Put at a time.
    /// </summary>
    private readonly object InfoLock = new object();
    private readonly object ErrorsLock = new object();
    private readonly object ErrorMessagesLock = new object();

    public ReportChannel(UarmCfg.GatePrm gate_parameters)
      : base(gate_parameters)
    {
      init();
    }

    protected override void init() {
      Name = GateParameters.Name + "-report";
      InterfaceType = GateParameters.pointInterface.interfaceClient;

      switch (InterfaceType) {
        case InterfaceType.WebSphereMQ:
          InfoHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.pointInterface.InfoQueue, "для информационных сообщений");
          ErrorsHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.pointInterface.ErrQueue, "для забракованных сообщений");
          // A null or empty error-messages queue leaves ErrorMessagesHeader null, and open,
          // writeToLog and sendErrorMessage all check for that.
          if (!string.IsNullOrEmpty(GateParameters.pointInterface.MsgErrQueue))
            ErrorMessagesHeader = new ChannelResourceHeader("Ресурс {1} (wmq): {0}", GateParameters.pointInterface.MsgErrQueue, "для сообщений об ошибках");
          break;
        case InterfaceType.Amqp:
          InfoHeader = new ChannelResourceHeader("Ресурс {1} (amqp): {0}", GateParameters.pointInterface.AmqpInfoQueue, "для информационных сообщений");
          ErrorsHeader = new ChannelResourceHeader("Ресурс {1} (amqp): {0}", GateParameters.pointInterface.AmqpErrorQueue, "для забракованных сообщений");
          if (!string.IsNullOrEmpty(GateParameters.pointInterface.AmqpErrorMessageQueue))
            ErrorMessagesHeader = new ChannelResourceHeader("Ресурс {1} (amqp): {0}", GateParameters.pointInterface.AmqpErrorMessageQueue, "для сообщений об ошибках");
          break;
        case InterfaceType.Folder:
          InfoHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.InfoDir, "для информационных сообщений", false);
          ErrorsHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.ErrDir, "для забракованных сообщений", false);
          if (!string.IsNullOrEmpty(GateParameters.pointInterface.MsgErrDir))
            ErrorMessagesHeader = new ChannelFolderResourceHeader("Каталог {1}: {0}", GateParameters.pointInterface.MsgErrDir, "для сообщений об ошибках", false);
          break;
      }
    }

    public override void open() {
      // Info and error folder senders keep existing files, while the error-messages folder
      // overwrites them; for other senders the cast gives null and the call is skipped.
      Info = MessageSourceCreator.CreateSender(InterfaceType, InfoHeader.Uri, GateParameters);
      (Info as obveza.Transport.FileInteraction.FileSender)?.SetOverwriteFile(false);

      Errors = MessageSourceCreator.CreateSender(InterfaceType, ErrorsHeader.Uri, GateParameters);
      (Errors as obveza.Transport.FileInteraction.FileSender)?.SetOverwriteFile(false);

      if (ErrorMessagesHeader != null) {
        ErrorMessages = MessageSourceCreator.CreateSender(InterfaceType, ErrorMessagesHeader.Uri, GateParameters);
        (ErrorMessages as obveza.Transport.FileInteraction.FileSender)?.SetOverwriteFile(true);
      }
      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Открыт");
    }

    /// <summary>
    /// Each sender is checked for null, so close also works on a channel that was never opened.
    /// </summary>
    public override void close() {
      Info?.Close();
      Errors?.Close();
      ErrorMessages?.Close();

      ObvezaLog.Print(LogMsgTypes.Info, "Канал " + Name, "Закрыт");
    }

    public override void writeToLog(string gate_name) {
      ObvezaLog.Print(LogMsgTypes.Info, gate_name, InfoHeader.Title);
      ObvezaLog.Print(LogMsgTypes.Info, gate_name, ErrorsHeader.Title);
      if (ErrorMessagesHeader != null)
        ObvezaLog.Print(LogMsgTypes.Info, gate_name, ErrorMessagesHeader.Title);
    }

    /// <summary>
    /// sendInfo and sendError fit the SendItem delegate that AParallelProcessingInfo passes to
    /// CopyFile.
    /// </summary>
    public ASendResult sendInfo(AOutcomingMessage item) {
      lock (InfoLock) {
        return Info.Put(item);
      }
    }

    public ASendResult sendError(AOutcomingMessage item) {
      lock (ErrorsLock) {
        return Errors.Put(item);
      }
    }

    public ASendResult sendErrorMessage(AOutcomingMessage item) {
      lock (ErrorMessagesLock) {
        // Returns null when no error-messages sender exists, so callers must handle a null result.
        return ErrorMessages?.Put(item);
      }
    }
  }
}
