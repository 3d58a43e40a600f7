/*
 * Plain holder for the two history identifiers, with no behavior of its own.
 */
using uarm.Common.Tools;


namespace uarm.Gate {
  public class HistoryThreadInfo : IHistoryThreadInfo {
    public string Id { get; set; }
    public string ProcessingInfoId { get; set; }

    public HistoryThreadInfo() {
    }
  }
}
