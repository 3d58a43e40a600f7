/*
 * The base reader reads the first item and deletes items. The full reader adds an address,
 * browsing and reading a browsed item.
 */
using System.Collections.Generic;

namespace obveza.Transport
{
    public interface IReaderBase
    {
        bool Delete(SourceItem item);

        SourceItem ReadFirst(GetMessageDataResult result);
    }

    public interface IReader : IReaderBase
    {
        string UriSource { get; }

        List<SourceItem> BrowseAll();

        bool Read(SourceItem item, GetMessageDataResult result);
    }
}
