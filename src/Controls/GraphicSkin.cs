/*
 * Paints a control's background from a set of images keyed by GraphicLocation, according to the
 * selected GraphicSkinStyle. An owning control wraps itself in a GraphicSkin and calls
 * PaintBackground from its background-paint override. The skin subscribes to the control's
 * SizeChanged event and invalidates the control, so stretched pieces are redrawn at the new size.
 * SingleImage stretches one image over the client area. StaticEastWestScaleMiddle draws
 * fixed-width left and right caps around a stretched middle. EightBorders fills the back color,
 * then lays stretched edges and fixed corners around it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Allemex.Controls {
    public enum GraphicSkinStyle {
        NoImage,
        SingleImage,
        StaticEastWestScaleMiddle,
        EightBorders
    }

    public enum GraphicFormImageLocation {
        SystemControl,
        TopLeft,
        TopMiddle,
        TopRight,
        LeftMiddle,
        RightMiddle
    }

    public enum GraphicLocation {
        SingleImage,
        StaticLeft,
        StaticRight,
        ScaleMiddle,
        TopLeft,
        TopMiddle,
        TopRight,
        LeftMiddle,
        RightMiddle,
        BottomLeft,
        BottomRight,
        BottomMiddle,
        CenterBottom,
        CenterTop
    }
	
	/// <summary>
	/// Shared by GraphicSkin and the controls that wrap it, so a control can expose the skin's
	/// setup calls by forwarding them unchanged.
	/// </summary>
	public interface IGraphicSkinControl {
        GraphicSkinStyle GraphicStyle { get; set; }
        void ClearGraphic(GraphicLocation location);
        void SetGraphic(GraphicLocation location, Image image);
        void SetGraphic(GraphicLocation location, Image image, bool matchHeight);
	}
	
    public class GraphicSkin : IGraphicSkinControl {
        private Control m_control;
        private GraphicSkinStyle m_graphicStyle;

        /// <summary>
        /// Holds at most one image per location; setting a location again replaces the entry
        /// without disposing the earlier image.
        /// </summary>
        private Dictionary<GraphicLocation, Image> m_graphics = new Dictionary<GraphicLocation, Image>();

        /// <summary>
        /// Subscribing to SizeChanged here ties the skin to the control for the control's lifetime;
        /// the control must exist before the skin is built.
        /// </summary>
        public GraphicSkin(Control control) {
            if(control == null) {
                throw new ArgumentNullException("control");
            }

            m_control = control;
            m_control.SizeChanged += new EventHandler(Control_SizeChanged);
        }


        public GraphicSkinStyle GraphicStyle {
            get { return m_graphicStyle; }
            set { m_graphicStyle = value; }
        }

        public void SetGraphic(GraphicLocation location, Image image) {
            SetGraphic(location, image, false);
        }

        /// <summary>
        /// With matchHeight the control's height is set to the image height. When that changes the
        /// height, it raises SizeChanged and so a repaint. Null is rejected; ClearGraphic is the
        /// way to remove a location.
        /// </summary>
        public void SetGraphic(GraphicLocation location, Image image, bool matchHeight) {
            if(image == null) {
                throw new ArgumentNullException("image");
            }

            m_graphics[location] = image;

            if(matchHeight == true) {
                m_control.Height = image.Height;
            }
        }

        /// <summary>
        /// Removing a location that was never set does nothing. The control is not invalidated, so
        /// the change appears on the next repaint.
        /// </summary>
        public void ClearGraphic(GraphicLocation location) {
            m_graphics.Remove(location);
        }


        /// <summary>
        /// Only NoImage and EightBorders paint the back color. SingleImage and
        /// StaticEastWestScaleMiddle rely on their images covering the client area.
        /// </summary>
        public void PaintBackground(PaintEventArgs e) {
            if(e == null) {
                throw new ArgumentNullException("e");
            }

            switch(m_graphicStyle) {
                case GraphicSkinStyle.SingleImage:
                    HandleSingleImage(e.Graphics);
                    break;

                case GraphicSkinStyle.StaticEastWestScaleMiddle:
                    HandleEastWest(e.Graphics);
                    break;

                case GraphicSkinStyle.NoImage:
                    FillWindowBackground(e.Graphics);
                    break;

                case GraphicSkinStyle.EightBorders:
                    FillWindowBackground(e.Graphics);
                    HandleEightPieces(e.Graphics);
                    break;
            }
        }
        private void Control_SizeChanged(object sender, EventArgs e) {
            m_control.Invalidate();
        }

        /// <summary>
        /// Virtual so a derived skin can paint its own backdrop; the brush is disposed right after
        /// the single fill.
        /// </summary>
        protected virtual void FillWindowBackground(Graphics graphics) {
            if(graphics == null) {
                throw new ArgumentNullException("graphics");
            }

            using(Brush brush = new SolidBrush(m_control.BackColor)) {
                graphics.FillRectangle(brush, m_control.ClientRectangle);
            }
        }
        /// <summary>
        /// Requires a SingleImage graphic. It indexes the dictionary directly, which throws
        /// KeyNotFoundException when that key is absent.
        /// </summary>
        private void HandleSingleImage(Graphics graphics) {
            graphics.DrawImage(m_graphics[GraphicLocation.SingleImage], m_control.ClientRectangle);
        }

        /// <summary>
        /// Returns null for an unset location, so the painting methods can treat pieces as
        /// optional.
        /// </summary>
        private Image GetGraphic(GraphicLocation location) {
            if(m_graphics.ContainsKey(location)) {
                return m_graphics[location];
            }

            return null;
        }

        /// <summary>
        /// The left, right and middle pieces are required, and a missing one throws; CenterBottom
        /// is optional. The middle is drawn first so the caps paint over its ends. For example,
        /// with a 200x40 client, a left cap 10 wide and a right cap 12 wide, the middle fills x 10
        /// with width 178 and height 40.
        /// </summary>
        private void HandleEastWest(Graphics graphics) {
            Image left = GetGraphic(GraphicLocation.StaticLeft);
            Image right = GetGraphic(GraphicLocation.StaticRight);
            Image scaleMiddle = GetGraphic(GraphicLocation.ScaleMiddle);
            Image centerBottom = GetGraphic(GraphicLocation.CenterBottom);

            if(left == null || right == null || scaleMiddle == null) {
                throw new AllemexException(Resources.Exc_GraphicPanel_HandleEastWest_UnidentifiedImage);
            }

            //middle filler stuff is half pixel off to fix corners
            Rectangle destinationRectangle = new Rectangle(left.Width, 0, m_control.ClientRectangle.Width - (right.Width + left.Width), m_control.ClientRectangle.Height);
            // The source width is one pixel short of the image, so a 20-pixel-wide middle is read
            // as its first 19 columns and stretched across the gap.
            graphics.DrawImage(scaleMiddle, destinationRectangle, 0, 0, scaleMiddle.Width-1, scaleMiddle.Height, GraphicsUnit.Pixel);

            // Both caps keep their own width but are stretched to the full client height.
            destinationRectangle = new Rectangle(0, 0, left.Width, m_control.ClientRectangle.Height);
            graphics.DrawImage(left, destinationRectangle,new Rectangle(0, 0, left.Width, left.Height), GraphicsUnit.Pixel);

            destinationRectangle = new Rectangle(m_control.ClientRectangle.Width - right.Width, 0, right.Width, m_control.ClientRectangle.Height);
            graphics.DrawImage(right, destinationRectangle, new Rectangle(0, 0, right.Width, right.Height), GraphicsUnit.Pixel);

            if(centerBottom != null) {
                // Centred horizontally with integer division and flush with the bottom edge. For
                // example, a client width of 200 and an image width of 31 gives x = 100 - 15 = 85.
                destinationRectangle = new Rectangle(m_control.ClientSize.Width/2 - centerBottom.Width/2, m_control.ClientSize.Height-centerBottom.Height, centerBottom.Width, centerBottom.Height);
                graphics.DrawImage(centerBottom, destinationRectangle, new Rectangle(0, 0, centerBottom.Width, centerBottom.Height), GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Every piece is optional, and a missing one is simply skipped. The stretched edges are
        /// drawn before the corners, so the corners cover their ends. CenterTop is drawn last, over
        /// the top edge. The top and bottom edges span the full client width, and the side edges
        /// span the full height.
        /// </summary>
        private void HandleEightPieces(Graphics graphics) {
            Image topLeft = GetGraphic(GraphicLocation.TopLeft);
            Image topRight = GetGraphic(GraphicLocation.TopRight);
            Image topMiddle = GetGraphic(GraphicLocation.TopMiddle);
            Image leftMiddle = GetGraphic(GraphicLocation.LeftMiddle);
            Image rightMiddle = GetGraphic(GraphicLocation.RightMiddle);
            Image bottomLeft = GetGraphic(GraphicLocation.BottomLeft);
            Image bottomRight = GetGraphic(GraphicLocation.BottomRight);
            Image bottomMiddle = GetGraphic(GraphicLocation.BottomMiddle);
            Image centerTop = GetGraphic(GraphicLocation.CenterTop);

            Rectangle destinationRectangle;
            if(topMiddle != null) {
                destinationRectangle = new Rectangle(0, 0, m_control.ClientRectangle.Width, topMiddle.Height);
                // Horizontal edges drop the last source column and vertical edges drop the last
                // source row, as the middle piece does in HandleEastWest.
                graphics.DrawImage(topMiddle, destinationRectangle, new Rectangle(0, 0, topMiddle.Width-1, topMiddle.Height), GraphicsUnit.Pixel);
            }

            if(bottomMiddle != null) {
                destinationRectangle = new Rectangle(0, m_control.ClientRectangle.Height-bottomMiddle.Height, m_control.ClientRectangle.Width, bottomMiddle.Height);
                graphics.DrawImage(bottomMiddle, destinationRectangle, new Rectangle(0, 0, bottomMiddle.Width-1, bottomMiddle.Height), GraphicsUnit.Pixel);
            }

            if(leftMiddle != null) {
                destinationRectangle = new Rectangle(0, 0, leftMiddle.Width, m_control.ClientRectangle.Height);
                graphics.DrawImage(leftMiddle, destinationRectangle, new Rectangle(0, 0, leftMiddle.Width, leftMiddle.Height-1), GraphicsUnit.Pixel);
            }

            if(rightMiddle != null) {
                destinationRectangle = new Rectangle(m_control.ClientRectangle.Width-rightMiddle.Width, 0, rightMiddle.Width, m_control.ClientRectangle.Height);
                graphics.DrawImage(rightMiddle, destinationRectangle, new Rectangle(0, 0, rightMiddle.Width, rightMiddle.Height-1), GraphicsUnit.Pixel);
            }

            if(topLeft != null) {
                destinationRectangle = new Rectangle(0, 0, topLeft.Width, topLeft.Height);
                graphics.DrawImage(topLeft, destinationRectangle, new Rectangle(0, 0, topLeft.Width, topLeft.Height), GraphicsUnit.Pixel);
            }

            if(topRight != null) {
                destinationRectangle = new Rectangle(m_control.ClientRectangle.Width-topRight.Width, 0, topRight.Width, topRight.Height);
                graphics.DrawImage(topRight, destinationRectangle, new Rectangle(0, 0, topRight.Width, topRight.Height), GraphicsUnit.Pixel);
            }

            if(bottomLeft != null) {
                destinationRectangle = new Rectangle(0, m_control.ClientRectangle.Height-bottomLeft.Height, bottomLeft.Width, bottomLeft.Height);
                graphics.DrawImage(bottomLeft, destinationRectangle, new Rectangle(0, 0, bottomLeft.Width, bottomLeft.Height), GraphicsUnit.Pixel);
            }


            if(bottomRight != null) {
                // Corners are drawn at their own size. For example, a 300x200 client with a 16x16
                // corner places it at (284, 184).
                destinationRectangle = new Rectangle(m_control.ClientRectangle.Width-bottomRight.Width, m_control.ClientRectangle.Height-bottomRight.Height, bottomRight.Width, bottomRight.Height);
                graphics.DrawImage(bottomRight, destinationRectangle, new Rectangle(0, 0, bottomRight.Width, bottomRight.Height), GraphicsUnit.Pixel);
            }

            if(centerTop != null) {
                destinationRectangle = new Rectangle(m_control.ClientSize.Width/2-centerTop.Width/2, 0, centerTop.Width, centerTop.Height);
                graphics.DrawImage(centerTop, destinationRectangle, new Rectangle(0, 0, centerTop.Width, centerTop.Height), GraphicsUnit.Pixel);
            }
        }

    }
}
