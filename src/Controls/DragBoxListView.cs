/*
 * Turns a list view into one where dragging on empty space draws a rubber-band box that checks or
 * unchecks the items it crosses. Left button down and up are caught in WndProc before base
 * handling. A press that misses an item's icon and label captures the mouse and records the start
 * point, and the release erases the frame and clears the drag state. While captured, each mouse
 * move builds the box from the start point, clamps it to the client area, updates check states for
 * items entering or leaving it, and redraws an XOR frame. One flag records whether that frame is
 * on screen, and the draw, paint, move and release paths all share it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;

using Allemex.Utilities;
using Allemex.NativeMethods;

namespace Allemex.Controls
{

	public class DragBoxListView : PreviewListView
    {
        #region Public Fields
        /// <summary>
        /// When true, any item the box enters or leaves flips its check state; when false, entering
        /// checks an item and leaving unchecks it.
        /// </summary>
        public bool ToggleDragSelection
        {
            get { return m_toggleDragSelection; }
            set { m_toggleDragSelection = value; }
        }
        #endregion

        /// <summary>
        /// The drag box works through item check states, and the list is single-select with no
        /// selected image.
        /// </summary>
        public DragBoxListView() 
        {
            RenderSelectedImage = false;
            MultiSelect = false;
        }


        #region Protected Methods
        /// <summary>
        /// While a drag box is active, capture is taken again after base handling so the box keeps
        /// tracking outside the control. For the left button, WndProc's DoMouseUp has already
        /// cleared mouseCaptured, so this only matters for other buttons.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {		
            base.OnMouseUp (e);
            if (mouseCaptured)
            {
                Capture = true;
            }
        }

        /// <summary>
        /// Same as OnMouseUp: keeps capture while a drag is active so leaving the control does not
        /// stop tracking.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {	
            base.OnMouseLeave(e);
            if (mouseCaptured)
            {
                Capture = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mouseCaptured)
            {
                // Moves that report exactly the start point are ignored until the pointer has
                // moved once; after that every move counts, even a return to the start.
                if (!firstItemCaught)
                {
                    if ((e.X == m_originalMousePoint.X) && 
                        (e.Y == m_originalMousePoint.Y))
                    {
                        return;
                    }
                    firstItemCaught = true;
                }
                // Width and height are signed, so dragging up or left gives negative values. Only
                // the far edge is clamped to the client area: with start (50,40) and pointer x =
                // -10, the width is -60 and Right is -10, so the width becomes -50 and Right
                // becomes 0.
                Rectangle r = new Rectangle(m_originalMousePoint.X, m_originalMousePoint.Y,
                    e.X - m_originalMousePoint.X,
                    e.Y - m_originalMousePoint.Y);
                if (r.Right < 0)
                {
                    r.Width = -m_originalMousePoint.X;
                }
                else if (r.Right > ClientSize.Width)
                {
                    r.Width = ClientSize.Width - m_originalMousePoint.X;
                }
                if (r.Bottom < 0)
                {
                    r.Height = -m_originalMousePoint.Y;
                }
                else if (r.Bottom > ClientSize.Height)
                {
                    r.Height = ClientSize.Height - m_originalMousePoint.Y;
                }
                // This runs before m_lastDragRectangle is replaced, because HandleNewRectangle
                // compares the new box with the previous one.
                if (Items.Count > 0)
                {
                    HandleNewRectangle(r);
                }
                Rectangle old = m_lastDragRectangle;
                // Kept in screen coordinates because DrawReversibleFrame draws on the screen.
                m_lastDragRectangle = RectangleToScreen(r);
                // Drawing the same reversible frame twice restores the pixels, so the old frame is
                // erased by drawing it again. Pending paints are then flushed, so they cannot
                // overwrite the new frame afterwards.
                if (!old.IsEmpty && m_dragRectRendered)
                {
                    DrawDragRectangle(old);
                }
                Update();
                DrawDragRectangle(m_lastDragRectangle);
            }

            base.OnMouseMove(e);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message m)
		{
            // Listen for operating system messages.
            switch ((Win32.WM)m.Msg)
            {
                // Handled ahead of base.WndProc, so the drag state is set up or cleared before the
                // list view's own click handling and mouse events run.
                case Win32.WM.WM_LBUTTONUP:
                    DoMouseUp();
                break;
                case Win32.WM.WM_LBUTTONDOWN:
                    DoMouseDown(Win32.GetPoint(m.LParam));
                break;
            }

            // Pass message to default handler.
			base.WndProc (ref m);
		}

        protected override void OnPaint(PaintEventArgs e)
        {
            // A visible frame is drawn once more, which removes it and clears the flag before the
            // control repaints. The next move then draws a fresh frame instead of XOR-ing over
            // repainted pixels.
            if (m_dragRectRendered)
            {
                DrawDragRectangle(m_lastDragRectangle);
            }
            base.OnPaint(e);
        }
        #endregion

        #region Private Methods
        private void ToggleItemSelection(Point point)
        {
            for (int i = FirstItemIndex; i < Items.Count; ++i)
            {
                ListViewItem item = Items[i];
                if (item.Bounds.Contains(point))
                {
                    item.Checked = !item.Checked;
                    break;
                }
                if (point.Y > item.Bounds.Bottom)
                    break;
            }
        }

        private void DoMouseDown(Point point)
        {
            // An empty list never starts a drag box.
            if (Items.Count == 0)
            {
                return;
            }
            ListViewItem item = GetItemAt(point.X, point.Y);
            Rectangle rect;
            Rectangle labelRect;
            Rectangle iconAndLabel;
            // If the user clicks on the ListViewItem we won't start the drag
            // select rectangle tracker.
            if (item != null)
            {
                rect = GetItemRect(item.Index, ItemBoundsPortion.Icon);
                labelRect = GetItemRect(item.Index, ItemBoundsPortion.Label);
                iconAndLabel = Rectangle.Union(rect, labelRect);
                // A click on the item's icon or label goes to normal list view handling; a click
                // elsewhere in the item's row, or on empty space, starts a drag.
                if (iconAndLabel.Contains(point))
                {
                    return;
                }
            }
            else
            {
                rect = GetItemRect(0, ItemBoundsPortion.Icon);
                labelRect = GetItemRect(0, ItemBoundsPortion.Label);
                iconAndLabel = Rectangle.Union(rect, labelRect);
            }

            // The point from WM_LBUTTONDOWN is in client coordinates, which is what OnMouseMove
            // compares against.
            Capture = true;
            mouseCaptured = true;
            m_originalMousePoint = new Point(point.X, point.Y);
        }

        private void DoMouseUp()
        {
            // Nothing happens if no drag was started, for example when the press landed on an
            // item.
            if (mouseCaptured)
            {
                Capture = false;
                if (m_dragRectRendered)
                {
                    DrawDragRectangle(m_lastDragRectangle);
                }
                // Reset to Empty so the next drag's first move has no old frame to erase.
                m_lastDragRectangle = Rectangle.Empty;
                firstItemCaught = false;
                mouseCaptured = false;
            }
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand,Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        private void DrawDragRectangle(Rectangle rect)
        {
            ControlPaint.DrawReversibleFrame(rect, 
                ControlPaint.Dark(BackColor), 
                FrameStyle.Thick);
            // Each reversible draw either shows or hides the frame, so the flag flips on every
            // call.
            m_dragRectRendered = !m_dragRectRendered;
        }


        /// <summary>
        /// Converts the change between the previous box and the new one into check-state changes.
        /// r1 is the newly covered area (new minus old) and r2 the uncovered area (old minus new),
        /// and GetRegionScans splits each into rectangles. For example, with old (0,0,100,50) and
        /// new (0,0,100,80), r1 is (0,50,100,30) and r2 is empty. An item spanning y 60 to 70 then
        /// gets checked, while items already inside the old box are left alone.
        /// </summary>
        private void HandleNewRectangle(Rectangle newRectangle)
        {
            Rectangle oldRectangle = RectangleToClient(m_lastDragRectangle);

            oldRectangle = General.NormalizeRectangle(oldRectangle);
            Rectangle normalizedNew = General.NormalizeRectangle(newRectangle);

            Region r1 = new Region(normalizedNew);
            r1.Exclude(oldRectangle);
            Region r2 = new Region(oldRectangle);
            r2.Exclude(normalizedNew);

            Graphics g = CreateGraphics();

            RectangleF[] newScan = r1.GetRegionScans(g.Transform);
            RectangleF[] oldScan = r2.GetRegionScans(g.Transform);
            g.Dispose();
            r1.Dispose();
            r2.Dispose();

            Rectangle[] arrNew = null;
            Rectangle[] arrOld = null;

            if (newScan.Length > 0)
            {
                arrNew = new Rectangle[newScan.Length];
                for (int i = 0; i < newScan.Length; i++)
                {
                    arrNew[i] = Rectangle.Round(newScan[i]);
                }
            }
            if (oldScan.Length > 0)
            {
                arrOld = new Rectangle[oldScan.Length];
                for (int i = 0; i < oldScan.Length; i++)
                {
                    arrOld[i] = Rectangle.Round(oldScan[i]);
                }
            }
            foreach (ListViewItem item in Items)
            {
                // Items above the client area are skipped, and the loop stops at the first item
                // below it, which relies on items being laid out top to bottom in index order.
                Rectangle itemRect = GetItemRect(item.Index);
                if ((itemRect.Bottom < ClientRectangle.Top))
                {
                    continue;
                }
                if (itemRect.Top > ClientRectangle.Bottom)
                {
                    break;
                }

                bool selected = false;
                if (arrNew != null)
                {
                    foreach (Rectangle rect in arrNew)
                    {
                        // An item is checked only if it touches a newly covered strip and not the
                        // old box; otherwise it may be unchecked if it touches an uncovered strip
                        // and not the new box.
                        if (CompareOutside(itemRect, rect, oldRectangle))
                        {
                            ChangeItemSelection(item, true);
                            selected = true;
                            break;
                        }
                    }
                }
                if (!selected && arrOld != null)
                {
                    foreach (Rectangle rect in arrOld)
                    {
                        if (CompareOutside(itemRect, rect, normalizedNew))
                        {
                            ChangeItemSelection(item, false);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the item touches the changed strip but lies wholly outside the other box, so
        /// items that stay inside the box are not changed again.
        /// </summary>
        private static bool CompareOutside(Rectangle source, Rectangle previous, Rectangle next)
        {
            if (source.IntersectsWith(previous))
            {
                if (!source.IntersectsWith(next))
                {
                    return true;
                }
            }
            return false;
        }

        private void ChangeItemSelection(ListViewItem item, bool select)
        {
            // In toggle mode, entering and leaving both flip the check, so sweeping over an item
            // that was checked before the drag unchecks it.
            if (m_toggleDragSelection)
            {
                item.Checked = !item.Checked;
            }
            else
            {
                item.Checked = select;
            }
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// By default the drag box toggles check states.
        /// </summary>
        private bool m_toggleDragSelection = true;
        /// <summary>
        /// Set once the pointer first moves away from the start point during a drag.
        /// </summary>
        private bool firstItemCaught = false;
        private bool mouseCaptured = false;
        private Point		m_originalMousePoint;
        /// <summary>
        /// The last drawn box, in screen coordinates; Empty between drags.
        /// </summary>
        private Rectangle	m_lastDragRectangle;
        private bool m_dragRectRendered = false;
        #endregion
	}
}
