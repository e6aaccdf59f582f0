using System.IO;

namespace Allemex.Controls
{
    /// <summary>
    /// The item ListViewImages builds for a file when no handler supplies one.
    /// </summary>
    public class ListViewImagesItem : IListViewImagesItem
    {
        private string _imageFileName;
        private PreviewListViewItemIconType _iconType;

        public string ImageName {
            // This is the name without its folder: "C:\pics\a.png" gives "a.png".
            get { return Path.GetFileName(_imageFileName); }
        }

        public string ImageFileName {
            get { return _imageFileName; }
        }

        public bool Selected {
            // An item built from a file is never selected or locked. Only IconType changes after
            // construction.
            get { return false; }
        }

        public bool Locked {
            get { return false; }
        }

        public PreviewListViewItemIconType IconType {
            get { return _iconType; }
            set { _iconType = value; }
        }

        public ListViewImagesItem(string fileName)
        {
            _imageFileName = fileName;
        }
    }
}
