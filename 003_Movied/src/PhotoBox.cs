using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The photo or cover box of the card pages and dialogs. An editable box takes a new image from a
/// file, the clipboard or a dropped file and keeps it as new until its menu adds or replaces it;
/// those commands go to the PhotoManager.
/// </summary>
class PhotoBox : Control
{
    private Image image;
    private float sized;
    private string initialFolder, saveFolder;
    private bool canEditInfo, canDelete, canAdd;

    // Set by the PhotoManager: the stored image shown, whether it is the default, its save name.
    internal int imageID;
    internal bool isDefault;
    internal string imageName;
    // The image came from outside and is not stored yet; the file bytes when it came from a file.
    internal bool isNew;
    internal byte[] newBytes;
    internal NamedCallback CommandClicked;

    public EventCallback NewImageSet;
    public EventCallback EditInfoSet;

    public PhotoBox(bool canEdit)
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        TabStop = false;
        canAdd = canDelete = canEdit;
        if (canEdit)
        {
            AllowDrop = true;
            ContextMenuEx menu = new ContextMenuEx();
            menu.Popup += Menu_Popup;
            EventHandler onClick = Menu_Click;
            foreach (string name in new string[] { "LoadImage", "PasteImage", "AddImage", "ReplaceImage",
                "DeleteImage", "SetDefault", "EditInfo", "SaveImage" })
                menu.Add("PhotoMenu." + name, onClick);
            ContextMenu = menu;
        }
    }

    public Image Image
    {
        get { return image; }
        set
        {
            image = value;
            isNew = false;
            newBytes = null;
            Invalidate();
        }
    }

    public float Sized
    {
        // The height to width ratio of the shown frame; zero keeps the image's own.
        set { sized = value; Invalidate(); }
    }

    public string InitialFolder
    {
        get { return initialFolder; }
        set { initialFolder = value; }
    }

    public string SaveImageFolder
    {
        set { saveFolder = value; }
    }

    public bool CanEditInfo
    {
        set { canEditInfo = value; }
    }

    public bool CanDeleteIt
    {
        set { canDelete = value; }
    }

    public bool CanAddImage
    {
        set { canAdd = value; }
    }

    private void Menu_Popup(object sender, EventArgs ea)
    {
        bool stored = imageID != 0 && !isNew;
        IEnumerator items = MenuItemEx.GetEnumerator(sender);
        while (items.MoveNext())
        {
            MenuItem item = (MenuItem)items.Current; string tag = Strings.LastName(item);
            // A new image is added or replaces the stored one; the other commands need a stored one.
            item.Enabled = tag == "LoadImage" || tag == "PasteImage" ? canAdd :
                tag == "AddImage" ? canAdd && isNew :
                tag == "ReplaceImage" ? canAdd && isNew && imageID != 0 :
                tag == "DeleteImage" ? canDelete && stored :
                tag == "SetDefault" ? canAdd && stored && !isDefault :
                tag == "EditInfo" ? canEditInfo && stored : image != null;
        }
    }

    private void Menu_Click(object sender, EventArgs ea)
    {
        string tag = Strings.LastName((MenuItem)sender);
        if (tag == "LoadImage")
            LoadImage(MainBase.GetOpenFilePath(ref Config.Current.ImageFilterIndex, ref initialFolder));
        else if (tag == "PasteImage")
            SetNewImage(Common.ImageFromClipboard(), null);
        else if (tag == "EditInfo")
            Common.Callback(EditInfoSet);
        else if (tag == "SaveImage")
        {
            string path = MainBase.GetSaveFilePath(Database.GetImagePath(saveFolder,
                Common.IfEmpty(imageName, "Image")), Config.Current.ImageFilterIndex);
            if (path != null)
                image.Save(path, ImageFormat.Jpeg);
        }
        else
            Common.Callback(CommandClicked, tag);
    }

    private void LoadImage(string path)
    {
        if (path != null)
        {
            byte[] bytes = Files.ReadFile(path);
            Image image = Imaging.ToImage(bytes);
            if (image != null)
            {
                initialFolder = Path.GetDirectoryName(path);
                SetNewImage(image, bytes);
            }
        }
    }

    private void SetNewImage(Image image, byte[] bytes)
    {
        if (image != null)
        {
            Image = image;
            isNew = true;
            newBytes = bytes;
            Common.Callback(NewImageSet);
        }
    }

    protected override void OnDragEnter(DragEventArgs ea)
    {
        base.OnDragEnter(ea);
        ea.Effect = canAdd && Local.DroppedImagePath(ea) != null ? DragDropEffects.Copy : DragDropEffects.None;
    }

    protected override void OnDragDrop(DragEventArgs ea)
    {
        base.OnDragDrop(ea);
        if (canAdd)
            LoadImage(Local.DroppedImagePath(ea));
    }

    protected override void OnPaint(PaintEventArgs ea)
    {
        base.OnPaint(ea);
        Image image = this.image;
        if (image != null)
        {
            // The image fills the box at its ratio, centred; a 300x400 box shows a 200x280 cover
            // at 1.4 as 286x400.
            Size size = ClientSize;
            float ratio = sized != 0f ? sized : (float)image.Height / image.Width;
            int width = size.Width, height = Convert.ToInt32(width * ratio);
            if (height > size.Height)
            {
                height = size.Height;
                width = Convert.ToInt32(height / ratio);
            }
            ea.Graphics.DrawImage(image, (size.Width - width) / 2, (size.Height - height) / 2, width, height);
        }
    }
}
