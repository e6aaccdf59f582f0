using System.Reflection;

namespace Allemex.Controls {
    [Obfuscation(Exclude = true)]
    public enum PreviewListViewItemIconType {
        /// <summary>
        /// Undefined is 0, so it is the default of an unset IconType and is distinct from None.
        /// </summary>
        Undefined,

        None,

        /// <summary>
        /// This is from the SmallIcons (GetIconIndex())
        /// </summary>
        SystemIcons,

        /// <summary>
        /// From a file on the drive.
        /// </summary>
        FileImage
    }

    /// <summary>
    /// Every member is read-only except IconType, which the consumer may assign.
    /// </summary>
    public interface IListViewImagesItem {
        string ImageName { get; }
        string ImageFileName { get; }
        bool Selected { get; }
        bool Locked { get; }
        PreviewListViewItemIconType IconType { get; set; }

    }
}
