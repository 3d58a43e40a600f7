/*
 * Process-wide settable Icon holder; null until some code assigns it.
 */
using System.Drawing;

namespace obveza.Tools
{
    public static class ApplicationIcon
    {
        public static Icon Icon { get; set; }
    }
}
