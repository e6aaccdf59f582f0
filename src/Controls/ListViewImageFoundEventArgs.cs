using System;

namespace Allemex.Controls
{
    /// <summary>
    /// Raised by ListViewImages for each file it lists. A handler that sets Handled and Item
    /// supplies the item, and Checked sets the list item's check box.
    /// </summary>
    public class ListViewImageFoundEventArgs : EventArgs
    {
        private string _fileName;
        private bool _handled;
        private IListViewImagesItem _item;
        private bool _checked;

        public string FileName {
            get { return _fileName; }
        }

        public bool Handled {
            get { return _handled; }
            set { _handled = value; }
        }

        public IListViewImagesItem Item {
            get { return _item; }
            set { _item = value; }
        }

        public bool Checked {
            get { return _checked; }
            set { _checked = value; }
        }

        public ListViewImageFoundEventArgs(string fileName)
        {
            _fileName = fileName;
        }
    }
}
