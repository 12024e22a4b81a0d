/*
 * A floating control that draws a DataItem's frame and captions over a layout. It can also render
 * the same picture into a 24-bit bitmap, which Imaging.CopySaveImage copies or saves. ShowItem
 * stores the item in Tag, and DrawItem reads it from there, so ShowItem must be called before any
 * painting.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

    // The control for viewing the selected frame in the main form
    class DataItemImage : Control
    {
        public DataItemImage(Control parent)
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | 
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            TabStop = false;
            Parent = parent;
        }

        public void ShowItem(DataItem dataItem, Control layout, bool save, int width)
        {
            Bitmap image;
            // The bitmap is fetched only to measure its proportions and is disposed right away;
            // the drawing itself comes from dataItem.DrawItem.
            if (dataItem == null || (image = dataItem.Bitmap) == null)
            {
                return;
            }

            bool movie = layout == null;
            // The height is the width scaled by the image's proportions, plus 7, plus three lines
            // of the caption font.
            int height = Common.Scale(width, image.Height, image.Width) + 7 +
                Fonts.GetFont(movie ? "CopyIconFont" : "ShowIconFont", "Arial", 9f).Height * 3;

            Tag = dataItem;
            image.Dispose();

            // A null layout means copy only: the item is rendered offscreen and the control is not
            // shown.
            if (movie)
            {
                DrawItem(null, width, height, save);
                return;
            }
            Rectangle rect = layout.Bounds;
            int middle = rect.Width / 2;
            Point point = layout.PointToClient(MousePosition);

            if (middle < width + 8)
            {
                // Retries with half the layout width minus 8, which always fits on the second
                // call, so the recursion ends.
                ShowItem(dataItem, layout, save, middle - 8);
            }
            else
            {
                // Places the control on the half of the layout opposite the mouse, both
                // horizontally and vertically.
                Bounds = new Rectangle(point.X > middle ? rect.Left : rect.Right - width,
                    point.Y > rect.Height / 2 ? rect.Bottom - height : 0, width, height);
                Visible = true;
                BringToFront();
            }
        }

        protected override void OnPaint(PaintEventArgs ea)
        {
            int width = Width, height = Height;
            DrawItem(ea.Graphics, width, height, false);
            // On [CapsLock] the shown frame is also copied
            if (AppSettings.CopyItemImage && Console.CapsLock)
            {
                DrawItem(null, width, height, false);
            }
        }

        private void DrawItem(Graphics grfx, int width, int height, bool save)
        {
            DataItem dataItem = (DataItem)Tag;
            Bitmap image = null;
            // A null Graphics means draw into a new bitmap that is then copied or saved.
            bool copy = grfx == null;

            if (copy)
            {
                grfx = Graphics.FromImage(image = new Bitmap(width, height, PixelFormat.Format24bppRgb));
            }

            dataItem.DrawItem(grfx, Fonts.GetFont(copy ? "CopyIconFont" : "ShowIconFont", "Arial", 9f),
                new Rectangle(0, 0, width, height), true);

            if (copy)
            {
                Imaging.CopySaveImage(image, dataItem, Config.Current.GetCardsFolder(MainForm.GroupIndex(dataItem.GroupName)), "ImageCopied", save);
                grfx.Dispose();
            }
        }

        /// <summary>
        /// Left empty so that OnPaint alone paints the double-buffered surface.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs ea)
        {
        }
    }
