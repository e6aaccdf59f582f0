/*
 * Checks the image list views and their loader against folders of small PNG files written by
 * ImageFolder. ListViewImages is filled from folders, file arrays or single items, then checked
 * for labels, items supplied by the ItemFound handler, batched updates, image index rules,
 * removal, and background loading of each item's image. ImageLoader is checked on its own for the
 * order in which it loads. The remaining tests cover the drag box, the top item, the drag image,
 * the stretched path column, the selection highlight and the system image lists. Tests that read
 * the screen or wait for loading show the form first and pump messages through TestSupport.Pump
 * until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Allemex.Controls;
using Xunit;

namespace Allemex.Tests
{
    public class ListViewTests
    {
        /// <summary>
        /// Its Selected and Locked are always true and its ImageName is fixed. Added to a list, it
        /// is shown with LockedItemText and LockedImageIndex, and an ItemFound handler hands it
        /// back in place of the default item.
        /// </summary>
        private class LockedItem : IListViewImagesItem
        {
            public LockedItem(string fileName) { ImageFileName = fileName; }
            public string ImageName { get { return "custom"; } }
            public string ImageFileName { get; private set; }
            public bool Selected { get { return true; } }
            public bool Locked { get { return true; } }
            public PreviewListViewItemIconType IconType { get; set; }
        }

        /// <summary>
        /// A folder of small images a.png … and, with broken, a file named like an image that is not one.
        /// </summary>
        private static string ImageFolder(int count, bool broken)
        {
            string folder = TestSupport.NewFolder();
            for (int i = 0; i < count; i++)
            {
                // Image i is (40 + i) by 30 pixels in colour (40 × i, 80, 160): a is 40 wide in
                // (0, 80, 160), and b is 41 wide in (40, 80, 160). From i = 7 on, red passes 255
                // and Color.FromArgb throws, so count must stay at most 7.
                TestSupport.Filled(40 + i, 30, Color.FromArgb(40 * i, 80, 160)).Save(Path.Combine(folder, (char)('a' + i) + ".png"), ImageFormat.Png);
            }
            if (broken)
            {
                // z.png has an image name but text content, so loading it as an image is expected
                // to fail.
                File.WriteAllText(Path.Combine(folder, "z.png"), "not an image");
            }
            return folder;
        }

        /// <summary>
        /// Builds a ListViewImages docked in the form with a 32 by 32, 32-bit large image list, and
        /// shows the form before any items are loaded.
        /// </summary>
        private static ListViewImages NewList(Form form, ListViewImageSource source)
        {
            ListViewImages list = new ListViewImages();
            list.Dock = DockStyle.Fill;
            list.View = View.LargeIcon;
            list.ImageSource = source;
            list.LargeImageList = new ImageList();
            list.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
            list.LargeImageList.ImageSize = new Size(32, 32);
            form.Controls.Add(list);
            form.Show();
            return list;
        }

        private static string[] Labels(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        [Fact]
        public void LabelsFollowTheLabelStyle()
        {
            string folder = ImageFolder(2, false);
            using (Form form = new Form())
            {
                ListViewImages list = NewList(form, ListViewImageSource.FixedIndex);
                list.LoadImages(folder, "*.png", ListViewImages.LabelStyle.FileName);
                // Sorted before comparing, because the order in which the folder's files are
                // listed is not fixed.
                Assert.Equal(new[] { "a", "b" }, Labels(list).OrderBy(l => l));
                // Each pattern joined by | is matched, so a* and b* together give both files.
                list.LoadImages(folder, "a*|b*", ListViewImages.LabelStyle.FileNameWithExtension);
                Assert.Equal(new[] { "a.png", "b.png" }, Labels(list));
                list.LoadImages(folder, "a*", ListViewImages.LabelStyle.FullPath);
                Assert.Equal(new[] { Path.Combine(folder, "a.png") }, Labels(list));
                // Given only the folder, each file gets an empty label.
                list.LoadImages(folder);
                Assert.Equal(new[] { "", "" }, Labels(list));

                string[] files = { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") };
                list.LoadImages(files, new[] { "first", "second" });
                Assert.Equal(new[] { "first", "second" }, Labels(list));
                // CustomList without labels throws and leaves the list empty, with the earlier
                // items gone too.
                ArgumentException error = Assert.Throws<ArgumentException>(() => list.LoadImages(files, ListViewImages.LabelStyle.CustomList, true));
                Assert.StartsWith("Custom labels are required when the label style is CustomList.", error.Message);
                Assert.Empty(list.Items);
                // A folder that does not exist throws ArgumentException instead of loading
                // nothing.
                error = Assert.Throws<ArgumentException>(() => list.LoadImages(Path.Combine(folder, "missing")));
                Assert.StartsWith("The directory does not exist.", error.Message);
            }
        }

        [Fact]
        public void ItemFoundHandlerSuppliesTheItems()
        {
            string folder = ImageFolder(2, false);
            using (Form form = new Form())
            {
                ListViewImages list = NewList(form, ListViewImageSource.FixedIndex);
                // Setting Handled with an Item replaces the default item for a.png and checks it.
                // b.png is left to the list, which gives it a ListViewImagesItem.
                list.OnItemFound += (sender, e) =>
                {
                    if (e.FileName.EndsWith("a.png"))
                    {
                        e.Handled = true;
                        e.Item = new LockedItem(e.FileName);
                        e.Checked = true;
                    }
                };
                list.LoadImages(folder, "*.png", ListViewImages.LabelStyle.FileName);

                ListViewCacheItem a = list.Items.Cast<ListViewCacheItem>().Single(item => item.Text == "a");
                ListViewCacheItem b = list.Items.Cast<ListViewCacheItem>().Single(item => item.Text == "b");
                Assert.IsType<LockedItem>(a.Tag);
                Assert.True(a.Checked);
                Assert.IsType<ListViewImagesItem>(b.Tag);
                Assert.False(b.Checked);
                // UpdateCheckBoxes is expected to leave both check marks as they were: a checked,
                // b unchecked.
                list.UpdateCheckBoxes();
                Assert.False(b.Checked);
                Assert.True(a.Checked);
            }
        }

        [Fact]
        public void ItemsAreAddedBatchedUpdatedAndRemoved()
        {
            string folder = ImageFolder(3, false);
            string[] files = Directory.GetFiles(folder).OrderBy(f => f).ToArray();
            using (Form form = new Form())
            {
                ListViewImages list = NewList(form, ListViewImageSource.FixedIndex);
                // Five images give indexes 0 to 4 for the default, locked and clamping checks
                // below.
                for (int i = 0; i < 5; i++)
                {
                    list.LargeImageList.Images.Add(new Bitmap(32, 32));
                }
                list.DefaultImageIndex = 1;
                list.LockedImageIndex = 2;
                list.LockedItemText = "Locked";

                list.AddItem(new ListViewImagesItem(files[0]));
                // Between BeginUpdate and EndUpdate new items are held back. Only the first item
                // is in Items until EndUpdate adds the other two.
                list.BeginUpdate();
                list.AddItem(new ListViewImagesItem(files[1]));
                list.AddItem(new LockedItem(files[2]));
                Assert.Single(list.Items);
                list.EndUpdate();
                // The locked item shows LockedItemText and LockedImageIndex 2; the plain items use
                // DefaultImageIndex 1.
                Assert.Equal(new[] { "a.png", "b.png", "Locked" }, Labels(list));
                ListViewCacheItem locked = (ListViewCacheItem)list.Items[2];
                Assert.Equal(2, locked.ImageIndex);
                Assert.Equal(1, ((ListViewCacheItem)list.Items[0]).ImageIndex);

                ListViewCacheItem first = (ListViewCacheItem)list.Items[0];
                // An index below -1 is refused; one past the images is clamped to the last.
                Assert.Throws<ArgumentOutOfRangeException>(() => first.ImageIndex = -5);
                // 40 is past the last index, so it is clamped to 4, the highest of the five
                // images.
                first.ImageIndex = 40;
                Assert.Equal(4, first.ImageIndex);
                first.Text = "renamed";
                list.DefaultImageIndex = 4;
                // UpdateItem rebuilds the text from the file name, so renamed goes back to a.png.
                list.UpdateItem(first);
                Assert.Equal("a.png", first.Text);
                Assert.Equal(4, first.ImageIndex);
                // A serialized item comes back with its text and its cached index.
                using (MemoryStream stream = new MemoryStream())
                {
                    // A round trip through BinaryFormatter keeps both the text and the cached
                    // image index.
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, first);
                    stream.Position = 0;
                    ListViewCacheItem copy = (ListViewCacheItem)formatter.Deserialize(stream);
                    Assert.Equal("a.png", copy.Text);
                    Assert.Equal(4, copy.ImageIndex);
                }
                // A locked item does not stay checked: UpdateItem clears the check.
                locked.Checked = true;
                list.UpdateItem(locked);
                Assert.False(locked.Checked);

                list.RemoveItem(files[1]);
                Assert.Equal(new[] { "a.png", "Locked" }, Labels(list));
                // Removal matches the path with its exact case, so the upper-case path removes
                // nothing and both items remain.
                list.RemoveItem(files[1].ToUpperInvariant());
                Assert.Equal(2, list.Items.Count);

                list.BeginUpdate();
                list.AddItem(new ListViewImagesItem(files[1]));
                // ClearAll inside an update also drops the held-back item and resets
                // DefaultImageIndex to -1.
                list.ClearAll();
                list.EndUpdate();
                Assert.Empty(list.Items);
                Assert.Equal(-1, list.DefaultImageIndex);
            }
        }

        [Fact]
        public void BackgroundLoadCachesEachItemsImage()
        {
            string folder = ImageFolder(3, true);
            using (Form form = new Form())
            {
                ListViewImages list = NewList(form, ListViewImageSource.AutoLoadImages);
                // The red InvalidImage is expected to stand in for z.png, which cannot be loaded.
                list.InvalidImage = TestSupport.Filled(32, 32, Color.Red);
                list.LoadImages(folder, "*.png", ListViewImages.LabelStyle.FileName);

                List<ListViewCacheItem> items = list.Items.Cast<ListViewCacheItem>().ToList();
                // Pump returns true once loading has ended and every item has an image index.
                Assert.True(TestSupport.Pump(() => !list.ImagesLoading && items.All(item => item.ImageIndex >= 0)));
                // Three good images plus one slot for the invalid image make four.
                Assert.Equal(4, list.LargeImageList.Images.Count);
                int[] good = items.Where(item => item.Text != "z").Select(item => item.ImageIndex).OrderBy(i => i).ToArray();
                int invalid = items.Single(item => item.Text == "z").ImageIndex;
                Assert.Equal(3, good.Distinct().Count());
                Assert.DoesNotContain(invalid, good);
                // Every item's IconType is FileImage, z included.
                Assert.All(items, item => Assert.Equal(PreviewListViewItemIconType.FileImage, ((IListViewImagesItem)item.Tag).IconType));

                // An item marked for reload gets a new image slot.
                list.ReloadImage(items[0]);
                // Reloading puts the image in a new slot: slots 0 to 3 are in use, so the next
                // index is 4.
                Assert.True(TestSupport.Pump(() => !list.ImagesLoading && items[0].ImageIndex == 4));
                // The view draws each cached image at its item's icon.
                ListViewCacheItem b = items.Single(item => item.Text == "b");
                // b is expected in its file's colour (40, 80, 160), read from the screen at the
                // middle of its icon.
                Rectangle icon = list.GetItemRect(b.Index, ItemBoundsPortion.Icon);
                Assert.Equal(Color.FromArgb(40, 80, 160).ToArgb(), TestSupport.ScreenPixel(list, new Point(icon.Left + icon.Width / 2, icon.Top + icon.Height / 2)).ToArgb());
            }
        }

        [Fact]
        public void ImageLoaderWrapsAroundFromTheCurrentTop()
        {
            string folder = ImageFolder(5, false);
            // Item i carries index i and the i-th sorted file, a.png at 0 up to e.png at 4; a
            // sixth item points at a file that does not exist.
            List<ImageLoadItem> items = Directory.GetFiles(folder).OrderBy(f => f).Select((file, i) => new ImageLoadItem(i, file)).ToList();
            items.Add(new ImageLoadItem(5, Path.Combine(folder, "missing.png")));
            List<int> order = new List<int>();
            ManualResetEvent done = new ManualResetEvent(false);
            using (ImageLoader loader = new ImageLoader())
            {
                loader.ImageLoaded += (sender, e) =>
                {
                    order.Add(e.Item.Index);
                    // Moving CurrentTop to 3 after the first load makes the loader continue from 3
                    // to the end (3, 4, 5) and then wrap to 1 and 2. The expected order is
                    // therefore 0, 3, 4, 5, 1, 2.
                    if (order.Count == 1) loader.CurrentTop = 3;
                    // The event is raised for the missing file as well, so the sixth event marks
                    // the end; done lets the test wait up to ten seconds for it.
                    if (order.Count == 6) done.Set();
                };
                loader.LoadImages(items);
                Assert.True(done.WaitOne(10000));

                // A list that is loaded already ends at once.
                Assert.True(TestSupport.Pump(() => !loader.Loading));
                // Loading the five already loaded items again is expected to end within three
                // seconds.
                loader.LoadImages(items.Take(5).ToList());
                Assert.True(TestSupport.Pump(() => !loader.Loading, 3000));
            }
            // The missing file counts as done, but it is not marked loaded and gets no image.
            Assert.Equal(new[] { 0, 3, 4, 5, 1, 2 }, order);
            // Each loaded image is 32 by 32, although the files are 40 to 44 pixels wide.
            Assert.All(items.Take(5), item => Assert.Equal(new Size(32, 32), item.Image.Size));
            Assert.False(items[5].Loaded);
            Assert.Null(items[5].Image);
        }

        [Fact]
        public void DragBoxChecksTheItemsItCrosses()
        {
            using (Form form = new Form())
            {
                form.ClientSize = new Size(400, 300);
                DragBoxListView list = new DragBoxListView();
                list.Dock = DockStyle.Fill;
                list.View = View.LargeIcon;
                // CheckBoxes must be on for the drag box to check items.
                list.CheckBoxes = true;
                list.LargeImageList = new ImageList();
                list.LargeImageList.ImageSize = new Size(32, 32);
                form.Controls.Add(list);
                form.Show();
                for (int i = 0; i < 3; i++)
                {
                    list.AddItem(new ListViewImagesItem("/images/" + i + ".png"));
                }
                Application.DoEvents();
                // RenderSelectedImage is expected to be false by default in this view.
                Assert.False(list.RenderSelectedImage);

                Rectangle last = list.GetItemRect(2);
                // The press lands right of the last item at y = 250, on empty space. After a move
                // to (1, 1) and a release there, the box from the press point to the corner
                // crosses all three items, and each ends up checked.
                TestSupport.Send(list, 0x0201, new IntPtr(1), TestSupport.MakeLParam(last.Right + 5, 250));
                TestSupport.Send(list, 0x0200, new IntPtr(1), TestSupport.MakeLParam(1, 1));
                TestSupport.Send(list, 0x0202, IntPtr.Zero, TestSupport.MakeLParam(1, 1));

                Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.True(item.Checked));
            }
        }

        /// <summary>
        /// Lets a test start an item drag, as the ListView does on a mouse drag, and read the top item.
        /// </summary>
        private class OpenList : ListViewImages
        {
            /// <summary>
            /// Exposes FirstItemIndex to the test under another name.
            /// </summary>
            public int TopItemIndex { get { return FirstItemIndex; } }

            public void DragItem(ListViewItem item)
            {
                // Calls OnItemDrag directly, as the ListView does when a left-button item drag
                // starts.
                OnItemDrag(new ItemDragEventArgs(MouseButtons.Left, item));
            }
        }

        [Fact]
        public void TopItemIsFoundInTheListsOwnCoordinates()
        {
            using (Form form = new Form())
            {
                form.ClientSize = new Size(600, 340);
                OpenList list = new OpenList();
                // The list sits at (200, 40) inside the form, so its own coordinates differ from
                // the form's; the first item is still expected to be the top item.
                list.Bounds = new Rectangle(200, 40, 400, 300);
                list.View = View.LargeIcon;
                list.LargeImageList = new ImageList();
                list.LargeImageList.ImageSize = new Size(32, 32);
                form.Controls.Add(list);
                form.Show();
                for (int i = 0; i < 9; i++)
                {
                    list.AddItem(new ListViewImagesItem("/images/" + i + ".png"));
                }
                list.RecalculateTopItem();
                Assert.Equal(0, list.TopItemIndex);
            }
        }

        [Fact]
        public void DraggingACachedItemShowsItsImage()
        {
            using (Form form = new Form())
            {
                OpenList list = new OpenList();
                list.AllowDragDrop = true;
                list.DrawDragImage = true;
                list.LargeImageList = new ImageList();
                list.LargeImageList.Images.Add(new Bitmap(32, 32));
                list.DefaultImageIndex = 0;
                form.Controls.Add(list);
                form.Show();
                list.AddItem(new ListViewImagesItem("/images/a.png"));
                list.Items[0].Selected = true;

                // The drag image is kept only while the drag lasts. Another thread waits for it,
                // then queues the button release that ends the drag's message loop.
                FieldInfo dragImage = typeof(ListViewImages).GetField("m_imageListDrag", BindingFlags.NonPublic | BindingFlags.Instance);
                // shown is set by the other thread and read only after Join. The field read
                // through reflection holds the drag image only while a drag runs.
                bool shown = false;
                Thread release = new Thread(() =>
                {
                    // Waits up to five seconds for the drag image, then posts the release either
                    // way, so the drag's loop can end even if the image never appeared.
                    shown = SpinWait.SpinUntil(() => dragImage.GetValue(list) != null, 5000);
                    TestSupport.Post(list, 0x0202, IntPtr.Zero, IntPtr.Zero);
                });
                release.Start();
                // Blocks inside the drag until the posted release arrives.
                list.DragItem(list.Items[0]);
                release.Join();
                Assert.True(shown);
                // Once the drag has ended, the drag image is expected to be gone again.
                Assert.Null(dragImage.GetValue(list));
            }
        }

        [Fact]
        public void FilePathListViewStretchesThePathColumn()
        {
            using (Form form = new Form())
            {
                FilePathListView list = new FilePathListView();
                list.View = View.Details;
                list.Size = new Size(400, 200);
                list.Columns.Add("Name");
                list.Columns.Add("Path");
                list.Items.Add(new ListViewItem(new[] { "a.png", "/images/a.png" }));
                form.Controls.Add(list);
                form.Show();

                list.PathColumn = 1;
                // The path column takes the client width, less 28 pixels and the first column's
                // width, and is recomputed when the list is widened to 500.
                Assert.Equal(list.ClientRectangle.Width - 28 - list.Columns[0].Width, list.Columns[1].Width);
                list.Width = 500;
                Assert.Equal(list.ClientRectangle.Width - 28 - list.Columns[0].Width, list.Columns[1].Width);
            }
        }
    
        [Fact]
        public void PreviewListViewHighlightsASelectedImageUnlessTurnedOff()
        {
            using (Form form = new Form())
            {
                PreviewListView list = new PreviewListView();
                list.Dock = DockStyle.Fill;
                list.View = View.LargeIcon;
                list.LargeImageList = new ImageList();
                list.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
                list.LargeImageList.ImageSize = new Size(32, 32);
                list.LargeImageList.Images.Add(TestSupport.Filled(32, 32, Color.Lime));
                list.DefaultImageIndex = 0;
                form.Controls.Add(list);
                form.Show();
                list.AddItem(new ListViewImagesItem("/images/a.png"));
                Rectangle icon = list.GetItemRect(0, ItemBoundsPortion.Icon);
                Point middle = new Point(icon.Left + icon.Width / 2, icon.Top + icon.Height / 2);

                // Unselected, the icon's centre shows the lime image unchanged. Selected, it is
                // drawn with a highlight; with RenderSelectedImage off it is drawn unchanged
                // again.
                Assert.Equal(Color.Lime.ToArgb(), TestSupport.ScreenPixel(list, middle).ToArgb());
                list.Items[0].Selected = true;
                Assert.NotEqual(Color.Lime.ToArgb(), TestSupport.ScreenPixel(list, middle).ToArgb());
                list.RenderSelectedImage = false;
                Assert.Equal(Color.Lime.ToArgb(), TestSupport.ScreenPixel(list, middle).ToArgb());
            }
        }

        [Fact]
        public void SystemImageListsReachListAndTreeViews()
        {
            SystemImageList small = new SystemImageList(SystemImageListSize.SmallIcons);
            SystemImageList large = new SystemImageList(SystemImageListSize.LargeIcons);
            // The small and large lists are distinct system lists with different, nonzero handles.
            Assert.NotEqual(IntPtr.Zero, small.Handle);
            Assert.NotEqual(small.Handle, large.Handle);
            Assert.Equal(SystemImageListSize.SmallIcons, small.ImageListSize);
            using (ListView listView = new ListView())
            using (TreeView treeView = new TreeView())
            {
                SystemImageListHelper.SetListViewImageList(listView, small, false);
                SystemImageListHelper.SetTreeViewImageList(treeView, large, true);
                // A null image list is refused with ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => SystemImageListHelper.SetListViewImageList(listView, null, false));
            }
        }
    }
}
