using System.Drawing;
using System.Globalization;
using System.Resources;

namespace com.mivenia.gfx.Properties
{
    /// <summary>
    /// The images of the window's buttons and status icons (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager ??
                       (s_resourceManager = new ResourceManager("com.mivenia.gfx.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap Ampelgelb
        {
            get { return (Bitmap)ResourceManager.GetObject("Ampelgelb", Culture); }
        }

        internal static Bitmap Ampelgruen
        {
            get { return (Bitmap)ResourceManager.GetObject("Ampelgruen", Culture); }
        }

        internal static Bitmap Ampelrot
        {
            get { return (Bitmap)ResourceManager.GetObject("Ampelrot", Culture); }
        }

        internal static Bitmap Connected
        {
            get { return (Bitmap)ResourceManager.GetObject("Connected", Culture); }
        }

        internal static Bitmap Dialogs
        {
            get { return (Bitmap)ResourceManager.GetObject("Dialogs", Culture); }
        }

        internal static Bitmap Help
        {
            get { return (Bitmap)ResourceManager.GetObject("Help", Culture); }
        }

        internal static Bitmap Minimize
        {
            get { return (Bitmap)ResourceManager.GetObject("Minimize", Culture); }
        }

        internal static Bitmap Tracing
        {
            get { return (Bitmap)ResourceManager.GetObject("Tracing", Culture); }
        }

        internal static Bitmap TracingError
        {
            get { return (Bitmap)ResourceManager.GetObject("TracingError", Culture); }
        }

        internal static Bitmap TracingWarning
        {
            get { return (Bitmap)ResourceManager.GetObject("TracingWarning", Culture); }
        }

        internal static Bitmap disconnected
        {
            get { return (Bitmap)ResourceManager.GetObject("disconnected", Culture); }
        }
    }
}
