/*
 * Models an image-drawn button that a host control drives: the host paints it by passing its own
 * Graphics to Invalidate and forwards mouse presses and releases to it. Each state keeps its own
 * image, indexed by the state's integer value. The bounds take the size of the image set most
 * recently. A press inside the bounds marks the button Down; the matching release must follow, and
 * it raises OnClick only when the release also lands inside the bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Allemex.Utilities;
namespace Allemex.Controls {
    public enum ControlButtonState {
        Up,
        Down,
        Hover,
        /// <summary>
        /// Max aliases Hover as the highest state; the image array has one slot per value up to it.
        /// </summary>
        Max = Hover
    }

    public enum ControlButtonType {
        Close,
        Maximize,
        Minimize,
        System,
        Restore
    }

    public class ControlButton {
        private ControlButtonState m_state;
        private bool m_visible = true;
        private Rectangle m_bounds=new Rectangle();
        /// <summary>
        /// One image per ControlButtonState, indexed by its integer value (Up 0, Down 1, Hover 2);
        /// an empty slot means nothing is drawn in that state.
        /// </summary>
        private Image[] m_images=new Image[3];
        
        public event EventHandler OnClick;

        public ControlButton() {
        }
        #region Public Properties
        public bool Visible {
            get { return m_visible; }
            set { m_visible = value; }
        }

        public ControlButtonState State {
            get { return m_state; }
            set { m_state = value; }
        }

        public Point Location {
            get { return m_bounds.Location; }
            set { m_bounds.Location = value; }
        }

        public int Width {
            get { return m_bounds.Width; }
        }

        public int Height {
            get { return m_bounds.Height; }
        }

        public Rectangle Bounds {
            get { return m_bounds; }
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Takes ownership of the image: any image already in that slot is disposed on replacement.
        /// The bounds size follows the image set last, so images for all states should share one
        /// size.
        /// </summary>
        public void SetStateImage(ControlButtonState state, Image image) {
            if(image == null) {
                throw new ArgumentNullException("image");
            }

            if(General.IsEnumValid(state, ControlButtonState.Up, ControlButtonState.Hover, 1) == false) {
                throw new InvalidEnumArgumentException("state", (int)state, typeof(ControlButtonState));
            }

            if(m_images[(int)state] != null) {
                m_images[(int)state].Dispose();
            }

            m_images[(int)state] = image;
            m_bounds.Size=image.Size;
        }

        /// <summary>
        /// Draws nothing, without error, when the button is hidden or its current state has no
        /// image; otherwise the whole image is stretched into the bounds at the current location.
        /// </summary>
        public void Invalidate(System.Drawing.Graphics graphics) {
            if(graphics == null) {
                throw new ArgumentNullException("graphics");
            }

            if(m_images[(int)m_state] == null) {
                return;
            }

            if(m_visible==false) {
                return;
            }

            Image currentImage = m_images[(int)m_state];

            graphics.DrawImage(currentImage, m_bounds,0,0,currentImage.Width,currentImage.Height,GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Returns true when the press hit the button so the host knows it was consumed; a miss
        /// leaves the state unchanged.
        /// </summary>
        public bool MouseDown(Point point) {
            if(m_bounds.Contains(point)) {
                m_state = ControlButtonState.Down;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Must follow a MouseDown that returned true, since any state other than Down throws. The
        /// state returns to Up whether or not the release was inside.
        /// </summary>
        public void MouseUp(Point point) {
            if(m_state != ControlButtonState.Down) {
                throw new AllemexException();
            }

            if(m_bounds.Contains(point) && OnClick!=null) {
                OnClick(this, EventArgs.Empty);
            }

            m_state = ControlButtonState.Up;
        }
        #endregion
    }
}
