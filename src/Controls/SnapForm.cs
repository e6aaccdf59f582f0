/*
 * A form that snaps to monitor edges and to the edges of listed forms while the user drags it. On
 * WM_ENTERSIZEMOVE it records where the cursor grabbed the form and, when desktop snapping is on,
 * reloads the monitor rectangles. On each WM_MOVING it rebuilds the proposed rectangle from the
 * cursor, then applies the first close monitor edge and then the first close form edge. It writes
 * the result back into the message. Holding Shift suspends snapping for that message. Forms is
 * read on every move.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Allemex.NativeMethods;

namespace Allemex.Controls {
    public class SnapForm : Form {
        private bool _snapDesktops = true;
        private bool _snapForms = true;
        /// <summary>
        /// Refilled on each WM_ENTERSIZEMOVE while desktop snapping is on, so monitor changes made
        /// mid-drag are seen only on the next drag.
        /// </summary>
        private readonly List<Win32.RECT> _monitorRects = new List<Win32.RECT>();
        private List<Form> _forms = new List<Form>();
        /// <summary>
        /// The cursor's offset from the form's top-left corner at the start of a drag; OnMoving
        /// uses it to keep the grab point under the cursor.
        /// </summary>
        private int _cursorX;
        private int _cursorY;
        private System.ComponentModel.IContainer components;

        public bool SnapDesktops {
            get { return _snapDesktops; }
            set { _snapDesktops = value; }
        }

        public bool SnapForms {
            get { return _snapForms; }
            set { _snapForms = value; }
        }

        public List<Form> Forms {
            get { return _forms; }
            set { _forms = value; }
        }

        public SnapForm() {
            InitializeComponent();
        }


        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m) {
            switch ((Win32.WM)m.Msg) {
                case Win32.WM.WM_MOVING: {

                        // LParam points to the proposed window rectangle. Writing a changed
                        // rectangle back there and setting a result of 1 tell Windows the
                        // rectangle was altered.
                        Win32.RECT rect = (Win32.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(Win32.RECT));

                        if(OnMoving(ref rect)) {
                            System.Runtime.InteropServices.Marshal.StructureToPtr(rect, m.LParam, false);
                            m.Result = new IntPtr(1);
                        }
                    }
                    break;

                case Win32.WM.WM_ENTERSIZEMOVE: {
                        OnEnterSizeMove();
                    }
                    break;
            }

            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer Generated Code

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // SnapForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "SnapForm";
            this.Text = "SnapForm";
            this.ResumeLayout(false);
        }

        #endregion

        #region Private Helper Functions

        private bool IsShiftKeyPressed() {
            // GetKeyState sets the high bit while the key is down, which makes the short result
            // negative.
            return User32.GetKeyState((int)System.Windows.Forms.Keys.ShiftKey) < 0;
        }

        /// <summary>
        /// Two edges count as close when they are less than the system caption height apart, so the
        /// snap distance follows the system metrics.
        /// </summary>
        private bool IsClose(int a, int b) {
            User32.NONCLIENTMETRICS metrics = Utilities.General.SystemNonClientMetrics;

            return (Math.Abs((a - b)) < metrics.iCaptionHeight);
        }

        private void OnEnterSizeMove() {
            _cursorX = Cursor.Position.X - Left;
            _cursorY = Cursor.Position.Y - Top;

            if(_snapDesktops) {
                _monitorRects.Clear();
                // The EnumMonitors callback appends each monitor's rectangle and returns true so
                // enumeration continues.
                User32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, EnumMonitors, IntPtr.Zero);
            }
        }

        private bool EnumMonitors(ref User32.MONITORINFO lParam1, IntPtr hdcMonitor, ref Win32.RECT lprcMonitor, IntPtr dwData) {
            _monitorRects.Add(lprcMonitor);
            return true;
        }

        private void OffsetRectangle(ref System.Drawing.Rectangle rectangle, int x, int y) {
            rectangle.X += x;
            rectangle.Y += y;
        }

        private void OffsetRectangle(ref Win32.RECT rectangle, int x, int y) {
            rectangle.left = rectangle.left + x;
            rectangle.right = rectangle.right + x;
            rectangle.top = rectangle.top + y;
            rectangle.bottom = rectangle.bottom + y;
        }

        /// <summary>
        /// Returns false to leave the rectangle as Windows proposed it; true means it was rebuilt
        /// and possibly snapped. Desktop snapping runs before form snapping, so a form edge can
        /// move the rectangle again after it has snapped to a monitor.
        /// </summary>
        private bool OnMoving(ref Win32.RECT rectangle) {
            if(_snapDesktops == false && _snapForms == false) {
                return false;
            }

            if(IsShiftKeyPressed()) {
                return false;
            }

            System.Drawing.Point pt = Cursor.Position;

            // Places the rectangle so the grab point stays under the cursor, which undoes any
            // earlier snap. For example, if the form was grabbed 40,10 in and the cursor is now at
            // 500,300, left becomes 460 and top 290, whatever Windows proposed.
            OffsetRectangle(ref rectangle, pt.X - (rectangle.left + _cursorX), pt.Y - (rectangle.top + _cursorY));

            if(_snapDesktops) {
                // Stops at the first monitor with a close edge. Each check applies one edge only,
                // so near a corner only one axis snaps per message.
                foreach(Win32.RECT compare in _monitorRects) {
                    if(ProcessRectangleInside(ref rectangle, compare)) {
                        break;
                    }
                }
            }

            if(_snapForms) {
                foreach(var compare in _forms) {
                    if(ProcessRectangleOutside(ref rectangle, compare.Bounds)) {
                        break;
                    }
                }
            }

            return true;
        }

        private bool ProcessRectangleInside(ref Win32.RECT rectangle, System.Drawing.Rectangle compareRect) {
            return ProcessRectangleInside(ref rectangle, Win32.RECT.FromRectangle(compareRect));
        }

        /// <summary>
        /// Aligns a matching edge so the rectangle sits inside compareRect. Edges are checked left,
        /// right, top, bottom, and only the first close one is applied. For example, with a caption
        /// height of 23 and a monitor left of 0, a window at left 15 moves to 0.
        /// </summary>
        private bool ProcessRectangleInside(ref Win32.RECT rectangle, Win32.RECT compareRect) {
            if(IsClose(rectangle.left, compareRect.left)) {
                OffsetRectangle(ref rectangle, (compareRect.left - rectangle.left), 0);
                return true;
            }

            if(IsClose(compareRect.right, rectangle.right)) {
                OffsetRectangle(ref rectangle, (compareRect.right - rectangle.right), 0);
                return true;
            }

            if(IsClose(rectangle.top, compareRect.top)) {
                OffsetRectangle(ref rectangle, 0, (compareRect.top - rectangle.top));
                return true;
            }

            if(IsClose(compareRect.bottom, rectangle.bottom)) {
                OffsetRectangle(ref rectangle, 0, (compareRect.bottom - rectangle.bottom));
                return true;
            }

            return false;
        }

        private bool ProcessRectangleOutside(ref Win32.RECT rectangle, System.Drawing.Rectangle compareRect) {
            return ProcessRectangleOutside(ref rectangle, Win32.RECT.FromRectangle(compareRect));
        }

        /// <summary>
        /// Aligns opposite edges so the rectangle rests against compareRect's outside: its left on
        /// the other's right, its right on the other's left, and likewise top against bottom. Only
        /// edge coordinates are compared, not overlap on the other axis.
        /// </summary>
        private bool ProcessRectangleOutside(ref Win32.RECT rectangle, Win32.RECT compareRect) {
            if(IsClose(rectangle.left, compareRect.right)) {
                OffsetRectangle(ref rectangle, compareRect.right - rectangle.left, 0);
                return true;
            }


            if(IsClose(compareRect.left, rectangle.right)) {
                OffsetRectangle(ref rectangle, compareRect.left - rectangle.right, 0);
                return true;
            }

            if(IsClose(rectangle.top, compareRect.bottom)) {
                OffsetRectangle(ref rectangle, 0, compareRect.bottom - rectangle.top);
                return true;
            }


            if(IsClose(compareRect.top, rectangle.bottom)) {
                OffsetRectangle(ref rectangle, 0, compareRect.top - rectangle.bottom);
                return true;
            }

            return false;
        }
        #endregion
    }
}
