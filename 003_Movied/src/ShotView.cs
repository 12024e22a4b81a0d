/*
 * Shows one item in a bottom-docked browser pane through a named template and can copy a cropped
 * screen capture of that pane as an image. ShowItem picks the template name, renders it, and
 * either writes the result to a per-instance file and navigates to it or loads it directly as
 * document text. A static list of all instances gives each one its own file index and lets
 * ResetCookies reach every pane. Every instance stays in that list for the life of the process.
 * Cookie resets requested while a pane is hidden are marked in Tag and carried out when it becomes
 * visible.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

class ShotView : Control
{
    DataItem dataItem;
    HtmlView htmlView;
    static ArrayList shotViews = new ArrayList();

    public EventCallback HideShotView;
    void HideShot()
    {
        Common.Callback(HideShotView);
    }

    public ShotView()
    {
        htmlView = new HtmlView("ShotView");
        htmlView.Dock = DockStyle.Fill;
        htmlView.Parent = this;
        htmlView.CallObject.CloseWindow += HideShot;
        Dock = DockStyle.Bottom;
        shotViews.Add(this);
    }

    public DataItem CurrentItem
    {
        set { htmlView.DataItem = dataItem = value; }
    }

    string shownName;

    public void RefreshItem(bool template)
    {
        string shownName = this.shownName;
        DataItem dataItem = this.dataItem;
        // Only a visible pane with an item re-renders, using the last template name; template true
        // reloads that template first.
        if (dataItem != null && Visible)
        {
            if (template)
                Templates.RefreshTemplate(shownName);
            ShowItem(dataItem, shownName);
        }
    }

    public bool CanShowItem(DataItem dataItem, bool second)
    {
        string shownName, shownItem;
        return CanShowItem(dataItem, second, out shownName, out shownItem);
    }

    public bool CanShowItem(DataItem dataItem, bool second,
        out string shownName, out string shownItem)
    {
        // The first choice uses only ViewName1; the second choice tries ViewName2 and then
        // ViewName3. When none applies, the name is null and GetShownItem decides the result.
        shownName = !second && dataItem.CanViewItem1 ? dataItem.ViewName1 :
            second && dataItem.CanViewItem2 ? dataItem.ViewName2 :
            second && dataItem.CanViewItem3 ? dataItem.ViewName3 : null;

        return !Common.IsEmpty(shownItem = Templates.GetShownItem(
            shownName, dataItem));
    }

    public void ShowItem(DataItem dataItem, bool second)
    {
        string shownName, shownItem;
        if (CanShowItem(dataItem, second, out shownName, out shownItem))
            ShowItem(dataItem, shownName, shownItem);
    }

    public void ShowItem(DataItem dataItem, string shownName)
    {
        ShowItem(dataItem, shownName,
            Templates.GetShownItem(shownName, dataItem));
    }

    public void ShowItem(DataItem dataItem, string shownName, string shownItem)
    {
        if (!Common.HaveEmpty(shownName, shownItem))
        {
            this.shownName = shownName;
            CurrentItem = dataItem;

            char kind = Common.From(shownName);
            // Output goes to a file when previews are written by setting, when the name contains
            // '3', or when its kind is neither 'F' nor 'V'; otherwise the text is loaded straight
            // into the browser.
            bool write = AppSettings.WritePreviews ||
                Common.HasIn(shownName, '3') || kind != 'F' && kind != 'V';
            if (write)
            {
                // The instance's position in shotViews is part of the path, so separate panes
                // write separate files.
                string shotPath = Templates.GetShownPath(shownName,
                    shotViews.IndexOf(this), 'y');
                Files.WriteLines(shotPath, shownItem);
                htmlView.DocumentPath = shotPath;
            }
            else
            {
                htmlView.DocumentText = shownItem;
            }
        }
    }

    public void StopItem()
    {
        if (dataItem != null)
        {
            CurrentItem = null;
            htmlView.DocumentText = "";
        }
    }

    public void CopyShotImage(bool save)
    {
        Size size = ClientSize;
        int height = size.Height, width = size.Width, x, y, c;

        // Only 'F' and 'V' kinds are captured; any other kind leaves the method without doing
        // anything.
        switch (Common.From(shownName))
        {
            case 'F': case 'V':
                Bitmap bitmap = new Bitmap(width, height,
                    PixelFormat.Format24bppRgb);
                Graphics gr = Graphics.FromImage(bitmap);
                gr.CopyFromScreen(PointToScreen(Point.Empty),
                    Point.Empty, size);
                gr.Dispose();

                int viewControls = AppSettings.ViewControls;
                int left = width, top = height,
                    bottom = height - viewControls, backBottom = 0;
                Color color = AppSettings.FindOutColor;

                #region left and right:

                // Finds the left border by scanning right along four rows at 1/5 to 4/5 of the
                // height above the control strip while pixels match FindOutColor, up to a quarter
                // of the width. The smallest run wins, and the right border is mirrored from it:
                // for width 400 and left 10, right = 389.
                for (c = 1; c < 5; c++)
                {
                    y = bottom / 5 * c;
                    for (x = 1; x < width / 4 &&
                        SameColor(bitmap, x, y, color); x++) ;
                    if (left > x)
                        left = x;
                }
                int right = width - left - 1;

                #endregion

                #region top and bottom:

                // Finds the top border the same way down four columns between left and right, up
                // to a quarter of the height.
                for (c = 1; c < 5; c++)
                {
                    x = left + (right - left) / 5 * c;
                    for (y = 1; y < height / 4 &&
                        SameColor(bitmap, x, y, color); y++) ;
                    if (top > y)
                        top = y;

                    if (AppSettings.FindOutBack)
                    {
                        x = width - AppSettings.FindOutRight;
                        if (x > right - 4)
                            x = right - 4;
                        x -= c * 2;

                        // Scans up from near the bottom at a column near FindOutRight, first past
                        // pixels that differ from the colour inside the control strip, then past
                        // matching pixels down to half the height. The lowest such row across the
                        // samples becomes backBottom.
                        for (y = height - 2; y > height - viewControls &&
                            !SameColor(bitmap, x, y, color); y--) ;

                        while (y > height / 2 &&
                            SameColor(bitmap, x, y, color))
                            --y;

                        if (backBottom < y)
                            backBottom = y;
                    }
                }

                #endregion

                // Example: with height 300, ViewControls 40 and top 8, bottom = 260 - 9 = 251, so
                // the crop is 243 pixels high unless backBottom is larger.
                bottom -= top + 1;
                if (AppSettings.FindOutBack && backBottom > bottom)
                    bottom = backBottom;

                Rectangle area = new Rectangle(left, top,
                    right - left, bottom - top);

                // The capture is cropped only when the area is non-empty and smaller than the full
                // bitmap; the uncropped bitmap is released.
                if (!Common.IsEmpty(area) && bitmap.Size != area.Size)
                {
                    Bitmap copy = bitmap.Clone(area, bitmap.PixelFormat);
                    bitmap.Dispose();
                    bitmap = copy;
                }

                Imaging.CopySaveImage(bitmap, dataItem,
                    Config.Current.ShotsFolderEx, "FShotCopied", save);

                break;
        }
    }

    static bool SameColor(Bitmap bitmap, int x, int y, Color color)
    {
        return Colors.Equals(bitmap.GetPixel(x, y), color);
    }

    public static void ResetCookies()
    {
        foreach (ShotView shotView in shotViews)
            shotView.ResetCookie(true);
    }

    /// <summary>
    /// Runs only with an item, and when a reset is asked for or one is still pending. A visible
    /// pane resets now and clears the mark; a hidden one sets Tag to "" so OnVisibleChanged
    /// performs the reset later.
    /// </summary>
    void ResetCookie(bool reset)
    {
        if (dataItem != null && (reset || Tag != null))
        {
            if (Visible)
            {
                htmlView.InvokeScript("ResetCookie", null);
                reset = false;
            }
            Tag = reset ? "" : null;
        }
    }

    protected override void OnVisibleChanged(EventArgs ea)
    {
        base.OnVisibleChanged(ea);
        if (Visible) ResetCookie(false);
    }
}
