/*
 * Authentication protocol choice; Plain is an alias sharing Telnet's value.
 */
namespace obveza.Transport
{
    public enum AuthProtocol
    {
        Telnet, HTTP,
        Plain = Telnet
    }
}
