using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Allemex.Controls
{
    /// <summary>
    /// Shows an image scaled to the control, whose size is the image size times ViewScale.
    /// </summary>
    public class PreviewPicture : Control
    {
        private Image _image;
        private float _viewScale = 1f;

        public PreviewPicture()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the scale; with an image, the control's size becomes the image size times
        /// the scale.
        /// </summary>
        public float ViewScale
        {
            get { return _viewScale; }
            set
            {
                _viewScale = value;
                if (_image != null)
                {
                    Size = new Size((int)(_image.Width * value), (int)(_image.Height * value));
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the largest scale, not above 1, at which the whole image fits the parent's client
        /// area. Does nothing without an image.
        /// </summary>
        public void FitToArea()
        {
            if (_image == null)
            {
                return;
            }

            Size area = Parent.ClientSize;
            if (area.Width == 0 && area.Height == 0)
            {
                throw new ArgumentException(Resources.Error_PreviewPicture_FitToArea_WidthHeightZero);
            }
            if (area.Width == 0)
            {
                throw new ArgumentException(Resources.Error_PreviewPicture_FitToArea_WidthZero);
            }
            if (area.Height == 0)
            {
                throw new ArgumentException(Resources.Error_PreviewPicture_FitToArea_HeightZero);
            }

            ViewScale = Math.Min(1f, Math.Min((float)area.Width / _image.Width, (float)area.Height / _image.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_image != null)
            {
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                e.Graphics.DrawImage(_image, ClientRectangle);
            }

            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus lets MouseWheel reach this control.
            Focus();
            base.OnMouseDown(e);
        }
    }
}
