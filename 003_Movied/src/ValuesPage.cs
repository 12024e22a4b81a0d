/*
 * Builds and runs the four-tab "Values" options page with file-type lists, browser and color
 * choices, paired up-down levels and picture widths. CreateControls must run first, since it
 * assigns every field. SetOptions then copies AppSettings and AppConfig values into the controls,
 * and GetOptions writes them back and reports changed groups through AddSettings. Item and line
 * colors go through SetInVisible and GetInVisible, which share the recorded blackMode. The one
 * program item holds either the browser setting or one of four per-kind link entries in
 * Config.Current, chosen by link; ForOptions moves that data both ways and NextLinkKind saves
 * before it switches.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

////////////
//
// ValuesPage class
//
////////////

class ValuesPage: OptionPage
{
    // MainInfo
    InputItem videoTypes, mediaTypes, imageTypes;
    InputItem filesTypes, playsTypes;

    // InfoPlus
    ColorItem colorLine, colorItem, colorChar, colorLast;
    /// <summary>
    /// One program picker reused for the browser choice and for each link kind; what it shows
    /// depends on link.
    /// </summary>
    ProgramItem webPathIn;

    // PlusPlus
    UpDnItem    cDegree1, cDegree2, cDegree3, cInLists;

    UpDnItem    whiteTxt, whiteLst;
    UpDnItem    oddLineL, oddLineD;
    UpDnItem    curEdgeL, curEdgeD;
    UpDnItem    curBackL, curBackD;
    UpDnItem    curGradL, curGradD;
    /// <summary>
    /// Rows returned by AddUpDnItem, kept so ChangeNext can pair set_11 with set_21, set_12 with
    /// set_22 and set_13 with set_23.
    /// </summary>
    Control     set_11, set_12, set_13;
    Control     set_21, set_22, set_23;

    UpDnItem    curOverL, curOverD;

    // LastPlus
    UpDnItem    setCover, forCover;
    UpDnItem    setPhoto, forPhoto;
    UpDnItem    setShots, forShots;
    UpDnItem    maxCover, maxPhoto;
    UpDnItem    popPhoto, popCover;

    /// <summary>
    /// Selected link kind: -1 means the browser settings in AppConfig, while 0 to 3 index the
    /// per-kind arrays of Config.Current. NextLinkKind cycles it through -1..3.
    /// </summary>
    int link = -1;

    // Constructor
    public ValuesPage(): base("Values") { }

    public override void CreateControls()
    {
        //
        // Label Widths
        //
        bool large = Program.LargeFonts;
        // Arrays are reference types, so writes through widths change the array labelWidths refers
        // to; large fonts widen columns 1 to 3 by 10, e.g. 120 becomes 130.
        int [] widths = labelWidths;
        widths[0] = 90;
        widths[1] = large ? 130: 120;
        widths[2] = widths[3] = large ? 120: 110;

        //
        // Tab Headers (use Positions as Offsets)
        //
        CreateControls(new Size(0, -4), GB_MIPL, "MainInfo", "InfoPlus", "PlusPlus", "LastPlus");
        {
            //
            // Controls
            //
            itemsStep -= 2; ItemsPage.ForLineLayout();

            // MainInfo
            NewInGroup(0);
            videoTypes = AddTextItem("VideoTypes");
            mediaTypes = AddTextItem("MediaTypes");
            imageTypes = AddTextItem("ImageTypes");
            filesTypes = AddTextItem("FilesTypes");
            playsTypes = AddTextItem("PlaysTypes");

            // InfoPlus
            NewInGroup(1);
            // The checkbox flag is on only while the five InfoPlus line items are added and is
            // cleared after them, so later items get no checkbox; webPathIn's Checked value comes
            // from this.
            LineItem.CheckBoxes = true;
            AddLineItem(webPathIn = new ProgramItem("WebPathIn"));
            AddLineItem(colorChar = new ColorItem("CharColor"));
            AddLineItem(colorLast = new ColorItem("LastColor"));
            AddLineItem(colorItem = new ColorItem("ItemColor"));
            AddLineItem(colorLine = new ColorItem("LineColor"));
            SetImageBox("BlackMode", "Yellow");
            SetImageBox("OtherMode", "NewSea", false, 1);
            colorItem.DrawDarkLevel = true;
            LineItem.CheckBoxes = false;
            // Undoes the step lowered by 2 before MainInfo, so PlusPlus and LastPlus use the
            // original spacing.
            itemsStep += 2;

            // PlusPlus
            NewInGroup(2);
            AddUpDnItem(out cDegree1,  "ColorSet1" , out cDegree2,  "ColorSet2");
            AddUpDnItem(out cDegree3,  "ColorSet3" , out cInLists,  "DarkLists");
            // Rows 11 to 13 are added after GetThisTop and rows 21 to 23 after SetThisTop; the
            // second trio is hidden below and ChangeNext toggles each pair.
            GetThisTop();
            set_11 = AddUpDnItem(out oddLineL, "OddLinesL" , out oddLineD, "OddLinesD");
            set_12 = AddUpDnItem(out curBackL, "LineBackL" , out curBackD, "LineBackD");
            set_13 = AddUpDnItem(out curEdgeL, "LineEdgeL" , out curEdgeD, "LineEdgeD");
            SetThisTop();
            set_21 = AddUpDnItem(out whiteTxt, "WhiteText" , out whiteLst, "WhiteList");
            set_22 = AddUpDnItem(out curGradL, "LineGradL" , out curGradD, "LineGradD");
            set_23 = AddUpDnItem(out curOverL, "LineOverL" , out curOverD, "LineOverD");
            set_21.Visible = false;
            set_22.Visible = false;
            set_23.Visible = false;
            SetImageBox("SetValues", "Yellow", true, 2);

            // LastPlus
            NewInGroup(3);
            AddUpDnItem(out setCover,  "SetCover" , out forCover,  "ForCover");
            AddUpDnItem(out setPhoto,  "SetPhoto" , out forPhoto,  "ForPhoto");
            AddUpDnItem(out setShots,  "SetShots" , out forShots,  "ForShots");
            AddUpDnItem(out maxCover,  "MaxCovers", out maxPhoto,  "MaxPhotos");
            AddUpDnItem(out popCover,  "CoverSize", out popPhoto,  "PhotoSize");

            //
            // SetMinMax()
            //
            whiteTxt.SetValues(30  , 160);
            whiteLst.SetValues(120 , 220);
            // The odd-line offsets use SetMinMax with a symmetric -50 to 50 range, while the other
            // pairs go through SetValues.
            oddLineD.SetMinMax(-50 , 50);
            oddLineL.SetMinMax(-50 , 50);
            // Edge and back offsets may be negative, from -90 to 90; gradient and overlay
            // percentages stay within 10 to 95 and 10 to 90.
            curEdgeL.SetValues(-90 , 90);
            curEdgeD.SetValues(-90 , 90);
            curBackL.SetValues(-90 , 90);
            curBackD.SetValues(-90 , 90);
            curGradL.SetValues(10  , 95);
            curGradD.SetValues(10  , 95);
            curOverL.SetValues(10  , 90);
            curOverD.SetValues(10  , 90);
            cDegree1.SetValues(10  , 95);
            cDegree2.SetValues(10  , 95);
            cDegree3.SetValues(10  , 95);
            cInLists.SetValues(30 , 100);
            // All six cover, photo and shot widths share 200 to 990; the maximum widths start at
            // 250 and the popup sizes run 100 to 500.
            setCover.SetValues(200, 990);
            setPhoto.SetValues(200, 990);
            setShots.SetValues(200, 990);
            forCover.SetValues(200, 990);
            forPhoto.SetValues(200, 990);
            forShots.SetValues(200, 990);
            popPhoto.SetValues(100, 500);
            popCover.SetValues(100, 500);
            maxCover.SetValues(250, 990);
            maxPhoto.SetValues(250, 990);

            //
            // SetDefaults()
            //
            webPathIn.Default = "IExplore.exe";
        }
    }

    /// <summary>
    /// Fills every control from stored values. The InfoPlus part loads item and line colors through
    /// SetInVisible, which also records blackMode, and the program item through ForOptions.
    /// </summary>
    public override void SetOptions()
    {
        // MainInfo
        videoTypes.Text = AppSettings.VideoTypes;
        mediaTypes.Text = AppSettings.MediaTypes;
        imageTypes.Text = AppSettings.ImageTypes;
        filesTypes.Text = AppSettings.FilesTypes;
        playsTypes.Text = AppSettings.PlaysTypes;

        // InfoPlus
        SetInVisible();
        (colorChar.Color, colorLast.Color) = (AppSettings.SelectSpecial, AppSettings.RecentlyUsed);
        (colorChar.Checked, colorLast.Checked) = (AppSettings.UseCharColor, AppSettings.UseLastColor);
        // Loads the browser entry, or the Config.Current slot selected by link, into webPathIn.
        ForOptions(true);

        // PlusPlus
        whiteTxt.Value = AppConfig.WhiteTexts;
        whiteLst.Value = AppConfig.WhiteLists;
        cDegree1.Value = AppSettings.ViewDegree1;
        cDegree2.Value = AppSettings.ViewDegree2;
        cDegree3.Value = AppSettings.ViewDegree3;
        cInLists.Value = AppSettings.ListsInDark;
        oddLineL.Value = AppSettings.InLightMode;
        oddLineD.Value = AppSettings.InDarkMode;
        curEdgeD.Value = AppSettings.LineEdgeDark;
        curBackD.Value = AppSettings.LineBackDark;
        curGradD.Value = AppSettings.LineGradDark;
        curEdgeL.Value = AppSettings.LineEdgeLight;
        curBackL.Value = AppSettings.LineBackLight;
        curGradL.Value = AppSettings.LineGradLight;
        curOverL.Value = AppSettings.LineOverLight;
        curOverD.Value = AppSettings.LineOverDark;

        // LastPlus
        setCover.Value = AppSettings.SetCoverWidth;
        forCover.Value = AppSettings.ForCoverWidth;
        setPhoto.Value = AppSettings.SetPhotoWidth;
        forPhoto.Value = AppSettings.ForPhotoWidth;
        setShots.Value = AppSettings.SetShotsWidth;
        forShots.Value = AppSettings.ForShotsWidth;
        (maxCover.Value, maxPhoto.Value) = (AppSettings.MaxCoverWidth, AppSettings.MaxPhotoWidth);
        (popCover.Value, popPhoto.Value) = (AppSettings.ShowCoverSize, AppSettings.ShowPhotoSize);
    }

    public override bool GetOptions()
    {
        // Check
        (string videoTypes, string mediaTypes, string imageTypes) = (this.videoTypes.Text, this.mediaTypes.Text, this.imageTypes.Text);
        (string filesTypes, string playsTypes) = (this.filesTypes.Text, this.playsTypes.Text);
        (Color linecolor, Color itemColor, Color charColor, Color lastColor) = (colorLine.Color, colorItem.Color, colorChar.Color, colorLast.Color);
        (int setDegrees1, int setDegrees2, int setDegrees3, int inDarkList) = (cDegree1.Value, cDegree2.Value, cDegree3.Value, cInLists.Value);
        (int oddLinesD, int oddLinesL, int wMaxCovers, int wMaxPhotos, int pieceShow, int coverShow) = (oddLineD.Value, oddLineL.Value, maxCover.Value, maxPhoto.Value, popPhoto.Value, popCover.Value);
        // All control values are read into locals first; each flag then compares a local with the
        // still-unchanged stored value, and only later are the stores overwritten. Moving a flag
        // below its assignment would make it always false. White levels and line offsets have no
        // flag and add no name of their own.
        bool repaint , degreesChanged, relayout, colorify, widthify;

        //
        // Set
        //
        // string
        AppConfig.SetData("VideoTypes", videoTypes);  AppConfig.SetData("FilesTypes", filesTypes);
        AppConfig.SetData("MediaTypes", mediaTypes);  AppConfig.SetData("PlaysTypes", playsTypes);
        AppConfig.SetData("ImageTypes", imageTypes);

        // Color
        colorify = AppSettings.NewItemColor != itemColor || AppSettings.UseItemColor != colorItem.Checked;
        // colorify is computed on the line above because GetInVisible may overwrite NewItemColor
        // and UseItemColor, after which the comparison could no longer see a change.
        GetInVisible();
        (AppSettings.RecentlyUsed , AppSettings.SelectSpecial) = (lastColor, charColor);
        (AppSettings.UseCharColor , AppSettings.UseLastColor)  = (colorChar.Checked, colorLast.Checked);

        // Stores webPathIn back into the browser settings or the Config.Current slot for the
        // current link kind.
        ForOptions(false);

        // True if either odd-line offset differs, e.g. a stored InDarkMode of 10 against a page
        // value of 12.
        repaint = AppSettings.InDarkMode != oddLinesD || AppSettings.InLightMode != oddLinesL;
        relayout = AppSettings.ListsInDark != inDarkList;
        degreesChanged = (AppSettings.ViewDegree1 != setDegrees1) || (AppSettings.ViewDegree2 != setDegrees2) || (AppSettings.ViewDegree3 != setDegrees3);
        widthify = AppSettings.MaxCoverWidth != wMaxCovers || AppSettings.MaxPhotoWidth != wMaxPhotos;
        var popSize = (AppSettings.ShowPhotoSize != pieceShow);
        var covSize = (AppSettings.ShowCoverSize != coverShow);

        // int + bool
        (AppSettings.ViewDegree1, AppSettings.ViewDegree2, AppSettings.ViewDegree3, AppSettings.ListsInDark) = (setDegrees1, setDegrees2, setDegrees3, inDarkList);
        (AppSettings.InDarkMode, AppSettings.InLightMode) = (oddLinesD, oddLinesL);
        (AppConfig.WhiteTexts, AppConfig.WhiteLists) = (whiteTxt.Value, whiteLst.Value);

        (AppSettings.LineEdgeDark, AppSettings.LineBackDark, AppSettings.LineGradDark, AppSettings.LineOverDark) = (curEdgeD.Value, curBackD.Value, curGradD.Value, curOverD.Value);
        (AppSettings.LineEdgeLight, AppSettings.LineBackLight, AppSettings.LineGradLight, AppSettings.LineOverLight) = (curEdgeL.Value, curBackL.Value, curGradL.Value, curOverL.Value);

        (AppSettings.MaxCoverWidth, AppSettings.MaxPhotoWidth) = (wMaxCovers, wMaxPhotos);
        (AppSettings.ShowPhotoSize, AppSettings.ShowCoverSize) = (pieceShow, coverShow);

        (AppSettings.SetCoverWidth, AppSettings.ForCoverWidth) = (setCover.Value, forCover.Value);
        (AppSettings.SetPhotoWidth, AppSettings.ForPhotoWidth) = (setPhoto.Value, forPhoto.Value);
        (AppSettings.SetShotsWidth, AppSettings.ForShotsWidth) = (setShots.Value, forShots.Value);

        //
        // SaveChanges
        //
        if (colorify) AddSettings(nameof(AppSettings.NewItemColor));
        // repaint is reported under the InLightMode name even when only the dark offset changed.
        if (repaint) AddSettings(nameof(AppSettings.InLightMode));
        if (widthify) AddSettings(nameof(AppSettings.MaxCoverWidth));
        if (popSize) AddSettings(nameof(AppSettings.ShowPhotoSize));
        if (covSize) AddSettings(nameof(AppSettings.ShowCoverSize));
        // A change in any of the three degrees reports the single ViewDegree3 name.
        if (degreesChanged) AddSettings(nameof(AppSettings.ViewDegree3));
        if (relayout) AddSettings(nameof(AppSettings.ListsInDark));
        // ItemLineColor is added on every call, whether or not anything changed.
        AddSettings(nameof(AppSettings.ItemLineColor));
        return true;
    }

    /// <summary>
    /// Writes the item and line colors and their checkboxes, then adds the BlackMode name. It
    /// writes and adds nothing unless AppConfig.BlackMode still equals the value SetInVisible
    /// recorded when the controls were filled.
    /// </summary>
    public override void GetInVisible()
    {
        if (blackMode != AppConfig.BlackMode)
            return;

        (Color testColor, Color lineColor, bool useBoth, bool useLine) = (colorItem.Color, colorLine.Color, colorItem.Checked, colorLine.Checked);

        //
        // Set
        //
        (AppSettings.NewItemColor, AppSettings.ItemLineColor) = (testColor, lineColor);
        (AppSettings.UseItemColor, AppSettings.UseLineColor) = (useBoth, useLine);
        AddSettings(nameof(AppConfig.BlackMode));
    }

    /// <summary>
    /// Records the current AppConfig.BlackMode for the check in GetInVisible and loads colorItem
    /// and colorLine; the two local aliases refer to those same items.
    /// </summary>
    public override void SetInVisible()
    {
        // Init
        blackMode = AppConfig.BlackMode;
        ColorItem choiceColor = colorItem, yellowColor = colorLine;
        (choiceColor.Color, yellowColor.Color) = (AppSettings.NewItemColor, AppSettings.ItemLineColor);
        (choiceColor.Checked, yellowColor.Checked) = (AppSettings.UseItemColor, AppSettings.UseLineColor);
    }

    public override void ChangeView()
    {
        BlackMode();
    }

    public override void ChangePlus()
    {
        // Keep
        webPathIn.ShowPath = !webPathIn.ShowPath;
    }

    public override void ChangeLast()
    {
        // Keep
        webPathIn.SwitchPaths();
    }

    /// <summary>
    /// Toggles the argument line only while a link kind is selected; with link at -1 the call does
    /// nothing.
    /// </summary>
    public void ChangeArgs() // Subtab
    {
        // Keep
        if (link >= 0)
            webPathIn.ShowArgs = !webPathIn.ShowArgs;
    }

    /// <summary>
    /// With visible true it copies a stored choice into webPathIn, and with false it copies
    /// webPathIn back. Link 0 to 3 uses that index in the OpenLinkIn, LinkParams and ShowLinkIn
    /// arrays, which therefore need at least four entries; link -1 uses AppConfig's OwnBrowser,
    /// WebBrowser and BrowserPath. The link branch moves the argument line but not ShowPath, and
    /// the browser branch does the reverse.
    /// </summary>
    private void ForOptions(bool visible)
    {
        // Links
        int kind = link;
        ProgramItem webFile = this.webPathIn;
        if (kind >= 0)
        {
            // Config
            var config = Config.Current;
            if (visible)
            {
                // SetLinkChoice
                webFile.FilePath = config.OpenLinkIn[kind];
                webFile.ArgsLine = config.LinkParams[kind];
                webFile.Checked = config.ShowLinkIn[kind];
            }
            else
            {
                // GetLinkChoice
                config.OpenLinkIn[kind] = webFile.FilePath;
                config.LinkParams[kind] = webFile.ArgsLine;
                config.ShowLinkIn[kind] = webFile.Checked;
            }
            // Returning here leaves the browser settings untouched while a link kind is selected.
            return;
        }

        // Open
        if (visible)
        {
            // SetThisChoice
            webFile.Checked = AppConfig.OwnBrowser;
            webFile.FilePath = AppConfig.WebBrowser;
            webFile.ShowPath = AppConfig.BrowserPath;
        }
        else
        {
            // GetThisChoice
            AppConfig.OwnBrowser = webFile.Checked;
            AppConfig.WebBrowser = webFile.FilePath;
            AppConfig.BrowserPath = webFile.ShowPath;
        }
    }

    /// <summary>
    /// Label parts indexed by link + 1: -1 gives Path, and 0 to 3 give Item, Site, Clip and Link.
    /// </summary>
    static string[] names = { "Path", "Item", "Site", "Clip", "Link" };

    /// <summary>
    /// Stores the current entry first so edits are kept, then steps link forward, or backward with
    /// Shift, reloads webPathIn for the new kind and renames its label.
    /// </summary>
    public void NextLinkKind() // Subtab
    {
        // Prepare
        ForOptions(false);

        // Positive or negative loop
        int kind = link + (Common.IsShift ? -1 : 1);
        // Wraps within -1..3: from 3, a forward step gives 4, which becomes -1; from -1, Shift
        // gives -2, which becomes 3.
        if (kind < -1) kind = 3;
        if (kind > 3) kind = -1;

        // ChangeChoice
        link = kind;

        // SetThisChoice Names
        ProgramItem linked = webPathIn;
        ForOptions(true);
        // The argument line is hidden in browser mode, where ChangeArgs cannot toggle it back.
        if (kind < 0)
            linked.ShowArgs = false;
        // For kind 1 the label name becomes "WebSiteIn"; for -1 it returns to "WebPathIn", the
        // name given at creation.
        Strings.ChangeName(linked.Named, "Web" + names[kind + 1] + "In");
    }

    /// <summary>
    /// Passes each first-trio row with its hidden partner to FoursPage.SwitchVisible, toggling
    /// between the two trios.
    /// </summary>
    public override void ChangeNext()
    {
        // Bottom or Down
        FoursPage.SwitchVisible(set_11, set_21);
        FoursPage.SwitchVisible(set_12, set_22);
        FoursPage.SwitchVisible(set_13, set_23);
    }
}
