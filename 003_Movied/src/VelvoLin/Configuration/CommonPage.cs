/*
 * Builds and runs the "Common" options page, which holds folder pickers, five colour items, delete
 * and prompt switches, player and helper program paths with their command-line parameters, and two
 * title-source combos. SetOptions copies AppSettings and Config.Current into the controls, and
 * GetOptions writes them back, returning false when a folder path fails TestForFolder. Both go
 * through SetInVisible and GetInVisible for the colours, which belong to the black mode current at
 * load time. ChangeView flips that mode, ChangeNext swaps the player paths with their parameter
 * boxes, and ChangePlus opens a menu, built on first use, for per-language input colours and the
 * caps-lock colour.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;




internal class CommonPage : OptionPage
{
    /// <summary>
    /// Folder pickers for group 0. SetOptions sets both Default and ItemPath from Config.Current;
    /// GetOptions passes three of them through TestForFolder before storing.
    /// </summary>
    FolderItem browsePFrom, browseLists, browseCover, browseImage, browsePlays;
    /// <summary>
    /// Colour items with check boxes. Their values belong to the mode recorded in blackMode, which
    /// GetInVisible checks before saving.
    /// </summary>
    ColorItem colorBase, colorView, colorMenu, colorCham, colorBack;
    /// <summary>
    /// Image box that ChangePlus uses as the anchor for the language menu.
    /// </summary>
    ImageBox setColors;

    CheckBox fileDelete, filePrompt;
    CheckBox rowsDelete, rowsPrompt;
    /// <summary>
    /// Row-count selectors saved as Config.Current.RowsToDelete and RowsToPrompt. Their item names
    /// come from MainForm.listNames in ApplyLanguage.
    /// </summary>
    CheckItem listDelete, listPrompt;

    /// <summary>
    /// Each player pairs with the parameter box of the same prefix (dvd, def, any). The label click
    /// handlers and ChangeNext rely on this pairing.
    /// </summary>
    ProgramItem dvdPlayer, defPlayer, anyPlayer;
    InputItem dvdParams, defParams, anyParams;
    ProgramItem oskPathIn, chrPathIn;

    ComboItem filmTitle, videoFilm;

    /// <summary>
    /// Null until the first ChangePlus call, then kept, which is why ApplyLanguage checks for null.
    /// </summary>
    ContextMenuEx menuLangs;

    #region Methods

    public CommonPage()
        : base("Common")
    {
    }

    #region CreateControls

    public override void CreateControls()
    {
        // labels refers to the same array as labelWidths, so these writes change the widths the
        // base layout uses.
        int[] labels = labelWidths;
        labels[0] = 90;
        labels[1] = labels[3] = Program.LargeFonts ? 130 : 120;

        Size defaultSpace = new Size(0, -4);
        int newPage = 15;

        CreateControls(defaultSpace, newPage,
            "MainInfo", "InfoPlus", "PlusPlus", "LastPlus");

        // Tightens spacing for groups 0 and 1. Group 2 lays out with its own step, and the +2
        // after it restores the original value for group 3.
        itemsStep -= 2; ItemsPage.ForLineLayout();

        #region 0.

        NewInGroup(0);

        AddLineItem(browsePFrom = new FolderItem("PFrom"));
        AddLineItem(browsePlays = new FolderItem("Plays"));
        AddLineItem(browseLists = new FolderItem("Lists"));
        AddLineItem(browseCover = new FolderItem("Cover"));
        AddLineItem(browseImage = new FolderItem("Image"));

        #endregion

        #region 1.

        NewInGroup(1);

        // Colour items created while this static flag is true get check boxes. It is reset right
        // after so that later items do not get them.
        LineItem.CheckBoxes = true;

        AddLineItem(colorBase = new ColorItem("BaseColor"));
        AddLineItem(colorView = new ColorItem("ViewColor"));
        AddLineItem(colorMenu = new ColorItem("MenuColor"));
        AddLineItem(colorCham = new ColorItem("ChamColor"));
        AddLineItem(colorBack = new ColorItem("BackColor"));

        LineItem.CheckBoxes = false;
        SetImageBox("BlackMode", "Yellow");
        setColors = SetImageBox("LangColor", "NewSea", false, 1);

        #endregion

        #region 2.

        NewInGroup(2);

        // Saves the step and lays out the three paired rows with no extra gap, then restores it.
        int top = itemsStep;
        itemsStep = 0;

        var std = fileDelete = new NamedBox("DeleteFile");
        var fbp = filePrompt = new NamedBox("PromptFile");

        AddLineItem(new TwoControls(std, fbp, itemsGapX));

        var cbl = rowsDelete = new NamedBox("DeleteRows");
        var cbp = rowsPrompt = new NamedBox("PromptRows");

        AddLineItem(new TwoControls(cbl, cbp, itemsGapX));

        // Created with null captions; ApplyLanguage sets their names later.
        listDelete = new CheckItem(null, null);
        listPrompt = new CheckItem(null, null);
        listDelete.VisibleCount = 6;
        listPrompt.VisibleCount = 6;

        AddLineItem(new TwoControls(listDelete, listPrompt, itemsGapX));
        itemsStep = top;

        itemsStep += 2;

        #endregion

        #region 3.

        NewInGroup(3);

        // GetThisTop and SetThisTop bracket the program items. The parameter boxes and combos
        // added afterwards form the alternative set that ChangeNext shows instead of them.
        GetThisTop();

        dvdPlayer = new ProgramItem("DVDPlayer");
        AddLineItem(dvdPlayer);
        defPlayer = new ProgramItem("DefPlayer");
        AddLineItem(defPlayer);
        anyPlayer = new ProgramItem("AnyPlayer");
        AddLineItem(anyPlayer);

        AddLineItem(oskPathIn = new ProgramItem("OskPathIn"));
        AddLineItem(chrPathIn = new ProgramItem("ChrPathIn"));

        dvdPlayer.BrowseName = defPlayer.BrowseName =
            anyPlayer.BrowseName = "Player";

        SetThisTop();

        dvdParams = AddTextItem("DVDParams", null);
        dvdParams.LabelCommand += Params_LabelClicked;
        defParams = AddTextItem("DefParams", null);
        defParams.LabelCommand += Params_LabelClicked;
        anyParams = AddTextItem("AnyParams", null);
        anyParams.LabelCommand += Params_LabelClicked;

        AddLineItem(filmTitle = new ComboItem("FilmTitle"));
        AddLineItem(videoFilm = new ComboItem("VideoFilm"));

        // Sets the initial visibility of the two sets; see ChangeNext.
        ChangeNext(); // To show combos...

        SetImageBox("ShowParam", "Yellow", true, 2);

        // The combos list every enum value, so SetOptions can select the AppSettings values
        // directly and GetOptions can cast the selection back.
        filmTitle.DataSource = Enum.GetValues(typeof(FilmTitle));
        videoFilm.DataSource = Enum.GetValues(typeof(VideoFilm));

        dvdPlayer.LabelCommand += Player_LabelClicked;
        defPlayer.LabelCommand += Player_LabelClicked;
        anyPlayer.LabelCommand += Player_LabelClicked;

        oskPathIn.LabelCommand += InPath_LabelClicked;
        chrPathIn.LabelCommand += InPath_LabelClicked;

        colorBase.DrawDarkLevel = true;
        colorMenu.DrawDarkLevel = true;
        colorCham.DrawDarkLevel = true;

        #endregion

        #endregion
    }

    #endregion

    #region LanguageMenu

    /// <summary>
    /// The item names depend on the UI language. The menu is refreshed only if ChangePlus has
    /// already built it.
    /// </summary>
    public void ApplyLanguage()
    {
        listDelete.SetNames(MainForm.listNames);
        listPrompt.SetNames(MainForm.listNames);

        if (menuLangs != null)
            menuLangs.ApplyLanguage();
    }

    /// <summary>
    /// Shows the language menu at the top-left of setColors and builds it on the first call. The
    /// per-language entries and the IColor and ITText toggles are added only if
    /// InputLanguages.UseService is true at that moment, while ICLock is always added. Because the
    /// menu is cached, a later change of UseService does not rebuild it.
    /// </summary>
    public override void ChangePlus()
    {
        ContextMenuEx menuPlus = menuLangs; if (menuPlus == null)
        {
            EventHandler action = ForLanguage;

            menuLangs = menuPlus = new ContextMenuEx();
            // Refreshes the check marks from the current settings each time the menu opens.
            menuPlus.Popup += GetLangColor;

            if (InputLanguages.UseService)
            {
                // Adds one entry per key in InputLanguages.colors. SetLangColor reads that menu
                // text back as the language name.
                IDictionaryEnumerator enumerator =
                    InputLanguages.colors.GetEnumerator(); while (enumerator.MoveNext())
                    menuPlus.Add((string)enumerator.Key, SetLangColor);
                menuPlus.AddSeparator();

                menuPlus.AddWithParent("MenuItems", "IColor", action);
                menuPlus.AddWithParent("MenuItems", "ITText", action);
                menuPlus.AddSeparator();
            }

            menuPlus.AddWithParent("MenuItems", "ICLock", action);
        }

        menuPlus.Show(setColors, Point.Empty);
    }

    #region Events

    /// <summary>
    /// ITText and IColor toggle LanguageTip and ColoredInput. ICLock toggles CutByDelete when
    /// Common.OShift is set; otherwise it chooses a caps-lock colour. With Common.Both the choice
    /// is Transparent. With Common.Any it flips between WhiteSmoke (when the current colour fails
    /// Colors.DontUse) and Transparent. Otherwise a colour dialog starts from the current value.
    /// The choice is stored only when Colors.IsEmpty is false for it.
    /// </summary>
    void ForLanguage(object sender, EventArgs ea)
    {
        MenuItem item = (MenuItem)sender;
        string text = Strings.LastName(item);
        Color check = AppConfig.IfCapsLock;

        bool capsLock = text == "ICLock";

        string what = text == "ITText" ? "LanguageTip"
            : (text == "IColor" ? "ColoredInput"
            : capsLock && Common.OShift ? "CutByDelete" : null);

        if (what != null)
        {
            AppConfig.ToggleData(what);
            return;
        }

        if (capsLock)
        {
            check = Common.Both ? Color.Transparent :
                (Common.Any ? (Colors.DontUse(check) ?
                    Color.WhiteSmoke : Color.Transparent) :
                ColorItem.SelectColor(this, check, item.Text, false));

            if (!Colors.IsEmpty(check)) AppConfig.IfCapsLock = check;
        }
    }

    /// <summary>
    /// ICLock shows as checked when Colors.DontUse is false for IfCapsLock. Language entries and
    /// separators are always left unchecked.
    /// </summary>
    static void GetLangColor(object sender, EventArgs ea)
    {
        foreach (MenuItem item in ((Menu)sender).MenuItems)
        {
            string text = Strings.LastName(item);
            item.Checked = text == "ITText" ? AppConfig.LanguageTip
                : text == "IColor" ? AppConfig.ColoredInput
                : text == "ICLock" ? !Colors.DontUse(AppConfig.IfCapsLock)
                : false;
        }
    }

    /// <summary>
    /// The entry text is the language name, and the dialog starts from that language's colour. A
    /// non-empty pick is stored and InputLanguages.SetForControl is scheduled through InTime.
    /// Scheduling is skipped when a caps-lock colour is in use and Caps Lock is on.
    /// </summary>
    void SetLangColor(object sender, EventArgs ea)
    {
        string name = ((MenuItem)sender).Text;

        Color then = InputLanguages.GetLangColor(name);
        Color newColor = ColorItem.SelectColor(this, then, name, false);

        if (!newColor.IsEmpty)
        {
            InputLanguages.SetLangColor(name, newColor);

            if (Colors.DontUse(AppConfig.IfCapsLock) ||
                !Console.CapsLock)
                InTime.SetToCall(InputLanguages.SetForControl, 450, true);
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// The visibility of dvdParams decides the direction. If it is visible, the five program items
    /// are shown and the three parameter boxes and both combos are hidden; otherwise the reverse.
    /// If focus was inside dvdParams' parent, it moves to the first item of the set now shown.
    /// </summary>
    public override void ChangeNext()
    {
        InputItem first = dvdParams;
        ProgramItem second = dvdPlayer;
        bool showDvd = first.Visible;
        bool focused = first.Parent.ContainsFocus;

        second.Visible = defPlayer.Visible = anyPlayer.Visible =
            oskPathIn.Visible = chrPathIn.Visible = showDvd;
        first.Visible = defParams.Visible = anyParams.Visible =
            videoFilm.Visible = filmTitle.Visible = showDvd != true;

        if (focused)
        {
            if (showDvd) second.Focus();
            else first.Focus();
        }
    }

    /// <summary>
    /// Acts only with Common.Both, swapping a player with its own parameter box. Any sender other
    /// than dvdPlayer or anyPlayer is treated as defPlayer.
    /// </summary>
    void Player_LabelClicked(object sender)
    {
        if (!Common.Both) return;

        Control holder = (Control)sender;
        Control other = holder == dvdPlayer ? dvdParams :
            holder == anyPlayer ? anyParams : defParams;

        SwitchVisible(holder, other);
    }

    /// <summary>
    /// With Common.Both it does the same swap as Player_LabelClicked. Otherwise it shows the
    /// command line for the paired player. Empty parameters give the enclosed sample file name;
    /// otherwise the text comes from OpenListForm.GetLine with the sample and the typed parameters.
    /// </summary>
    void Params_LabelClicked(object sender)
    {
        InputItem holder = (InputItem)sender;
        ProgramItem other = holder == dvdParams ? dvdPlayer :
            holder == anyParams ? anyPlayer : defPlayer;

        if (Common.Both)
        {
            SwitchVisible(other, holder);
            return;
        }

        string typed = holder.Text;

        string sample = "…\\Film.ext";
        typed = Common.IsEmpty(typed) ? Common.Enclose(sample) :
            OpenListForm.GetLine(null, sample, typed, 246);

        Common.ShowInfo("CommandLine", other.FilePath, typed);
    }

    /// <summary>
    /// With Common.Both, starts the configured osk or charmap path; otherwise the click does
    /// nothing.
    /// </summary>
    protected void InPath_LabelClicked(object sender)
    {
        if (Common.Both) Program.StartProcess(
            ((ProgramItem)sender).FilePath, null);
    }

    #region GetInVisible

    /// <summary>
    /// Returns early when the black mode changed since SetInVisible, so colours shown for one mode
    /// are never saved into the other. The menu check is inverted: a checked item means SameColor
    /// is false. BlackMode is queued so that the main form applies it.
    /// </summary>
    public override void GetInVisible()
    {
        if (blackMode != AppConfig.BlackMode) return;

        AppSettings.ViewColor = colorView.Color;
        AppConfig.MenuColor = colorMenu.Color;
        AppConfig.ChamColor = colorCham.Color;
        AppConfig.CBaseColor = colorBase.Color;
        AppSettings.CaptionColor = colorBack.Color;

        AppSettings.ColorView = colorView.Checked;
        AppConfig.Chameleon = colorCham.Checked;
        AppConfig.SetChosen = colorBase.Checked;
        AppConfig.SameColor = !colorMenu.Checked;
        AppSettings.SetCaptionColor = colorBack.Checked;

        AddSettings("BlackMode");
    }

    #endregion

    #region SetInVisible

    /// <summary>
    /// Records the current mode in blackMode, the value GetInVisible compares against.
    /// </summary>
    public override void SetInVisible()
    {
        blackMode = AppConfig.BlackMode;

        colorView.Color = AppSettings.ViewColor;
        colorMenu.Color = AppConfig.MenuColor;
        colorCham.Color = AppConfig.ChamColor;
        colorBase.Color = AppConfig.CBaseColor;
        colorBack.Color = AppSettings.CaptionColor;

        colorBase.Checked = AppConfig.SetChosen;
        colorView.Checked = AppSettings.ColorView;
        colorCham.Checked = AppConfig.Chameleon;
        colorMenu.Checked = !AppConfig.SameColor;
        colorBack.Checked = AppSettings.SetCaptionColor;
    }

    /// <summary>
    /// Reached from TabPagesForm by Ctrl+Q. BlackMode saves the colours, flips the mode, then
    /// reloads the colours.
    /// </summary>
    public override void ChangeView()
    {
        BlackMode();
    }

    #endregion

    #region SetOptions

    /// <summary>
    /// Folder pickers get the stored path as both Default and ItemPath. The three players share
    /// ClickingPlayer as Default, and the helpers default to osk.exe and charmap.exe.
    /// </summary>
    public override void SetOptions()
    {
        SetInVisible();

        Config c = Config.Current;
        ProgramItem dvd = dvdPlayer, def = defPlayer, any = anyPlayer;

        listDelete.Value = c.RowsToDelete;
        listPrompt.Value = c.RowsToPrompt;

        fileDelete.Checked = AppSettings.RemoveStuff;
        filePrompt.Checked = AppSettings.PromptDelete;
        rowsDelete.Checked = AppSettings.CanDeleteRows;
        rowsPrompt.Checked = AppSettings.PromptToDelete;

        filmTitle.SelectedItem = AppSettings.FilmTitleFrom;
        videoFilm.SelectedItem = AppSettings.TitlesInVideo;

        dvd.FilePath = AppSettings.DefaultDVD;
        def.FilePath = AppSettings.DefaultPlayer;
        any.FilePath = AppSettings.AnotherPlayer;

        oskPathIn.FilePath = AppSettings.OnScreenKeys;
        chrPathIn.FilePath = AppSettings.CharacterMap;

        dvdParams.Text = AppSettings.DvdParams;
        defParams.Text = AppSettings.DefParams;
        anyParams.Text = AppSettings.AnyParams;

        def.Default = dvd.Default = any.Default = AppSettings.ClickingPlayer;

        oskPathIn.Default = "osk.exe";
        chrPathIn.Default = "charmap.exe";

        browsePFrom.Default = browsePFrom.ItemPath = c.CopiedPlaying;
        browsePlays.Default = browsePlays.ItemPath = c.PlayingFolder;
        browseLists.Default = browseLists.ItemPath = c.SavePlaylists;
        browseCover.Default = browseCover.ItemPath = c.CoverFolderIn;
        browseImage.Default = browseImage.ItemPath = c.CoverFolderDB;
    }

    #endregion

    #region GetOptions

    /// <summary>
    /// Title-source changes are queued with AddSettings only when the value differs from the stored
    /// one.
    /// </summary>
    public override bool GetOptions()
    {
        GetInVisible();
        Config c = Config.Current;

        c.RowsToDelete = listDelete.Value;
        c.RowsToPrompt = listPrompt.Value;

        AppSettings.RemoveStuff = fileDelete.Checked;
        AppSettings.PromptDelete = filePrompt.Checked;
        AppSettings.CanDeleteRows = rowsDelete.Checked;
        AppSettings.PromptToDelete = rowsPrompt.Checked;

        var filmTitleFrom = (FilmTitle)filmTitle.SelectedItem;
        var titlesInVideo = (VideoFilm)videoFilm.SelectedItem;

        if (AppSettings.FilmTitleFrom != filmTitleFrom)
        {
            AppSettings.FilmTitleFrom = filmTitleFrom;
            AddSettings("FilmTitleFrom");
        }

        if (AppSettings.TitlesInVideo != titlesInVideo)
        {
            AppSettings.TitlesInVideo = titlesInVideo;
            AddSettings("TitlesInVideo");
        }

        AppSettings.DefaultDVD = dvdPlayer.FilePath;
        AppSettings.DefaultPlayer = defPlayer.FilePath;
        AppSettings.AnotherPlayer = anyPlayer.FilePath;

        AppSettings.OnScreenKeys = oskPathIn.FilePath;
        AppSettings.CharacterMap = chrPathIn.FilePath;

        AppSettings.DvdParams = dvdParams.Text;
        AppSettings.DefParams = defParams.Text;
        AppSettings.AnyParams = anyParams.Text;

        if (c.CopiedPlaying != browsePFrom.ItemPath)
            c.CopiedPlaying = browsePFrom.ItemPath;
        if (c.PlayingFolder != browsePlays.ItemPath)
            c.PlayingFolder = browsePlays.ItemPath;

        // The non-short-circuit & runs all three tests, so each valid folder is stored even when
        // another fails. For example, an edited invalid cover path makes the result false, but
        // Lists is still updated.
        bool ok = TestForFolder(browseCover, ref c.CoverFolderIn)
            & TestForFolder(browseImage, ref c.CoverFolderDB)
            & TestForFolder(browseLists, ref c.SavePlaylists);

        // An empty picture folder takes the cover folder, but only when the cover picker was
        // edited.
        if (Common.IsEmpty(c.PictureFolder) && browseCover.IsChanged)
            c.PictureFolder = c.CoverFolderIn;

        return ok;
    }

    #endregion
}
