/*
 * Builds and runs the "NSData" options page, whose four tabs hold format strings, menu and
 * gradient levels, timing and image-size limits, and a texture choice. CreateControls must run
 * first, since it assigns every field. SetOptions then fills the controls from AppSettings and
 * AppConfig. GetOptions reads every control into locals, writes them back and returns true. The
 * texture combo is handled separately by SetInVisible and GetInVisible, which share the recorded
 * blackMode, while ChangeNext and ChangeLast toggle paired rows on the InfoPlus and LastPlus tabs.
 */
using System.Drawing;
using System.Windows.Forms;

////////////
//
// WebSetPage class
//
////////////

class WebSetPage: OptionPage
{
    /// <summary>
    /// Format strings for file sizes and ratings, placed side by side on InfoPlus through
    /// TwoControls.
    /// </summary>
    InputItem    sizeFormat, ratingsFormat;
    /// <summary>
    /// Dark and light menu levels, entered as pairs on the PlusPlus tab.
    /// </summary>
    UpDnItem     menuBlack, grayBlack, plusBlack;
    UpDnItem     menuLight, grayLight, plusLight;
    UpDnItem     lightGrad, blackGrad;
    UpDnItem     lightness, menuItems;

    InputItem    endingFormat, secondFormat;
    InputItem    sizeSuffix;

    InputItem    emptyStart;
    /// <summary>
    /// Temporary and history spans; the history span runs 1000 to 9900.
    /// </summary>
    UpDnItem     tempSpan, histSpan;

    InputItem    imagePart, checksPlus, copyItems;
    InputItem    separator, frameSize;
    UpDnItem     forButton, maxInPlus;
    UpDnItem     rMaxRate, qMaxRate;

    UpDnItem     imageFile, bestWidth;
    InputItem    fileParts, filmParts, partsHtml, dontDisks;

    ComboItem    textures;
    UpDnItem     imageSize, imageCopy;
    UpDnItem     helpDelay, imageTime;

    /// <summary>
    /// Rows kept so ChangeNext pairs set_12 with set_14 and set_13 with set_15, and ChangeLast
    /// pairs set_41 with set_42.
    /// </summary>
    Control      set_12, set_13, set_14, set_15;
    Control      set_41, set_42;

    public WebSetPage(): base("NSData") { }

    public override void CreateControls()
    {
        //
        // Label Widths
        //
        bool large = Program.LargeFonts;
        int[] widths = labelWidths;
        // Only columns 2 and 3 are set here, to 110, or 120 with large fonts; columns 0 and 1 keep
        // whatever labelWidths already holds.
        widths[2] = widths[3] = large ? 120 : 110;

        //
        // Tab Headers (use Positions as Offsets)
        //
        CreateControls(new Size(0, -4), GB_MIPL, "MainInfo", "InfoPlus", "PlusPlus", "LastPlus");
        {
            //
            // Controls
            //
            int setup = itemsStep; ItemsPage.ForLineLayout();

            // PlusPlus
            NewInGroup(2);
            // Groups are built in the order 2, 3, 0, 1. The two up-down tabs use the line layout
            // with the step saved in setup, and MainInfo and InfoPlus come after the switch to
            // NotLineLayout.
            AddUpDnItem(out menuLight, "MenuLight", out menuBlack, "MenuBlack");
            AddUpDnItem(out lightGrad, "LightGrad", out blackGrad, "BlackGrad");
            AddUpDnItem(out grayLight, "GrayLight", out grayBlack, "GrayBlack");
            AddUpDnItem(out plusLight, "PlusLight", out plusBlack, "PlusBlack");
            AddUpDnItem(out lightness, "LightMenu", out menuItems, "MenuItems");

            // LastPlus
            NewInGroup(3);
            AddUpDnItem(out tempSpan,  "TempSpan", out histSpan,  "HistSpan");
            AddUpDnItem(out rMaxRate,  "MaxRating", out qMaxRate, "MaxQuality");
            AddUpDnItem(out maxInPlus, "MaxInPlus", out forButton, "MaxButton");
            AddUpDnItem(out imageFile, "ImageFile", out bestWidth, "BestWidth");
            // set_41 is added after GetThisTop and set_42 after SetThisTop; set_42 starts hidden
            // and ChangeLast toggles the two.
            GetThisTop();
            set_41 = AddUpDnItem(out imageCopy, "ImageCopy" , out imageSize, "ImageSize");
            SetThisTop();
            set_42 = AddUpDnItem(out helpDelay, "HelpDelay" , out imageTime, "ImageTime");
            set_42.Visible = false;
            SetImageBox("LastOther", "Yellow", true, 3);

            // MainInfo
            itemsStep = setup - (Program.LargeFonts ? 1 : 3); ItemsPage.NotLineLayout();
            // The step was lowered from setup by 3, or by only 1 with large fonts, before this
            // group; the original setup value still goes to each TwoControls.
            NewInGroup(0);
            AddTextItem(out checksPlus, "ChecksPlus" , false, out imagePart, "ImagePart", false);
            AddTextItem(out separator,  "Separator"  , true, out  frameSize, "FrameSize", false);
            // copyItems and textures share one line through TwoControls, which receives the saved
            // setup step.
            AddLineItem(new TwoControls(copyItems = new InputItem("ListCopy", true), textures = new ComboItem("Textures"), setup));
            // Clicking the texture label runs Textures_LabelClicked, and the added checkbox holds
            // the value stored as BackTexture.
            textures.LabelCommand += Textures_LabelClicked;
            textures.AddCheckBox("Textured");
            SetImageBox("BlackMode", "Yellow");

            // InfoPlus
            NewInGroup(1);
            AddLineItem(new TwoControls(sizeFormat = new InputItem("FileSize"), ratingsFormat = new InputItem("Ratings"), setup));
            GetThisTop();
            set_12 = AddTextItem(out sizeSuffix, "SizeSuffix" , false, out secondFormat, "SecondName", true);
            set_13 = AddTextItem(out emptyStart, "EmptyStart" , false, out endingFormat, "EndingThe", true);
            SetThisTop();
            set_14 = AddTextItem(out partsHtml, "PartsHtml" , false, out dontDisks , "DontDisks"  , true);
            set_15 = AddTextItem(out fileParts, "FileParts" , false, out filmParts , "FilmParts"  , false);
            // Called once during creation, so the InfoPlus pairs start in the state that one
            // toggle gives, instead of being hidden with Visible as set_42 is.
            ChangeNext();
            SetImageBox("SetValues", "Yellow", true, 2);

            //
            // SetMinMax()
            //
            menuItems.SetMinMax(0  , 40);
            // Menu offsets range from -90 to 90 and gradients from -95 to 95; because BlackGrad is
            // shown negated, the symmetric range also bounds the stored value.
            menuLight.SetValues(-90, 90);
            menuBlack.SetValues(-90, 90);
            lightGrad.SetValues(-95, 95);
            blackGrad.SetValues(-95, 95);
            grayLight.SetValues(10  , 90);
            plusLight.SetValues(10  , 90);
            grayBlack.SetValues(10  , 90);
            plusBlack.SetValues(10  , 90);
            lightness.SetValues(60 , 180);
            // Spans and limits here use SetMinMax: the temporary span runs 3 to 10, and maximum
            // rating and quality run 3 to 100.
            tempSpan.SetMinMax(3, 10);
            rMaxRate.SetMinMax(3 , 100);
            qMaxRate.SetMinMax(3 , 100);
            maxInPlus.SetValues(30 , 90);
            forButton.SetValues(80, 300);
            bestWidth.SetValues(260 , 990);
            imageSize.SetValues(108, 608);
            imageCopy.SetValues(108, 908);
            histSpan.SetValues(1000, 9900);
            imageTime.SetValues(3000, 9900);
            imageFile.SetValues(64, 1024, 16);
            helpDelay.SetValues(500, 1000, 100);
        }
    }

    /// <summary>
    /// Opens the folder of the texture named in the combo only when Common.Both holds; otherwise
    /// nothing happens.
    /// </summary>
    private void Textures_LabelClicked(object state)
    {
        // Independent
        if (Common.Both)
            Program.OpenFolder(Textures.GetTextures(false).GetFolderPath(textures.Text));
        return;
    }

    /// <summary>
    /// Fills all controls from stored values. BlackGrad is shown with its sign flipped, so a stored
    /// 20 appears as -20, and GetOptions flips it back.
    /// </summary>
    public override void SetOptions()
    {
        // MainInfo
        tempSpan.Value = AppSettings.TemporarySpan;
        histSpan.Value = AppSettings.InHistorySpan;
        (rMaxRate.Value, qMaxRate.Value) = (AppSettings.MaximumRating, AppSettings.MaximumQuality);
        (maxInPlus.Value, forButton.Value) = (AppSettings.MaxInTipsPlus, AppConfig.MaxButtonWidth);
        (bestWidth.Value, imageSize.Value) = (AppSettings.BestPaneWidth, AppSettings.ShowImageSize);
        (imageCopy.Value, imageTime.Value) = (AppSettings.CopyImageSize, AppSettings.ShowImageTime);
        (helpDelay.Value, imageFile.Value) = (AppSettings.ItemHelpDelay, AppSettings.MaxImageSize);
        (menuBlack.Value, menuLight.Value) = (AppConfig.MenuBlack, AppConfig.MenuLight);
        (lightGrad.Value, blackGrad.Value) = (AppConfig.LightGrad, -AppConfig.BlackGrad);
        (grayBlack.Value, grayLight.Value) = (AppConfig.GrayInBlack, AppConfig.GrayInLight);
        (plusBlack.Value, plusLight.Value) = (AppConfig.BrightBlack, AppConfig.BrightLight);
        (lightness.Value, menuItems.Value) = (AppConfig.Brightness, AppConfig.ItemHeight);
        (partsHtml.Text , dontDisks.Text ) = (AppSettings.HeadersHtml, AppConfig.DontOpenDisks);
        (fileParts.Text, filmParts.Text, sizeSuffix.Text, emptyStart.Text) = (AppSettings.DontShowParts, AppSettings.PrefixByNames, AppSettings.SizeSuffixes, AppSettings.TheEmptyStart);
        (sizeFormat.Text, endingFormat.Text, secondFormat.Text, ratingsFormat.Text) = (AppSettings.FileSizeFormat, AppSettings.ShowEndingThe, AppSettings.SecondAtFirst, AppSettings.RatingFormat);
        (checksPlus.Text, copyItems.Text, separator.Text) = (AppSettings.ChecksPlus, AppSettings.ItemsSeparator, AppSettings.PartsSeparator);
        (frameSize.Text, imagePart.Text) = (AppSettings.FrameSizeFormat, AppSettings.ImagePartFormat);

        // Combo
        ComboItem texture = textures;
        // The list is cleared before refilling so repeated calls do not duplicate entries; folder
        // names are added before file names.
        texture.ClearItems();
        var folders = Textures.GetTextures(true);
        {
            foreach (string item in folders.folderNames)
                texture.AddItem(item);

            foreach (object item in folders.fileNames)
                texture.AddItem(item);
            // Runs after the list is filled, so the stored texture name is assigned to a combo
            // that already holds its entries; it also records blackMode for GetInVisible.
            SetInVisible();
        }
    }

    /// <summary>
    /// Reads every control into locals and then assigns them to the stores. No change flags are
    /// computed, and the texture choice is left to GetInVisible at the end.
    /// </summary>
    public override bool GetOptions()
    {
        // Tips
        (int minTempSpan, int minSiteSpan) = (tempSpan.Value, histSpan.Value);
        (int maxRate, int maxQuality) = (rMaxRate.Value, qMaxRate.Value);
        (int maxAsTips, int forButton) = (maxInPlus.Value, this.forButton.Value);
        (int bestPaneW, int imageSize) = (bestWidth.Value, this.imageSize.Value);
        (int copyWidth, int imageTime) = (imageCopy.Value, this.imageTime.Value);
        (int helpIn, int picWidth) = (helpDelay.Value, imageFile.Value);
        (string headersHtml, string toSkip) = (partsHtml.Text, dontDisks.Text);

        // Strings
        (string useParts, string filmName, string listNew, string emptyOf) = (fileParts.Text, filmParts.Text, sizeSuffix.Text, emptyStart.Text);
        (string sizeIn, string addEnd, string wordOrder, string rating) = (sizeFormat.Text, endingFormat.Text, secondFormat.Text, ratingsFormat.Text);
        (string separator, string partOf, string frameOf, string partAt) = (this.separator.Text, copyItems.Text, frameSize.Text, imagePart.Text);

        // Bars
        (int textureOff, int linerBar) = (menuBlack.Value, menuLight.Value);
        (int textGrad, int lineGrad) = (lightGrad.Value, blackGrad.Value);
        (int grayText, int grayLine) = (grayBlack.Value, grayLight.Value);
        (int amountOn, int amountOff) = (plusBlack.Value, plusLight.Value);
        (int amountUp, int itemSize) = (lightness.Value, menuItems.Value);

        //
        // Set
        //
        AppSettings.FileSizeFormat = sizeIn;
        // SizeSuffixes is stored by key through AppConfig.SetData rather than through a property
        // setter.
        AppConfig.SetData("SizeSuffixes", listNew);
        (AppSettings.ShowEndingThe, AppSettings.SecondAtFirst) = (addEnd, wordOrder);
        (AppSettings.RatingFormat, AppSettings.MaximumRating) = (rating, maxRate);
        (AppSettings.MaximumQuality, AppSettings.MaxInTipsPlus) = (maxQuality, maxAsTips);
        (AppConfig.MaxButtonWidth, AppSettings.BestPaneWidth) = (forButton, bestPaneW);
        (AppSettings.CopyImageSize, AppSettings.ShowImageSize) = (copyWidth, imageSize);
        (AppSettings.ShowImageTime, AppSettings.ItemHelpDelay) = (imageTime, helpIn);
        (AppSettings.MaxImageSize, AppSettings.InHistorySpan) = (picWidth, minSiteSpan);
        (AppSettings.TheEmptyStart, AppSettings.ChecksPlus) = (emptyOf, checksPlus.Text);
        (AppSettings.ItemsSeparator, AppSettings.PartsSeparator) = (partOf, separator);
        (AppSettings.FrameSizeFormat, AppSettings.ImagePartFormat) = (frameOf, partAt);
        (AppSettings.DontShowParts, AppSettings.PrefixByNames) = (useParts, filmName);
        (AppSettings.HeadersHtml, AppConfig.DontOpenDisks) = (headersHtml, toSkip);
        (AppConfig.MenuBlack, AppConfig.MenuLight) = (textureOff, linerBar);
        (AppConfig.LightGrad, AppConfig.BlackGrad) = (textGrad, -lineGrad);
        (AppConfig.GrayInBlack, AppConfig.GrayInLight) = (grayText, grayLine);
        (AppConfig.BrightBlack, AppConfig.BrightLight) = (amountOn, amountOff);
        (AppConfig.Brightness, AppConfig.ItemHeight) = (amountUp, itemSize);
        AppSettings.TemporarySpan = minTempSpan;

        // Choice
        GetInVisible();
        // Returns true in every case; nothing here rejects a value.
        return true;
    }

    /// <summary>
    /// Stores the combo's text and checkbox as TexturesSet and BackTexture and adds the "Texture"
    /// name. This happens only when AppConfig.BlackMode still equals the value SetInVisible
    /// recorded; otherwise it writes and adds nothing.
    /// </summary>
    public override void GetInVisible()
    {
        if (blackMode != AppConfig.BlackMode)
            return;

        // Combo
        ComboItem texture = textures;
        AppConfig.TexturesSet = texture.Text;
        AppConfig.BackTexture = texture.Checked;

        //
        // Keep
        //
        AddSettings("Texture");
    }

    /// <summary>
    /// Records the current mode for the check in GetInVisible and loads the stored texture name and
    /// checkbox into the combo.
    /// </summary>
    public override void SetInVisible()
    {
        // Init
        blackMode = AppConfig.BlackMode;

        // Combo
        ComboItem texture = textures;
        texture.Text = AppConfig.TexturesSet;
        texture.Checked = AppConfig.BackTexture;
    }

    public override void ChangeView()
    {
        BlackMode();
    }

    /// <summary>
    /// Pairs set_12 with set_14 and set_13 with set_15 in FoursPage.SwitchVisible.
    /// </summary>
    public override void ChangeNext() // Bottom or Down
    {
        // Keep
        FoursPage.SwitchVisible(set_12, set_14);
        FoursPage.SwitchVisible(set_13, set_15);
    }

    /// <summary>
    /// Toggles between the image-copy row and the help-delay row on LastPlus.
    /// </summary>
    public override void ChangeLast()
    {
        // Keep
        FoursPage.SwitchVisible(set_41, set_42);
    }
}
