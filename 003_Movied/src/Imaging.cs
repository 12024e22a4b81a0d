/*
 * Handles images: reads and writes a title tag in image metadata, saves an item image as a JPEG
 * file or puts it on the clipboard, and converts between Image objects and JPEG bytes. It also
 * draws gradient images and shrinks images to a width. GetBytes links Stretch and ToBytes and
 * decides whether the re-encoded image replaces the old one. CopySaveImage disposes the image it
 * receives, so ownership passes to it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Text;
using System.Text;
using Microsoft.Win32;

internal static class Imaging
{
    #region Item Tag

    private static PropertyItem GetProperty(Image image, int itemID)
    {
        foreach (PropertyItem prop in image.PropertyItems)
        {
            if (prop.Id == itemID) { return prop; }
        }
        return null;
    }

    /// <summary>
    /// Type 2 writes ASCII ending in a zero byte; other types write UTF-16. ASCII text is refused
    /// with false when more than half its bytes are 63, the question mark the ASCII encoder puts
    /// for unmappable characters. For 10 characters plus the terminator the length is 11, so 6 such
    /// bytes refuse it.
    /// </summary>
    private static bool SetImageTag(Image image, string data, int itemID, short type)
    {
        PropertyItem property = null;
        bool ascii = type == 2; Encoding encoding = ascii ? Encoding.ASCII : Encoding.Unicode;
        int length = encoding.GetByteCount(data);
        if (ascii) { data = Common.ToInvariant(data); length++; }
        byte[] bytes = new byte[length];
        encoding.GetBytes(data, 0, data.Length, bytes, 0);
        if (ascii)
        {
            int count = 0;
            foreach (byte num in bytes) { if (num == 63) { count++; } }
            if (count > length / 2) { return false; }
        }
        property = GetProperty(image, itemID);
        // PropertyItem has no public constructor, so a new tag is created through reflection.
        if (property == null) { property = (PropertyItem)Activator.CreateInstance(typeof(PropertyItem), true); }
        property.Id = itemID; property.Len = length; property.Type = type; property.Value = bytes;
        // Mono's GDI+ (libgdiplus) takes no tags on an image made in memory: it is saved untitled.
        try { image.SetPropertyItem(property); } catch (NotSupportedException) { return false; }
        return true;
    }

    public static string GetImageTitle(Image image)
    {
        PropertyItem titleItem = GetProperty(image, 0x9C9B);
        if (titleItem != null)
        {
            return Encoding.Unicode.GetString(titleItem.Value);
        }
        titleItem = GetProperty(image, 0x320);
        if (titleItem == null) { titleItem = GetProperty(image, 0x10E); }
        if (titleItem == null) { return null; }
        // Reads the ASCII value without its last byte, which is the terminator SetImageTag adds.
        return Encoding.ASCII.GetString(titleItem.Value, 0, titleItem.Len - 1);
    }

    public static void SetImageTitle(Image image, string title, string other)
    {
        SetImageTag(image, title, 0x9C9B, 1);
        // When the title cannot be written as ASCII, other is written there instead.
        if (!SetImageTag(image, title, 0x320, 2)) { SetImageTag(image, other, 0x320, 2); }
    }
    #endregion

    #region Copy or Save Image

    public static void CopySaveImage(Image image, DataItem dataItem, string folder, string info, bool save)
    {
        string title = dataItem.CopyName;
        // && binds tighter than ||, so the image is saved when save is set, or when SaveItemImage
        // is on and Caps Lock is active.
        if (save || AppSettings.SaveItemImage && Console.CapsLock)
        {
            try
            {
                // In the saved file NextName is the title and CopyName the fallback; the clipboard
                // branch below swaps them.
                if (AppSettings.AddImageTitle) { SetImageTitle(image, dataItem.NextName, title); }
                string path = Path.Combine(Paths.TestForFolder(folder), Paths.GetValidName(title)) + ".jpg";
                image.Save(path, ImageFormat.Jpeg); Common.AskForSavedImage(path);
            }
            catch (Exception exc) { Common.ShowException(exc, true); }            
        }
        else
        {
            SetImageTitle(image, title, dataItem.NextName);
            Common.SetToClipboard(image);
            MainBase.ShowInfoItem(info, title);
        }
        // Disposed on every path, so the caller must not use the image afterwards.
        image.Dispose();
    }
    #endregion

    #region Convert Image<->Bytes

    public static Image ToImage(byte[] bytes)
    {
        if (Common.IsEmpty(bytes)) { return null; }
        MemoryStream stream = new MemoryStream(bytes);
        // The stream stays open on success because Image.FromStream needs it for the whole
        // lifetime of the image.
        try { return Image.FromStream(stream, true, true); }
        catch { stream.Dispose(); return null; }
    }

    public static byte[] ToBytes(Image image)
    {
        if (image == null) { return null; }
        MemoryStream stream = new MemoryStream();
        try
        {
            image.Save(stream, ImageFormat.Jpeg);
            return stream.ToArray();
        }
        catch { return null; } finally { stream.Dispose(); }
    }
    #endregion

    public static byte[] GetImage(int width, int height, Color colorF, Color colorS, LinearGradientMode mode)
    {
        Rectangle rect = new Rectangle(0, 0, width, height);
        Brush brush = new LinearGradientBrush(rect, colorF, colorS, mode);
        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        Graphics graph = Graphics.FromImage(bitmap);
        graph.FillRectangle(brush, rect);
        byte[] bytes = ToBytes(bitmap);
        bitmap.Dispose(); brush.Dispose(); graph.Dispose();
        return bytes;
    }

    public static byte[] GetBytes(byte[] oldBytes, ref Image theImage, int maxWidth, int setWidth, bool decrease, bool next)
    {
        if (theImage != null)
        {
            Image image;
            byte[] newBytes = ToBytes(image = Stretch(theImage, maxWidth, setWidth, decrease));
            if (!Common.IsEmpty(newBytes))
            {
                // New bytes replace the old ones when there are no old bytes, next is set, they
                // are more than 32 bytes smaller, or the source carries metadata that the redrawn
                // bitmap lacks. Old 10000 against new 9960 replaces; against 9980 the old bytes
                // stay.
                if (Common.IsEmpty(oldBytes) || next ||
                    oldBytes.Length - newBytes.Length > 32 || !Common.IsEmpty(theImage.PropertyItems))
                {
                    theImage.Dispose(); theImage = image;
                    return newBytes;
                }
            }
            image.Dispose();
        }
        return oldBytes;
    }

    public static Image Stretch(Image image, int maxWidth, int setWidth, bool decrease)
    {
        if (image == null) { return null; }
        int imageWidth = image.Width;
        // Resizes only when decrease is set and the width reaches maxWidth. Otherwise the original
        // width is kept and the image is simply redrawn as 24-bit RGB.
        if (!decrease || imageWidth < maxWidth) { setWidth = imageWidth; }
        int height = Common.Scale(setWidth, image.Height, imageWidth);
        Image newImage = new Bitmap(setWidth, height, PixelFormat.Format24bppRgb);
        Graphics graph = Graphics.FromImage(newImage);        
        graph.DrawImage(image, 0, 0, setWidth, height);
        graph.Dispose(); return newImage;
    }
}
