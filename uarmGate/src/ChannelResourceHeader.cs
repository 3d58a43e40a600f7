/*
 * Describes a channel resource. The plain header keeps the URI, the purpose and a title built from
 * a format string. The folder variant also resolves a directory at construction and reports that
 * directory as its destination.
 */
namespace uarm.Gate
{
  public class ChannelResourceHeader
  {
    public readonly string Uri;
    public readonly string Purpose;
    public readonly string Title;
    internal virtual string Destination
    {
      get => Uri;
    }
    public ChannelResourceHeader(string title_format, string uri, string purpose)
    {
      // In title_format, {0} receives the URI and {1} the purpose.
      Title = string.Format(title_format, uri, purpose);
      Purpose = purpose;
      Uri = uri;
    }
  }

  public class ChannelFolderResourceHeader : ChannelResourceHeader
  {
    public readonly string Folder;
    internal override string Destination
    {
      get => Folder;
    }
    public ChannelFolderResourceHeader(string title_format, string uri, string purpose, bool create = false) :
      base(title_format, uri, purpose)
    {
      Folder = getResourceDirectory(uri, purpose, create);
    }
    protected string getResourceDirectory(string resource_uri, string resource_purpose, bool create)
    {
      // Any invalid directory rethrows its exception, so a bad folder fails the constructor.
      DirectoryChecker directoryChecker = new DirectoryChecker(
          (DirectoryChecker.InvalidDirectoryException exception, string wrong_resource_name)=>
          {
            throw exception;
          }
          );
      return directoryChecker.getResourceDirectory(resource_uri, resource_purpose, create);
    }
  }
}
