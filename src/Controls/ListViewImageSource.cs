/*
 * Declares enums for list view images: where item images come from, a flags set of shell icon
 * states that can be combined with bitwise OR, and system image list sizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Drawing.Imaging;
using Allemex.NativeMethods;
namespace Allemex.Controls {
    public enum ListViewImageSource {
        FixedIndex,
        AutoLoadImages,
        SystemIcons
    }

    [Flags]
    public enum ShellIconStates {
        None = 0,
        ShellIconStateLinkOverlay = 0x8000,
        ShellIconStateSelected = 0x10000,
        ShellIconStateOpen = 0x000000002,
        ShellIconAddOverlays = 0x00000020,
    }
    public enum SystemImageListSize {
        LargeIcons = 0,
        SmallIcons = 1,
        ExtraLargeIcons = 2
    }
}
