using System;
using System.Windows.Forms;
using Allemex.NativeMethods;

namespace Allemex.Controls
{
	/// <summary>
	/// Helper class for using the <see cref="SystemImageList"/> class and it's instances.
	/// </summary>
	[CLSCompliant( false )]
	public static class SystemImageListHelper
	{
		/// <summary>
		/// Sets the image list for the specified <see cref="ListView"/>.
		/// </summary>
		/// <param name="listView">A <see cref="ListView"/> object instance.</param>
		/// <param name="imageList">A <see cref="SystemImageList"/> object instance.</param>
		/// <param name="forStateImages">Specifies whether the specified <see cref="SystemImageList"/> object
		/// is for <see cref="ListView"/> general client area icons, or for state icons
		/// (checkbox images, drag image, disabled icons, and the like).</param>
		public static void SetListViewImageList( ListView listView, SystemImageList imageList, bool forStateImages )
		{
			if ( listView == null )
			{
				throw new ArgumentNullException( "listView" );
			}
			else if ( imageList == null )
			{
				throw new ArgumentNullException( "imageList" );
			}
			else
			{
				// Zero is the normal (large icon) list slot, so a list of any size other than
				// small icons goes there. Reading Handle below creates the control's window if it
				// does not exist yet.
				IntPtr listViewImageSizeEnum = IntPtr.Zero;

				if ( imageList.ImageListSize == SystemImageListSize.SmallIcons )
				{
					listViewImageSizeEnum = new IntPtr( ( int )Win32.LVSIL.LVSIL_SMALL );
				}

				// Checked after the size, so state images always win: a small-icon list passed
				// with forStateImages true still goes to the state slot.
				if ( forStateImages )
				{
					listViewImageSizeEnum = new IntPtr( ( int )Win32.LVSIL.LVSIL_STATE );
				}

				//Impliment the setting of the listview image list by using SendMessage using the listviews hWnd
				//we supply LVSIL_STATE / LVSIL_SMALL as wparam, to specify if it's
				//listview icons / listview state icons. 
				//lparam is the image list which contains icons that will be set.
				Win32.SendMessage( listView.Handle, Win32.LVM.LVM_SETIMAGELIST, listViewImageSizeEnum, imageList.Handle );
			}
		}

		/// <summary>
		/// Sets the image list for the specified <see cref="TreeView"/>.
		/// </summary>
		/// <param name="treeView">A <see cref="TreeView"/> object instance.</param>
		/// <param name="imageList">A <see cref="SystemImageList"/> object instance.</param>
		/// <param name="forStateImages">Specifies whether the specified <see cref="SystemImageList"/> object
		/// is for <see cref="TreeView"/> general client area icons, or for state icons
		/// (checkbox images, drag image, disabled icons, and the like).</param>
		public static void SetTreeViewImageList( TreeView treeView, SystemImageList imageList, bool forStateImages )
		{
			if ( treeView == null )
			{
				throw new ArgumentNullException( "treeView" );
			}
			else if ( imageList == null )
			{
				throw new ArgumentNullException( "imageList" );
			}
			else
			{
				// Zero is the normal image list. The list's size is not consulted for tree views,
				// only whether it holds state images.
				IntPtr treeViewImageSizeEnum = IntPtr.Zero;				

				if ( forStateImages )
				{
					treeViewImageSizeEnum = new IntPtr( ( int )Win32.TVSIL.TVSIL_STATE );
				}

				//Implement the setting of the treeview image list by using SendMessage using the treeviews hWnd
				//we supply TVSIL_STATE or the normal image list as wparam, to specify if it's
				//treeview icons / treeview state icons. 
				//lparam is the image list which contains icons that will be set.
				Win32.SendMessage( treeView.Handle, Win32.TVM.TVM_SETIMAGELIST, treeViewImageSizeEnum, imageList.Handle );
			}
		}
	}
}
