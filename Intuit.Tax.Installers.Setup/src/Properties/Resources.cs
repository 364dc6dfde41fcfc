/*
 * Builds a new Icon from the assembly's embedded icon stream on every read.
 */
using System.Drawing;

namespace Intuit.Tax.Installers.Setup.Properties
{
    internal static class Resources
    {
        // A blank placeholder icon.
        public static Icon ApplicationIcon
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("ApplicationIcon.ico")); }
        }
    }
}
