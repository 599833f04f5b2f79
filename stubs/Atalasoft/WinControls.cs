// Replacement for Atalasoft DotImage's viewer control (see Imaging.cs): holds the current picture
// and shows it fitted into the control.
using System.Drawing;
using System.Windows.Forms;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ImageProcessing;

namespace Atalasoft.Imaging.WinControls
{
    public enum AutoZoomMode { None, BestFit }

    public enum ScrollBarVisibility { Visible, Hidden }

    public class Magnifier
    {
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Size Size { get; set; }
    }

    public class WorkspaceViewer : Control
    {
        private readonly object _lock = new object();
        private readonly Magnifier _magnifier = new Magnifier();
        private AtalaImage _image;

        public bool Asynchronous { get; set; }
        public bool Centered { get; set; }
        public object DisplayProfile { get; set; }
        public object OutputProfile { get; set; }
        public object Selection { get; set; }
        public Magnifier Magnifier { get { return _magnifier; } }
        public ScrollBarVisibility ScrollBarStyle { get; set; }
        public bool SmoothScroll { get; set; }
        public AutoZoomMode AutoZoom { get; set; }

        public AtalaImage Image
        {
            get { return _image; }
            set
            {
                lock (_lock) _image = value;
                if (IsHandleCreated) BeginInvoke(new MethodInvoker(Invalidate));
            }
        }

        public void Open(string file)
        {
            var image = new AtalaImage(file);
            AtalaImage old = _image;
            Image = image;
            if (old != null) lock (_lock) old.Dispose();
        }

        public void ApplyCommand(ImageCommand command)
        {
            AtalaImage old = _image;
            Image = command.Apply(old).Image;
            lock (_lock) old.Dispose();
        }

        public void Save(string file, ImageEncoder encoder)
        {
            _image.Save(file, encoder, null);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            lock (_lock)
            {
                if (_image == null) return;
                Bitmap bitmap = _image.Bitmap;
                // The picture is always scaled to fit and centered, whatever AutoZoom, Centered,
                // ScrollBarStyle or Magnifier hold, and no scroll bars appear; in Atalasoft,
                // AutoZoom None keeps the viewer's zoom and scrolls.
                float scale = System.Math.Min((float)Width / bitmap.Width, (float)Height / bitmap.Height);
                float width = bitmap.Width * scale, height = bitmap.Height * scale;
                e.Graphics.DrawImage(bitmap, (Width - width) / 2, (Height - height) / 2, width, height);
            }
        }
    }
}
