/*
 * A Label whose background is painted by a GraphicSkin instead of the base Label. Double buffering
 * and user painting are turned on, so the skin draws the whole background in one pass. Style and
 * graphic calls go straight to the skin, which also repaints the label whenever its size changes.
 */
using System.Drawing;
using System.Windows.Forms;


namespace Allemex.Controls {

    public class GraphicLabel : Label,IGraphicSkinControl {
        private GraphicSkin m_graphicSkin;
        
        public GraphicLabel() {
            m_graphicSkin = new GraphicSkin(this);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>
        /// Replaces the base background painting entirely with the skin's chosen style.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
            if(pevent == null) {
                throw new System.ArgumentNullException("pevent");
            }

            m_graphicSkin.PaintBackground(pevent);
        }

        public GraphicSkinStyle GraphicStyle {
            get { return  m_graphicSkin.GraphicStyle;}
            set { m_graphicSkin.GraphicStyle = value;}
        }

        public void ClearGraphic(GraphicLocation location) {
            m_graphicSkin.ClearGraphic(location);
        }

        public void SetGraphic(GraphicLocation location, Image image) {
            m_graphicSkin.SetGraphic(location,image);
        }

        public void SetGraphic(GraphicLocation location, Image image, bool matchHeight) {
            m_graphicSkin.SetGraphic(location, image, matchHeight);
        }
    }

}
