/*
 * Holds one handler's counters and flags, which ParallelProcessing overwrites on each Enter, Leave
 * and Back before raising OnUpdateStatus.
 */
using System;
using uarm.Cfg;
using obveza.Logs;

namespace uarm.Gate {
  /// <summary>
  /// Counters and flags that the processing stage publishes through OnUpdateStatus.
  /// </summary>
  public class GateComponentStatus
  {
    public bool Inited { get; set; } = false;
    /// <summary>
    /// Starts true. Enter sets it false, and Leave and Back set it back to true.
    /// </summary>
    public bool Idle { get; set; } = true;
    public bool Error { get; set; } = false;
    public bool Paused { get; set; } = false;
    public bool Stop { get; set; } = false;
    /// <summary>
    /// Copied from a shared counter that Enter raises and Back lowers for a file put back.
    /// </summary>
    public int Inc { get; set; } = 0;
    public int Out { get; set; } = 0;
    public int Bad { get; set; } = 0;
    public int RemainingTime { get; set; }
    public Counter NotPerformed { get; set; } = new Counter();
    public String LastError { get;set; } = null;
    public String Filename { get; set; }
    public Boolean Processed { get; set; }
  }
}
