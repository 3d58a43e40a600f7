/*
 * Supplies the ids HistoryLevel prints, preferring ProcessingInfoId over Id when it is set.
 */
namespace uarm.Common.Tools
{
    public interface IHistoryThreadInfo
    {
        string Id { get; }
        string ProcessingInfoId { get; }
    }
}
