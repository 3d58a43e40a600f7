/*
 * Snapshots one item for the log window: local time as HH:mm:ss, its name, and "OK" or the gate's
 * last error when not processed.
 */
using System;

namespace uarm.Gate.UI
{
  public class ItemInfo
  {
    public string Time { get; protected set; }
    public string Filename { get; protected set; }
    public string Result { get; protected set; }
    public bool IsOK { get; protected set; }

    public ItemInfo(GateComponentStatus status)
    {
      Time = DateTime.Now.ToString("HH:mm:ss");
      Filename = status.Filename;
      IsOK = status.Processed;
      Result = IsOK ? "OK" : status.LastError;
    }

    public ItemInfo(GateComponentStatus status, string filename) : this(status)
    {
      Filename = filename;
    }
  }
}
