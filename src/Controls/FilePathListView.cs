/*
 * A ListView that draws one chosen column as a file path shortened with an ellipsis in the middle,
 * and widens that column to fill the space the other columns leave. The control is owner drawn.
 * The item and sub-item draw handlers paint the path column themselves and let the default drawing
 * handle every other cell. ProcessColumnResizing runs when PathColumn is set and when the control
 * is resized. It sizes the other columns to their contents and gives the path column what is left.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Security.Permissions;
using Allemex.Drawing;
using Allemex.Utilities;
using Allemex.NativeMethods;

namespace Allemex.Controls
{
    public class FilePathListView : ListView
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Index of the column drawn and stretched as a path. Zero is the item's own text, and -1
        /// turns the resizing off.
        /// </summary>
        private int _pathColumn = 0;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// One static format is shared by all instances. Each constructor sets the same values on
        /// it: single-line text with the middle of a path replaced by an ellipsis.
        /// </summary>
        private static StringFormat _trimFormat = new StringFormat();

        public int PathColumn {
            get {
                return _pathColumn;
            }
            set {
                _pathColumn = value;
                // Re-fits the columns at once so a newly chosen path column takes the free width.
                ProcessColumnResizing();
            }
        }

        public FilePathListView()
        {
            InitializeComponent();
            _trimFormat.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;
            _trimFormat.Trimming = StringTrimming.EllipsisPath;
            OwnerDraw = true;
            this.DoubleBuffered = true;
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            ProcessColumnResizing();
            base.OnSizeChanged(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Column 0 is the item's main text, so this handler draws it only when that column
            // holds the path.
            if (_pathColumn == 0) {
                e.DrawBackground();
                using (Brush brush = new SolidBrush(this.ForeColor)) {
                    e.Graphics.DrawString(e.Item.Text, e.Item.Font, brush, e.Bounds, _trimFormat);
                }
            } else {
                e.DrawDefault = true;
            }
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // Every sub-item outside the path column keeps the standard drawing.
            if (_pathColumn == e.ColumnIndex) {
                e.DrawBackground();
                using (Brush brush = new SolidBrush(this.ForeColor)) {
                    e.Graphics.DrawString(e.SubItem.Text, e.Item.Font, brush, e.Bounds, _trimFormat);
                }
            } else {
                e.DrawDefault = true;
            }
            base.OnDrawSubItem(e);
        }

        private void ProcessColumnResizing()
        {
            // With the feature off, no columns yet, or an index past the last column, widths stay
            // untouched.
            if (_pathColumn == -1 || Columns.Count == 0 || Columns.Count <= _pathColumn)
                return;

            int nWidth = 0;

            for (int nNdx = 0; nNdx < Columns.Count; nNdx++) {
                ColumnHeader h = Columns[nNdx];
                if (nNdx != _pathColumn) {
                    // A width of -1 asks the list view to size the column to its contents. The
                    // value read back on the next line is summed.
                    h.Width = -1;
                    nWidth += h.Width;
                }
            }

            // With a client width of 500 and other columns of 120 and 80, the path column gets 500
            // - 28 - 200 = 272.
            Columns[_pathColumn].Width = this.ClientRectangle.Width - 28 - nWidth;
        }
    }
}
