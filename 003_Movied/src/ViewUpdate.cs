/*
 * Sorts ListView rows by the type of the clicked column, shows or hides columns, and shows or
 * copies an item's picture card. LVComparer keeps the click state that the Column setter changes.
 * Its IComparer entry checks the column and breaks ties on subitem 3, then calls the typed
 * Compare, which also compares plain strings when no rows are given. LVColumn stores its
 * visibility in Tag. ItemImage places a card next to the mouse inside a layout control, or renders
 * it to a bitmap for Imaging.CopySaveImage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

internal class LVComparer : IComparer
{
    /// <summary>
    /// clicked counts repeat clicks on the same column, and doubleAsc flips on every second click.
    /// </summary>
    private int column, clicked;

    private bool doubleAsc;

    private ViewList listView;

    public bool Ascending, SortItems;

    public int Column
    {
        get
        {
            return column;
        }
        set
        {
            // A new column resets the order to ascending. A repeat click on a sortable column
            // flips Ascending. Trace: clicks 1, 2 and 3 give descending, ascending with doubleAsc
            // false, then descending.
            if (!ResetValues(value) && CanSort(value))
            {
                clicked++;
                Ascending = !Ascending;

                if ((clicked % 2) == 0)
                {
                    doubleAsc = !doubleAsc;
                }
            }
        }
    }

    public LVComparer(ViewList listView)
    {
        this.listView = listView;
        // The field starts at 0, so -1 always differs and forces a full reset.
        ResetValues(-1);
    }

    public bool ResetValues(int column)
    {
        if (this.column == column)
        {
            return false;
        }

        this.column = column;
        clicked = 0;
        doubleAsc = true;
        Ascending = true;
        // SortItems is false when the column has no item type, and then the IComparer entry leaves
        // order to Ascending alone.
        SortItems = CanSort(column);
        return true;
    }

    public bool CanSort(int column)
    {
        return !Common.IsEmpty(listView.GetItemType(column));
    }

    public int Compare(ListViewItem lvi_1, ListViewItem lvi_2, string item1, string item2,
    int column)
    {
        ViewList listView = this.listView;
        string subitemType = listView.GetItemType(column);

        bool isItem = lvi_1 != null && lvi_2 != null;
        DataItem dataItem1 = null, dataItem2 = null;

        if (isItem)
        {
            // Column -1 and "Tag" columns compare a non-string row Tag, or otherwise the Tag of
            // the first subitem; with neither comparable they are equal.
            if (column == -1 || subitemType == "Tag")
            {
                Object obj1 = lvi_1.Tag;

                if (obj1 is String == false)
                {
                    IComparable y = obj1 as IComparable;

                    if (y != null)
                    {
                        return y.CompareTo(lvi_2.Tag);
                    }
                }

                IComparable x = ViewList.SubItem(lvi_1, 0).Tag as IComparable;

                if (x != null)
                {
                    return x.CompareTo(ViewList.SubItem(lvi_2, 0).Tag);
                }
                else
                {
                    return 0;
                }
            }

            item1 = listView.GetItemText(lvi_1, column);
            item2 = listView.GetItemText(lvi_2, column);
            dataItem1 = ViewList.GetDataItem(lvi_1);
            dataItem2 = ViewList.GetDataItem(lvi_2);
        }

        bool empty1 = Common.IsEmpty(item1), empty2 = Common.IsEmpty(item2);

        //  null or empty first

        if (empty1 && !empty2)
        {
            return -1;
        }

        if (empty2 && !empty1)
        {
            return 1;
        }

        bool sameItems = (item1 == item2);
        bool columnDate = (subitemType == "Date");
        bool columnFrame = (subitemType == "Frame");
        bool columnAspect = (subitemType == "Aspect");
        bool columnFileName = (subitemType == "FullName");

        // Equal texts are a tie, except on row Date and Aspect columns, where further data decides
        // below.
        if (empty1 || (sameItems && (!isItem || (!columnDate && !columnAspect))))
        {
            return 0;
        }

        // With last-name sorting, odd click counts switch Frame to height only and FullName to the
        // title part.
        bool checkDoubleAsc = (isItem && AppSettings.SortByLastName && ((clicked % 2) != 0));

        item1 = item1.Trim();
        item2 = item2.Trim();
        string lastName1 = item1, titleName1 = item1, lastName2 = item2, titleName2 = item2;
        int width1 = 0, height1 = 0, width2 = 0, height2 = 0;

        if (isItem && (columnFrame || columnAspect))
        {
            VideoDataItem videoItem1 = (VideoDataItem)dataItem1;
            VideoDataItem videoItem2 = (VideoDataItem)dataItem2;

            width1 = videoItem1.FrameWidth;
            height1 = videoItem1.FrameHeight;
            width2 = videoItem2.FrameWidth;
            height2 = videoItem2.FrameHeight;
        }
        else if (columnFrame || columnFileName)
        {
            if (isItem)
            {
                // This changes the shared Ascending flag while sorting: ascending unless
                // SortDescending is set, then doubleAsc or the click flag.
                Ascending = (!AppSettings.SortDescending ||
                            (AppSettings.SortByLastName ? doubleAsc : Ascending));
            }

            if (columnFrame)
            {
                item1 = AppSettings.GetFrameString(item1);
                item2 = AppSettings.GetFrameString(item2);
            }

            InName.GetNameParts(item1, out lastName1, out titleName1, false);
            InName.GetNameParts(item2, out lastName2, out titleName2, false);
        }

        if (subitemType == "Time")
        {
            return Compare(item1, item2);
        }

        if (subitemType == "Int32")
        {
            uint u1 = Converters.ParseUInt32(item1);

            uint u2 = Converters.ParseUInt32(item2);
            return u1.CompareTo(u2);
        }

        if (subitemType == "Single")
        {
            return Converters.ParseSingle(item1).CompareTo(Converters.ParseSingle(item2));
        }

        if (columnDate)
        {
            if (sameItems)
            {
                // Equal dates fall back to the added flag or, when the next column holds a time,
                // to that time.
                int next = column + 1;

                if (listView.GetColumn(column).Name == "IsAddedDate")
                {
                    return ((FilmDataItem)dataItem1).IsAdded.CompareTo(((FilmDataItem)dataItem2).IsAdded);
                }
                else if (listView.GetItemType(next) == "Time")
                {
                    return Compare(listView.GetItemText(lvi_1, next), listView.GetItemText(lvi_2, next));
                }
                else // shouldn't happen
                {
                    return 0;
                }
            }

            return DateTime.Parse(item1).CompareTo(DateTime.Parse(item2));
        }

        if (columnFrame)
        {
            int n1, n2;

            if (isItem)
            {
                n1 = width1.CompareTo(width2);
                n2 = height1.CompareTo(height2);
            }
            else
            {
                // For plain strings, both frame parts are compared numerically. A part that is
                // zero or missing in item2 counts as equal.
                uint u1 = Converters.ParseUInt32(lastName2);
                uint u2 = Common.HasIn(item2, AppSettings.FrameSizeChar) ? Converters.ParseUInt32(titleName2) : 0;
                n1 = (u1 != 0) ? Converters.ParseUInt32(lastName1).CompareTo(u1) : 0;
                n2 = (u2 != 0) ? Converters.ParseUInt32(titleName1).CompareTo(u2) : 0;
            }

            if (!checkDoubleAsc && n1 != 0)
            {
                return n1;
            }

            return n2;
        }

        if (columnAspect)
        {
            double d1, d2;

            if (isItem)
            {
                // The aspect is width over height of each frame.
                d1 = ((double)width1) / height1;
                d2 = ((double)width2) / height2;
            }
            else
            {
                d1 = MediaFileItem.GetRatio(item1);
                d2 = MediaFileItem.GetRatio(item2);
            }

            return d1.CompareTo(d2);
        }

        if (columnFileName)
        {
            if (!checkDoubleAsc)
            {
                return string.Compare(item1, item2);
            }

            return string.Compare(titleName1, titleName2);
        }

        // Other text is compared after trimming spaces and quotes and after RemoveEndingThe for
        // this column.
        return string.Compare(listView.RemoveEndingThe(Common.TrimSpacesQuotes(item1), column),
                             listView.RemoveEndingThe(Common.TrimSpacesQuotes(item2), column));
    }

    private static int Compare(string item1, string item2)
    {
        return TimeSpan.Compare(Converters.ParseTime(item1), Converters.ParseTime(item2));
    }

    /// <summary>
    /// IComparer for ListViewItem objects
    /// </summary>

    public int Compare(object obj1, object obj2)
    {
        int result = 0;

        if (Object.ReferenceEquals(obj1, obj2))
        {
            return 0;
        }

        if (SortItems && obj1 != null && obj2 != null)
        {
            ListViewItem lvi1 = obj1 as ListViewItem;
            ListViewItem lvi2 = obj2 as ListViewItem;
            ListViewItem.ListViewSubItemCollection subItems1 = lvi1.SubItems;
            ListViewItem.ListViewSubItemCollection subItems2 = lvi2.SubItems;
            int n = Math.Min(subItems1.Count, subItems2.Count);

            if (n != 0)
            {
                // An out-of-range column goes through the Column setter, which resets the sort to
                // column 0.
                if (column >= n)
                {
                    Column = 0;
                }

                if (CanSort(column))
                {
                    result = Compare(lvi1, lvi2, null, null, column);

                    // Ties are broken by the comparable Tag of subitem 3 when the rows have more
                    // than three subitems.
                    if (result == 0 && n > 3)
                    {
                        obj1 = subItems1[3].Tag;

                        if (obj1 != null)
                        {
                            result = ((IComparable)obj1).CompareTo(subItems2[3].Tag);
                        }
                    }
                }
            }
        }

        // Descending order negates every result, including ties broken above.
        if (!Ascending)
        {
            return -result;
        }

        return result;
    }
}

internal class LVColumn : ColumnHeader
{
    public bool Visible
    {
        get
        {
            // A null Tag means visible. Hiding stores an empty string and zero width, and showing
            // restores width 60.
            return Tag == null;
        }

        set
        {
            Tag = value ? null : String.Empty;
            Width = value ? 60 : 0;
        }
    }

    public LVColumn(string name)
    {
        Name = name;
        ApplyLanguage();
    }

    public void ApplyLanguage()
    {
        string name = Name;
        // Names shorter than 4 characters are shown as they are; longer ones get a localised
        // header.
        Text = Common.IsEmpty(name) ? "" : (name.Length < 4) ? name :
        BaseStrings.SetItemPart(Strings.GetListHead(name));
    }
}

internal class ItemImage : Control
{
    public ItemImage(Control parent)
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint | ControlStyles. DoubleBuffer, true);
        TabStop = false;
        Parent = parent;
    }

    public void ShowItem(DataItem dataItem, Control layout, bool save, int width)
    {
        if (dataItem == null)
        {
            return;
        }

        Bitmap image = dataItem.Bitmap;

        if (image == null)
        {
            return;
        }

        // The card height is the image scaled to the given width plus 7 pixels and three lines of
        // the icon font.
        int height = Common.Scale(width, image.Height, image.Width) +
                            7 + Fonts.GetFont(layout == null ? "CopyIconFont" : "ShowIconFont", "Arial", 9f).Height * 3;
        Tag = dataItem;
        image.Dispose();

        // Without a layout, the card is only rendered off screen and copied or saved, never shown.
        if (layout == null)
        {
            DrawItem(null, width, height, save);
            return;
        }

        Rectangle r = layout.Bounds;
        int w = r.Width >> 1;
        Point pos = layout.PointToClient(MousePosition);

        // A card wider than half the layout is retried at half width less 8. The retry passes this
        // test, so recursion stops after one step. Example: layout 300, width 200 gives a retry at
        // 142.
        if (w < width + 8)
        {
            ShowItem(dataItem, layout, save, w - 8);
            return;
        }

        // The card goes in the horizontal half away from the mouse, and at the bottom when the
        // mouse is in the lower half.
        Bounds = new Rectangle(pos.X > w ? r.Left :  r.Right - width,
        pos.Y > (r.Height >> 1) ? r.Bottom - height : 0, width, height);
        Visible = true;
        BringToFront();
    }

    private void DrawItem(Graphics grfx, int width, int height, bool save)
    {
        DataItem dataItem = (DataItem)Tag;
        Bitmap b = null;
        bool copy = (grfx == null);

        // A null Graphics means copy mode: draw into a new 24-bit bitmap for Imaging.CopySaveImage
        // in the group's cards folder.
        if (copy)
        {
            grfx = Graphics.FromImage(b = new Bitmap(width, height,
                                                     System.Drawing.Imaging.PixelFormat.Format24bppRgb));
        }

        dataItem.DrawItem(grfx, Fonts.GetFont(copy ? "CopyIconFont" : "ShowIconFont", "Arial", 9f),
        new Rectangle(0, 0, width, height), true);

        if (copy)
        {
            Imaging.CopySaveImage(b, dataItem, Config.Current.GetCardsFolder(
              MainForm.GroupIndex(dataItem.GroupName)), "ImageCopied", save);
            grfx.Dispose();
        }
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        int width = Width, height = Height;

        DrawItem(ea.Graphics, width, height, false);

        // With CopyItemImage set and Caps Lock on, each paint also copies the card.
        if (AppSettings.CopyItemImage && Console.CapsLock)
        {
            DrawItem(null, width, height, false);
        }
    }

    /// <summary>
    /// Left empty because DrawItem paints the whole area, so no background erase runs first.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs ea)
    {
    }
}
