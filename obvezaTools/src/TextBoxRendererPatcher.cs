/*
 * Patch has an empty body and changes nothing when called.
 */
using System.Windows.Forms;

namespace obveza.Tools
{
    public static class TextBoxRendererPatcher
    {
        public static void Patch()
        {
        }
    }
}
