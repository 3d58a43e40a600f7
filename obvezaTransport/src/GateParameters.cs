/*
 * Holds a named gate's settings: the constructor stores the name and creates fresh SvkConfig and
 * NotificationConfig objects, so both start non-null.
 */
namespace obveza.Transport
{
    public class GateParameters
    {
        public SvkConfig SvkParameters { get; protected set; }
        public NotificationConfig NotificationParameters { get; protected set; }

        public string Name { get; set; }

        public GateParameters(string name) {
            Name = name;
            SvkParameters = new SvkConfig();
            NotificationParameters = new NotificationConfig();
        }
    }
}
