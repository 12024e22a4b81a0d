using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Steps through the images of one item with the previous/next buttons and shows them in the photo
/// box, with the size in the info label. The images are read from tableName by their links in
/// linksName, which is the same table for covers and shots and a link table for photos.
/// </summary>
class PhotoManager
{
    private PhotoBox photo;
    private PrevNext prevNext;
    private Label infoText;
    private ArrayList imageIDs = new ArrayList();
    private int itemID, defaultID;
    private bool stretchImages, decrease;
    private int maxWidth, setWidth;

    public string tableName, linksName;

    public EventCallback NewImageIsShown;
    public EventCallback ImageIsReplaced;
    public EventCallback SetDefaultImage;
    public EventCallback NewImageBeAdded;
    public EventCallback NewImageIsAdded;

    public PhotoManager(PhotoBox photo, PrevNext prevNext, Label infoText, string imagesTable, string linksName)
    {
        this.photo = photo;
        this.prevNext = prevNext;
        this.infoText = infoText;
        this.tableName = imagesTable;
        this.linksName = linksName;
        prevNext.IndexChanged += ShowImage;
        photo.CommandClicked += Photo_Command;
    }

    private static VideoDatabase database
    {
        get { return Database.VDatabase; }
    }

    public int ImageID
    {
        get
        {
            int index = prevNext.SelectedIndex;
            return index >= 0 && index < imageIDs.Count ? (int)imageIDs[index] : 0;
        }
    }

    public bool StretchImages
    {
        set { stretchImages = value; }
    }

    public void SetStretchMode(bool decrease, int maxWidth, int setWidth)
    {
        this.decrease = decrease;
        this.maxWidth = maxWidth;
        this.setWidth = setWidth;
    }

    public void ResetImages(int itemID, int defaultID)
    {
        ResetImages(itemID, defaultID, null);
    }

    /// <summary>
    /// Shows the item's default image first when it is among its images, else the first one.
    /// </summary>
    public void ResetImages(int itemID, int defaultID, string title)
    {
        this.itemID = itemID;
        this.defaultID = defaultID;
        photo.imageName = title;
        imageIDs = itemID > 0 ? database.GetImageSets(linksName, itemID) : new ArrayList();
        SetImagesCount(imageIDs.IndexOf(defaultID));
    }

    public void ClearImages()
    {
        ResetImages(0, 0);
    }

    public void DefaultImage()
    {
        defaultID = ImageID;
        photo.isDefault = true;
    }

    public void ShowImageInfo(bool clear)
    {
        Image image = photo.Image;
        string info = null, tip = null;
        if (!clear && image != null)
        {
            info = string.Format("{0} x {1}", image.Width, image.Height);
            DateTime date = DateTime.MinValue;
            string text = null, place = null;
            // Photos carry their date, place and description.
            if (tableName == "Photos" && database.GetPhotoInfo(ImageID, ref date, ref text, ref place))
                tip = Common.NextSet(Common.AddNext(Common.ToShortDateString(date), place), text);
        }
        infoText.Text = info;
        Strings.SetToolTipText(infoText, tip);
    }

    private void SetImagesCount(int index)
    {
        prevNext.ItemsCount = imageIDs.Count;
        if (index > 0)
            prevNext.SelectedIndex = index;
    }

    private void ShowImage()
    {
        int imageID = ImageID;
        byte[] bytes;
        PhotoBox photo = this.photo;
        photo.Image = imageID != 0 ? database.GetImage(tableName, imageID, out bytes) : null;
        photo.imageID = imageID;
        photo.isDefault = imageID == defaultID;
        ShowImageInfo(false);
        Common.Callback(NewImageIsShown);
    }

    private void Photo_Command(string name)
    {
        VideoDatabase dB = database;
        int imageID = ImageID;
        if (name == "AddImage" || name == "ReplaceImage")
        {
            Common.Callback(NewImageBeAdded);
            PhotoBox photo = this.photo;
            Image image = photo.Image;
            byte[] bytes = photo.newBytes;
            // Stretching makes new bytes from the image; without it the file's bytes are kept.
            if (stretchImages)
                bytes = Imaging.GetBytes(bytes, ref image, maxWidth, setWidth, decrease, bytes == null);
            if (bytes == null)
                bytes = Imaging.ToBytes(image);
            VideoDatabase.ShowImageIsLarge = true;
            // A refused image gives way to the stored one again.
            if (name == "ReplaceImage")
            {
                bool replaced = dB.SetImage(tableName, imageID, bytes);
                ShowImage();
                if (replaced)
                    Common.Callback(ImageIsReplaced);
            }
            // Photos get their link from the page, covers and shots keep their owner in the row.
            else if ((imageID = dB.AddImage(tableName, tableName == linksName ? itemID : 0, bytes)) != 0)
            {
                // An image found again in the table is not listed twice.
                if (!imageIDs.Contains(imageID))
                    imageIDs.Add(imageID);
                SetImagesCount(imageIDs.IndexOf(imageID));
                Common.Callback(NewImageIsAdded);
            }
            else
                ShowImage();
        }
        else if (name == "DeleteImage")
        {
            if (tableName != linksName)
                dB.RemovePhoto(linksName, imageID, itemID);
            else
                dB.RemoveDataRow(tableName, imageID);
            dB.UpdateTable(linksName);
            dB.UpdateTable(tableName);
            imageIDs.Remove(imageID);
            SetImagesCount(0);
            // A deleted default gives way to the image shown now.
            if (imageID == defaultID)
                name = "SetDefault";
        }
        if (name == "SetDefault")
        {
            Common.Callback(SetDefaultImage);
            DefaultImage();
        }
    }
}
