using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Allemex.Controls;

namespace Allemex.Example
{
    /// <summary>
    /// Example.exe [folder]: the folder's images as thumbnails beside a viewer of the selected one.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The folder is resolved before the current directory changes below, so a relative
            // argument still means a folder under the one the program was started in.
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Environment.CurrentDirectory);
            // App.config names example.log relative to the current folder: the program's own.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            SnapForm form = new SnapForm();
            form.Text = "Allemex example";
            form.ClientSize = new Size(800, 500);

            SingleImageView viewer = new SingleImageView();
            viewer.Dock = DockStyle.Fill;
            viewer.AllowGrabDragging = true;

            ListViewImages list = new ListViewImages();
            list.Dock = DockStyle.Left;
            list.Width = 320;
            list.View = View.LargeIcon;
            list.ImageSource = ListViewImageSource.AutoLoadImages;
            list.LargeImageList = new ImageList();
            list.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
            list.LargeImageList.ImageSize = new Size(32, 32);
            list.SelectedIndexChanged += delegate
            {
                // Moving the selection to another item first clears it, which raises this event
                // with nothing selected; the viewer then keeps its image.
                if (list.SelectedItems.Count == 0)
                {
                    return;
                }
                string file = ((IListViewImagesItem)list.SelectedItems[0].Tag).ImageFileName;
                Trace.WriteLine("Showing " + file);
                // The old image is disposed only after the new one is set. If decoding fails, the
                // viewer keeps showing the old image, so it must stay alive.
                Image previous = viewer.Image;
                try
                {
                    viewer.Image = Image.FromFile(file);
                }
                catch (OutOfMemoryException)
                {
                    // Image.FromFile throws this for a file it cannot decode.
                    Trace.WriteLine("Cannot show " + file);
                    return;
                }
                if (previous != null)
                {
                    previous.Dispose();
                }
            };

            // The viewer is added before the list so that its Fill docking takes what the
            // Left-docked list leaves. Added in the other order, the viewer would lie under the
            // list.
            form.Controls.Add(viewer);
            form.Controls.Add(list);
            form.Load += delegate
            {
                Trace.WriteLine("Loading images from " + folder);
                list.LoadImages(folder, "*.png|*.jpg|*.bmp|*.gif", ListViewImages.LabelStyle.FileName);
            };

            Application.Run(form);
        }
    }
}
