/*
 * Groups a report channel with optional input and output channels, which subclasses assign, and
 * opens or closes the two data channels as one unit; reopen always closes before it opens.
 */
using uarm.Cfg;
using obveza.Logs;

namespace uarm.Gate {
  public abstract class AGateConnection {
    public IInputGateChannel InputChannel { get; protected set; }
    public IOutputGateChannel OutputChannel { get; protected set; }
    public ReportChannel ReportChannel { get; protected set; }

    protected AGateConnection(ReportChannel report_channel) {
      ReportChannel = report_channel;
    }

    public void open() {
      InputChannel?.open();
      OutputChannel?.open();
    }

    public void close() {
      InputChannel?.close();
      OutputChannel?.close();
    }

    public void reopen() {
      close();
      open();
    }
  }
}
