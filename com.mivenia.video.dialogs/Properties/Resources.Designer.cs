using System.Drawing;
using System.Globalization;
using System.Resources;

namespace com.mivenia.video.Properties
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
                       (s_resourceManager = new ResourceManager("com.mivenia.video.Properties.Resources", typeof(Resources).Assembly));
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

        internal static Bitmap Cut
        {
            get { return (Bitmap)ResourceManager.GetObject("Cut", Culture); }
        }

        internal static Bitmap CutBack
        {
            get { return (Bitmap)ResourceManager.GetObject("CutBack", Culture); }
        }

        internal static Bitmap CutFront
        {
            get { return (Bitmap)ResourceManager.GetObject("CutFront", Culture); }
        }

        internal static Bitmap CutFrontBack
        {
            get { return (Bitmap)ResourceManager.GetObject("CutFrontBack", Culture); }
        }

        internal static Bitmap Dialogs
        {
            get { return (Bitmap)ResourceManager.GetObject("Dialogs", Culture); }
        }

        internal static Bitmap Explde
        {
            get { return (Bitmap)ResourceManager.GetObject("Explde", Culture); }
        }

        internal static Bitmap FormRunHS
        {
            get { return (Bitmap)ResourceManager.GetObject("FormRunHS", Culture); }
        }

        internal static Bitmap GotoScene
        {
            get { return (Bitmap)ResourceManager.GetObject("GotoScene", Culture); }
        }

        internal static Bitmap Help
        {
            get { return (Bitmap)ResourceManager.GetObject("Help", Culture); }
        }

        internal static Bitmap MoveFirst
        {
            get { return (Bitmap)ResourceManager.GetObject("MoveFirst", Culture); }
        }

        internal static Bitmap MoveLast
        {
            get { return (Bitmap)ResourceManager.GetObject("MoveLast", Culture); }
        }

        internal static Bitmap MoveNext
        {
            get { return (Bitmap)ResourceManager.GetObject("MoveNext", Culture); }
        }

        internal static Bitmap MovePrevious
        {
            get { return (Bitmap)ResourceManager.GetObject("MovePrevious", Culture); }
        }

        internal static Bitmap PauseHS
        {
            get { return (Bitmap)ResourceManager.GetObject("PauseHS", Culture); }
        }

        internal static Bitmap Properties
        {
            get { return (Bitmap)ResourceManager.GetObject("Properties", Culture); }
        }

        internal static Bitmap RunFast
        {
            get { return (Bitmap)ResourceManager.GetObject("RunFast", Culture); }
        }

        internal static Bitmap Split
        {
            get { return (Bitmap)ResourceManager.GetObject("Split", Culture); }
        }

        internal static Bitmap Thumbnail
        {
            get { return (Bitmap)ResourceManager.GetObject("Thumbnail", Culture); }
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

        internal static Bitmap cancel
        {
            get { return (Bitmap)ResourceManager.GetObject("cancel", Culture); }
        }

        internal static Bitmap disconnected
        {
            get { return (Bitmap)ResourceManager.GetObject("disconnected", Culture); }
        }

        internal static Bitmap info
        {
            get { return (Bitmap)ResourceManager.GetObject("info", Culture); }
        }
    }
}
