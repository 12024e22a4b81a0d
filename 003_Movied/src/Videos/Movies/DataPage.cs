/*
 * Base for pages that show and edit one table of the shared video database, one row at a time,
 * through a CurrencyManager taken from the form's BindingContext. BindControls fetches the table
 * and cursor. SyncToItem moves the cursor by scanning the DataView. SetItemData then loads the
 * current row, opens an edit on it, reads its ID and runs ItemIsChanged, which calls the
 * subclass's SetDataItem, publishes the item through Current and the ItemChanged callback, and
 * refreshes the images. Edits are committed by EndCurrentEdit or SaveInPageEdit and dropped by
 * CancelCurrentEdit. Optional parts hang off the same state: a list of a second table with its
 * context menu, a sync check box, flag and list check items, and a photo panel whose layout,
 * folders and stretch settings depend on whether the table is Films (covers or shots), Persons or
 * another table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

    /// <summary>
    /// Subclasses must implement SetDataItem and can override SetReadOnly, SyncIsChanged,
    /// BeforeUpdate, SetDataFilter, AddNewRecord and the per-ID change hooks.
    /// </summary>
    internal abstract class DataPage: FoursPage
    {
        #region Declarations

        /// <summary>
        /// One database instance, set in the static constructor, shared by every page.
        /// </summary>
        protected static readonly VideoDatabase database;

        /// <summary>
        /// ID of the row the page shows, read from dataRow in SetItemData; 0 when there is no row,
        /// and a negative value makes both HasItem and NotItem false.
        /// </summary>
        internal int itemID;
        /// <summary>
        /// prevID keeps the shown ID while a new row is being added, so CancelCurrentEdit can
        /// return to it; currentID is the ID seen by the last ItemIsChanged and is used to tell
        /// whether the item really changed.
        /// </summary>
        protected int prevID, currentID;
        /// <summary>
        /// Prefix of the names published by SetItemValues and SaveInPageEdit ("Name", "ID", "Title"
        /// are appended); null turns that publishing off.
        /// </summary>
        protected string valueName;
        /// <summary>
        /// When true, SetItemValues also publishes currentID under the table's own name.
        /// </summary>
        protected bool syncTable;
        protected bool isAdded;

        /// <summary>
        /// The row behind the cursor's current position, refreshed by SetItemData; every
        /// Get/SetItem helper reads or writes this row.
        /// </summary>
        protected DataRow dataRow;
        /// <summary>
        /// Filled lazily by SetDataView from the first current row view; the item search in
        /// SyncToItem and the row filters both go through it.
        /// </summary>
        protected DataView dataView;

        internal DataTable dataTable;
        internal DataItem dataItem;

        internal string tableName, currentName;
        protected CurrencyManager cursorManager;
        /// <summary>
        /// Context IDs set through the public setters, which call the matching hook only when the
        /// value really changes.
        /// </summary>
        protected int movieID, videoID, personID, friendID, actionID;

        protected string movieName, videoName, friendName;
        /// <summary>
        /// Table shown in listView; "FilmSeen" is excluded from selection syncing in both
        /// CreateListView and SyncIsChanged.
        /// </summary>
        protected string listTableName;

        internal Control focusControl;
        internal ViewList listView;

        /// <summary>
        /// Index handed to MainForm's permission and confirmation calls when rows are deleted from
        /// the list.
        /// </summary>
        private int itemsIndex;
        protected ContextMenuEx listMenu;

        protected CheckBox syncVideo;
        protected Label hasMedia;

        protected NamedBox setWidth;
        protected UpDnItem forWidth;
        protected Label toHeight;
        protected Label infoText;

        protected PhotoBox photoBox;
        protected PrevNext prevNext;
        protected PhotoManager photos;

        protected RadioGroup imageType;
        private Control controlB;
        protected string linksName;
        /// <summary>
        /// Film image tables indexed by the imageType radio value, so index 0 must stay the covers
        /// table for ForCovers to agree with it.
        /// </summary>
        private static readonly string[] imageTypes;

        protected PlaceItem siteUrl;
        /// <summary>
        /// Raised at the end of every ItemIsChanged, whether or not the published values changed.
        /// </summary>
        public EventCallback ItemChanged;

        #endregion
        #region Static methods

        static DataPage()
        {
            // Order matters: ImagesType 0 picks "Covers" and 1 picks "FShots" in
            // ImageType_Changed.
            imageTypes = Common.GetArray("Covers", "FShots");
            database = Database.VDatabase;
        }

        #endregion
        #region Common properties

        /// <summary>
        /// Tests the loaded item object, whereas HasItem tests the numeric itemID; the two can
        /// differ for a row whose ID is not positive.
        /// </summary>
        internal bool WithItem
        {
            get { return dataItem != null; }
        }

        protected bool ForFilms
        {
            get { return tableName == "Films"; }
        }

        protected bool ForNames
        {
            get { return tableName == "Persons"; }
        }

        /// <summary>
        /// False both before BindControls has set the cursor and when the bound table is empty.
        /// </summary>
        protected bool HasItems
        {
            get { return (cursorManager != null && cursorManager.Count != 0); }
        }

        public DataRowView DataRowView
        {
            // Returns null when there are no rows, which lets IsNewRow, SetItemData and
            // SetDataView handle an empty table without extra checks.
            get { return HasItems ? (DataRowView)cursorManager.Current : null; }
        }

        #endregion
        #region ListView methods

        /// <summary>
        /// Builds the list over another table and stores that table's name in listTableName; for
        /// "FilmSeen" no SelectedChanged handler is attached, so picking a row there does not move
        /// this page's cursor.
        /// </summary>
        protected ViewList CreateListView(string tableName, string[] itemsNames, string[] itemsTypes, params string[] tipsNames)
        {
            listView = new ViewList(Name);
            listView.LookForTable(listTableName = tableName, Common.InTheNames(tableName, "Media", "Actions"));
            listView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            if (tableName != "FilmSeen")
                listView.SelectedChanged += ListView_SelectedChanged;

            listView.CreateColumns(itemsNames, itemsTypes, null, null);
            listView.SetToolTips(tipsNames, null);

            listView.BorderStyle = Styles.TextBoxStyle;
            listView.CanFindText = true;

            AddFillItem(listView);
            return listView;
        }

        /// <summary>
        /// With forceSet, or when the list has no items yet, it reloads them from the database;
        /// otherwise it only resets the items it already holds.
        /// </summary>
        protected void ListView_FillItems(bool forceSet)
        {
            ViewList view = listView;
            if (forceSet || !view.ItemsIsSet)
                view.SetItems(database.GetDataItems(listTableName));
            else
                view.ResetItems();
        }

        /// <summary>
        /// A cleared selection passes 0, which leaves the cursor where it is and only reloads the
        /// current row through SetItemData.
        /// </summary>
        private void ListView_SelectedChanged(object item)
        {
            SyncToItem(item != null ? ((DataItem)item).ItemID : 0);
        }

        /// <summary>
        /// Keeps the selected ID, reapplies the filter, refills the list without forcing a reload,
        /// reselects the same ID if it is still listed, then moves the page to whatever the list
        /// now has selected and publishes "Sort".
        /// </summary>
        protected virtual void SyncIsChanged()
        {
            ViewList view = listView;
            if (view != null && listTableName != "FilmSeen")
            {
                int itemID = view.SelectedItemID;

                SetViewFilter(true);
                ListView_FillItems(false);

                if (itemID > 0)
                {
                    int index = view.GetItemIndex(itemID);
                    // If the old item was filtered out, the index is negative and the selection is
                    // left as the refill set it.
                    if (index >= 0)
                        view.SelectedIndex = index;
                }
                SyncToItem(view.SelectedItemID);

                SetItemValue("Sort", true);
            }
        }

        /// <summary>
        /// The paste entry is added only when setCopy is true; Refresh and RemoveIt are always
        /// added.
        /// </summary>
        protected void SetListViewMenu(int itemsIndex, bool setCopy)
        {
            this.itemsIndex = itemsIndex;
            ContextMenuEx menu = listMenu = new ContextMenuEx();
            menu.Popup += Menu_Popup;
            EventHandler onClick = Menu_Click;

            if (setCopy)
                menu.Add("MenuItems.ToPaste", onClick);

            menu.Add("MenuItems.Refresh", onClick);
            menu.Add("ListMenu.RemoveIt", onClick);
            listView.ContextMenu = menu;
        }

        private void Menu_Popup(object sender, EventArgs ea)
        {
            // With nothing selected every entry is disabled; otherwise Refresh is always enabled,
            // ToPaste needs an item that can be opened, and RemoveIt needs MainForm's permission
            // for itemsIndex.
            bool hasItem = listView.SelectedItemID > 0;
            System.Collections.IEnumerator items = MenuItemEx.GetEnumerator(sender);
            while (items.MoveNext())
            {
                // The tags compared here match the final segments of the keys passed to menu.Add.
                MenuItem item = (MenuItem)items.Current; string tag = Strings.LastName(item);
                item.Enabled = hasItem && (tag == "Refresh" || (tag == "ToPaste" && dataItem.CanOpen) || (tag == "RemoveIt" && MainForm.MayDeleteRows(itemsIndex)));
            }
        }

        private void Menu_Click(object sender, EventArgs ea)
        {
            string tag = Strings.LastName((MenuItem)sender);
            if (tag == "ToPaste") MainForm.CopyFileItem(dataItem.OpenPath);
            else if (tag == "Refresh") listView.UpdateItem(true);
            else if (tag == "RemoveIt") DeleteInListItem(true);
        }

        /// <summary>
        /// Acts only when the list has focus or the call comes from the menu. It returns true
        /// whenever a row was selected, even if deletion was refused or declined, so a caller can
        /// treat the request as handled.
        /// </summary>
        internal bool DeleteInListItem(bool menu)
        {
            ViewList view = listView;
            if (view != null && (view.Focused || menu))
            {
                int itemID = view.SelectedItemID; if (itemID > 0)
                {
                    int itemsIndex = this.itemsIndex;

                    if (MainForm.MayDeleteRows(itemsIndex) && MainForm.AskDeleteRows(itemsIndex, true))
                    {
                        VideoDatabase dB = database;
                        // The row is removed from the list's table and the change is written to
                        // the database straight away.
                        dB.RemoveDataRow(listTableName, itemID);
                        dB.UpdateTable(listTableName);

                        // Once the list is empty, the page reloads its own current row and
                        // republishes "Sort" so dependent views refresh.
                        if (!view.HasItems)
                        {
                            SetItemData();
                            SetItemValue("Sort", true);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region SyncVideo methods

        /// <summary>
        /// The check box spans the container's full width just above its bottom edge and starts
        /// checked; every toggle re-runs SyncIsChanged.
        /// </summary>
        protected void CreateVideoCheck(Control container)
        {
            CheckBox check = syncVideo = new NamedBox("SyncFile");
            check.Parent = container; check.Width = container.Width; check.Top = container.Bottom - check.Height - 1;
            check.TextAlign = check.CheckAlign = ContentAlignment.MiddleRight;
            check.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            check.Checked = true; check.CheckedChanged += CheckedChanged;
        }

        protected bool SyncVideo
        {
            // True only when the box is checked and a video ID has been set, so a checked box
            // alone does not mean syncing.
            get { return (syncVideo.Checked && videoID > 0); }
            set { syncVideo.Checked = value; }
        }

        protected void CheckedChanged(object sender, EventArgs ea)
        {
            SyncIsChanged();
        }

        #endregion
        #region SyncFlags methods

        /// <summary>
        /// Stacks new Flags and Lists check items for this table in one container as high as plus,
        /// then adds a row of three controls: that container, plus, and either next or a second
        /// container holding next and last. Every item, including the new ones, gets ResetData on
        /// its label command, and the new items are returned through the out parameters.
        /// </summary>
        protected void SetFlagsLists(string flagsTable, string listsTable, CheckItem plus, CheckItem next, CheckItem last, string lastName, int count, out CheckItem flags, out CheckItem lists)
        {
            CheckItem newFlags = new CheckItem("Flags", flagsTable, tableName), newLists = new CheckItem("Lists", listsTable, tableName);
            newFlags.VisibleCount = plus.VisibleCount = newLists.VisibleCount = next.VisibleCount = count;

            Control controlA = new ForControls();
            newLists.Dock = newFlags.Dock = DockStyle.Fill; newLists.Parent = newFlags.Parent = controlA; controlA.Height = plus.Height;

            if (last != null)
            {
                last.VisibleCount = count;
                Control controlC = new ForControls();
                next.Dock = last.Dock = DockStyle.Fill; next.Parent = last.Parent = controlC; controlC.Height = plus.Height;

                AddLastItem(new TriControls(controlA, plus, controlC, itemsGapX));
                // The extra image box for lastName is added only in the three-item case.
                SetImageBox(lastName, "NewSea", false, 3);
                SetResetData(last);
            }
            else
                AddLastItem(new TriControls(controlA, plus, next, itemsGapX));

            SetImageBox("ForFlags", "Yellow", true, 2);
            SetResetData(newFlags); SetResetData(next);
            SetResetData(newLists); SetResetData(plus);

            flags = newFlags; lists = newLists;
        }

        #endregion
        #region Image methods

        /// <summary>
        /// Called with 0 when the page becomes visible and with 1 and 2 before and after an item
        /// change; the base only shows the media legend for items that have media.
        /// </summary>
        protected virtual void SetReadOnly(int kind)
        {
            if (hasMedia != null)
                hasMedia.Visible = WithItem && dataItem.WithMedia;
        }

        protected void SetHasMedia(LineItem lineItem)
        {
            lineItem.AddControl(hasMedia = new Legend("HMedia", false), false, 0);
        }

        protected bool HasImages
        {
            get { return photoBox != null; }
        }

        /// <summary>
        /// Column of the current row that holds the default image: CoverID for film covers, FShotID
        /// for film shots, PhotoID for every other table.
        /// </summary>
        protected string FieldID
        {
            get { return ForCovers ? "CoverID" : ForFilms ? "FShotID" : "PhotoID"; }
        }

        protected int ImagesType
        {
            // For films it reads the radio group, so CreatePhotoItems must have run first; other
            // tables always use type 0.
            get { return ForFilms ? imageType.Value : 0; }
        }

        protected bool ForCovers
        {
            get { return ForFilms && ImagesType == 0; }
        }

        protected int ImageID
        {
            get { return GetItemID(FieldID); }
        }

        /// <summary>
        /// MaxWidth is the width above which stretching is suggested, and NewWidth is the width
        /// stretching targets; both come from separate settings for covers, shots and other photos.
        /// </summary>
        protected int MaxWidth
        {
            get { return ForCovers ? AppSettings.ForCoverWidth : ForFilms ? AppSettings.ForShotsWidth : AppSettings.ForPhotoWidth; }
        }

        protected int NewWidth
        {
            get { return ForCovers ? AppSettings.SetCoverWidth : ForFilms ? AppSettings.SetShotsWidth : AppSettings.SetPhotoWidth; }
        }

        /// <summary>
        /// The getter reports whether the stretch controls are shown; the setter does nothing until
        /// forWidth exists, and shows the computed size label only for covers.
        /// </summary>
        protected bool CanStretch
        {
            get { return setWidth != null && setWidth.Visible; }
            set
            {
                if (forWidth != null)
                {
                    setWidth.Visible = forWidth.Visible = value;
                    toHeight.Visible = value && ForCovers;
                }
            }
        }

        /// <summary>
        /// Creates the photo panel: a cover/shot selector for films, starting on covers, or
        /// photo-info editing for other tables. It then builds the PhotoManager over the image and
        /// link tables, wires its events, lays everything out and starts with the stretch controls
        /// hidden.
        /// </summary>
        protected void CreatePhotoItems()
        {
            NewInGroup(1);

            PhotoManager photos; RadioGroup imageType; Label infoText; PhotoBox photo; PrevNext prevNext;
            this.infoText = infoText = new Label();
            photoBox = photo = new PhotoBox(true);
            this.prevNext = prevNext = new PrevNext();
            setWidth = new NamedBox("SetWidth");
            toHeight = new Label();

            // ShowLabels is a static switch on LineItem, turned off only while forWidth is built
            // and turned back on right after.
            LineItem.ShowLabels = false;
            forWidth = new UpDnItem("ForWidth");
            LineItem.ShowLabels = true;
            forWidth.SetValues(200, 990, 10);

            string imagesTable;
            if (ForFilms)
            {
                imagesTable = linksName = "Covers";
                this.imageType = imageType = new RadioGroup(imageTypes, true, itemsStep / 2);
                imageType.Value = 0;
                imageType.Top = inGroupTop;
                imageType.Left = inGroupLeft;
                imageType.Parent = itemGroup;
                imageType.ValueChanged += ImageType_Changed;
            }
            else
            {
                imagesTable = "Photos";
                // Person photos are linked through PPhotos and all other non-film photos through
                // FPhotos, while the images themselves always go in Photos.
                linksName = ForNames ? "PPhotos" : "FPhotos";
                photo.CanEditInfo = true;
            }
            this.photos = photos = new PhotoManager(photo, prevNext, infoText, imagesTable, linksName);

            // Showing or replacing an image hides the stretch controls; only a freshly chosen
            // image offers them again, in Image_NewImageSet.
            EventCallback callback = Images_NotSetSize;
            photos.NewImageIsShown += callback;
            photos.ImageIsReplaced += callback;

            photos.SetDefaultImage += Images_SetDefault;
            photos.NewImageBeAdded += Images_BeNewImage;
            photos.NewImageIsAdded += Images_IsNewImage;
            photo.NewImageSet += Image_NewImageSet;
            photo.EditInfoSet += Image_EditInfoSet;

            controlB = new ForControls();
            photo.Parent = itemGroup;
            // Every control in the bottom row takes forWidth's height, so the row lines up.
            controlB.Height = infoText.Height = toHeight.Height = prevNext.Height = setWidth.Height = forWidth.Height;
            AddLastItem(controlB);
            
            LayoutPhotoItems();
            CanStretch = false;
        }

        /// <summary>
        /// Covers get a tall picture right of the label column, with the info text, navigator and
        /// width controls stacked in that column and controlB collapsed to zero height. Shots and
        /// photos get a wide picture with those controls in a single row inside controlB.
        /// </summary>
        protected void LayoutPhotoItems()
        {
            SetInGroup(1); itemGroup.SuspendLayout();
            PhotoBox photo = photoBox;
            PrevNext prevNext = this.prevNext;
            UpDnItem forWidth = this.forWidth;
            CheckBox setWidth = this.setWidth;
            bool largeFonts = Program.LargeFonts;
            RadioGroup imageType = this.imageType;
            Control controlB = this.controlB;
            Label infoText = this.infoText, toHeight = this.toHeight;

            if (ForCovers)
            {
                controlB.Height = 0;
                int leftWidth;
                float sized = photo.Sized = AppSettings.CoverInHeight;
                photo.Height = inGroupBottom - (photo.Top = inGroupTop);
                photo.Width = itemGroup.Width - inGroupRight - (photo.Left = inGroupLeft + (leftWidth = labelWidths[1]));

                // For a 1.4 height-to-width ratio the box is narrowed to match: client 300x400
                // gives 400/1.4 = 285.7, rounded to 286, so the excess is 14; if itemsStep is
                // above 14 the picture narrows by 14, moves right by 14, and the left column
                // widens by 14.
                if (sized == 1.4f)
                {
                    Size size = photo.ClientSize;
                    int excess = size.Width - Convert.ToInt32(size.Height / sized);
                    if (excess > 0 && excess < itemsStep)
                    {
                        photo.Width -= excess;
                        photo.Left += excess;
                        leftWidth += excess;
                    }
                }

                infoText.Left = toHeight.Left = 0;
                prevNext.Left = setWidth.Left = forWidth.Left = inGroupLeft;
                infoText.Width = toHeight.Width = photo.Left;
                prevNext.Width = leftWidth - itemsStep;
                setWidth.Width = imageType.Width = leftWidth;
                forWidth.Width = prevNext.Width - 2;

                int gap = baseSize - 8;
                prevNext.Top = inGroupBottom - prevNext.Height;
                infoText.Top = prevNext.Top - infoText.Height - gap;
                // The width check box starts at the group's vertical middle, and the spinner and
                // size label follow below it, each separated by gap.
                setWidth.Top = itemGroup.Height / 2;
                forWidth.Top = setWidth.Bottom + gap;
                toHeight.Top = forWidth.Bottom + gap;

                imageType.Vertical = true;
                imageType.SetHeight(4);

                infoText.TextAlign = toHeight.TextAlign = ContentAlignment.MiddleCenter;
                setWidth.Anchor = forWidth.Anchor = toHeight.Anchor = infoText.Anchor = prevNext.Anchor = imageType.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                photo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                infoText.Parent = prevNext.Parent = toHeight.Parent = setWidth.Parent = forWidth.Parent = itemGroup;
            }
            else
            {
                photo.Sized = 0f;
                toHeight.Visible = false;
                if (ForFilms)
                {
                    imageType.Vertical = false;
                    // For film shots the selector lies flat above the picture, so itemTop moves
                    // down by its height.
                    itemTop += imageType.SetHeight(4);
                    imageType.Width = itemWidth / 2;
                    imageType.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    controlB.Height = forWidth.Height;
                }

                photo.Top = itemTop;
                photo.Height = itemBottom - itemTop;
                photo.Left = inGroupLeft;
                photo.Width = itemWidth;

                infoText.Parent = prevNext.Parent = setWidth.Parent = forWidth.Parent = controlB;
                infoText.Width = largeFonts ? 99 : 90;
                setWidth.Width = largeFonts ? 90 : 80;
                prevNext.Width = 80;
                forWidth.Width = 55;
                infoText.Top = prevNext.Top = setWidth.Top = forWidth.Top = 0;

                infoText.Left = controlB.Width - infoText.Width;
                infoText.TextAlign = ContentAlignment.MiddleRight;
                prevNext.Left = 0;

                prevNext.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                infoText.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                forWidth.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                photo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                // Centres the width controls in the space left over: for itemWidth 400 with widths
                // 80, 90, 80 and 55, the leftover is 95, so setWidth starts 47 + itemsGapX to the
                // right of prevNext.
                setWidth.Left = prevNext.Right + (itemWidth - prevNext.Width - infoText.Width - setWidth.Width - forWidth.Width) / 2 + itemsGapX;
                forWidth.Left = setWidth.Right;
            }
            itemGroup.ResumeLayout();
            // Folders are reloaded because covers and shots keep separate folders.
            LoadInitialFolder();
        }

        private void Images_NotSetSize()
        {
            CanStretch = false;
        }

        /// <summary>
        /// Pending control edits are committed first; the new default image ID is then only placed
        /// in the row and is not saved to the database here.
        /// </summary>
        private void Images_SetDefault()
        {
            EndCurrentEdit(); SetItem(FieldID, photos.ImageID);
        }

        private void Image_EditInfoSet()
        {
            PreparePhotoInfo(false);
        }

        /// <summary>
        /// With a saved item, the first image added becomes the default; for non-film tables a link
        /// row is also added and the photo info dialog opens.
        /// </summary>
        private void Images_IsNewImage()
        {
            PhotoManager photos = this.photos;
            if (HasItem)
            {
                if (ImageID == 0)
                {
                    Images_SetDefault();
                    photos.DefaultImage();
                }

                if (!ForFilms)
                {
                    database.AddPhotoRow(itemID, photos.ImageID, linksName);
                    PreparePhotoInfo(true);
                }
            }
            CanStretch = false;
        }

        /// <summary>
        /// Remembers the folder the image came from for the next browse of the same kind, then
        /// decides whether to offer stretching.
        /// </summary>
        private void Image_NewImageSet()
        {
            PhotoBox photo = photoBox;
            string folder = photo.InitialFolder;
            int imageHeight = photo.Image.Height;
            int imageWidth = photo.Image.Width;

            Config config = Config.Current;
            if (ForFilms)
            {
                if (ForCovers)
                    config.PictureFolder = folder;
                else
                    config.ShotsFolderIn = folder;
            }
            else if (ForNames)
                config.PhotoFolderIn = folder;
            else
                config.ImageFolderIn = folder;

            int fitWidth = imageWidth, fitHeight = imageHeight;
            // Pre-checks stretching when the image is wider than the limit for its kind.
            setWidth.Checked = imageWidth > MaxWidth;
            if (ForCovers)
            {
                int coverWidth = AppSettings.SetCoverWidth;
                float inHeight = AppSettings.CoverInHeight;

                // CoverInHeight is height over width: 500x600 at 1.4 gives byWidth 700 and
                // byHeight 429, which is under 500, so the label reads "429 x 600"; 400x700 gives
                // byHeight 500, not under 400, and byWidth 560 under 700, so it reads "400 x 560".
                int byWidth = Convert.ToInt32(inHeight * imageWidth)
                  , byHeight = Convert.ToInt32(imageHeight / inHeight);

                if (byHeight < imageWidth)
                    fitWidth = byHeight;
                else if (byWidth < imageHeight)
                    fitHeight = byWidth;

                toHeight.Text = string.Format("{0} x {1}", fitWidth, fitHeight);
                Strings.SetToolTipText(toHeight, Strings.GetToolTip("ToHeight", coverWidth, Convert.ToInt32(coverWidth * inHeight)));
            }
            // Stretching is offered only when the setting allows it and the image is wider than
            // the target width or, for covers, is not already in cover proportions.
            CanStretch = AppSettings.StretchItems && (imageWidth > NewWidth || fitWidth != imageWidth || fitHeight != imageHeight);
        }

        /// <summary>
        /// Runs before a new image is stored. The image is stretched to forWidth either because the
        /// user chose it (setting on, controls shown, box checked) or because the setting is off
        /// and the image is wider than MaxWidth. Only the user's choice is saved back as that
        /// kind's stretch flag and width.
        /// </summary>
        private void Images_BeNewImage()
        {
            PhotoManager photos = this.photos;
            int maxWidth = MaxWidth;
            int width = forWidth.Value;
            bool stretch = AppSettings.StretchItems && CanStretch && setWidth.Checked;
            // The assignment stores the decision in the manager and also drives the if.
            if (photos.StretchImages = stretch || (!AppSettings.StretchItems && photoBox.Image.Width > maxWidth))
            {
                photos.SetStretchMode(true, width, width);
                if (stretch)
                {
                    if (ForCovers)
                    {
                        AppSettings.StretchCovers = true;
                        AppSettings.SetCoverWidth = width;
                    }
                    else if (ForFilms)
                    {
                        AppSettings.StretchShots = true;
                        AppSettings.SetShotsWidth = width;
                    }
                    else
                    {
                        AppSettings.StretchPhotos = true;
                        AppSettings.SetPhotoWidth = width;
                    }
                }
            }
        }

        /// <summary>
        /// Points the manager at the covers or shots tables, lets the box delete only shots, then
        /// relays out, reloads the stretch settings and reloads the item's images, in that order.
        /// </summary>
        private void ImageType_Changed(string name)
        {
            PhotoManager photos = this.photos;
            int type = ImagesType;
            linksName = photos.linksName = photos.tableName = imageTypes[type];
            photoBox.CanDeleteIt = type != 0;
            LayoutPhotoItems();
            SetAppSettings();
            SetImageItems();
        }

        /// <summary>
        /// The "In" folders set here are the same ones Image_NewImageSet updates, so each kind
        /// reopens where its last image came from.
        /// </summary>
        protected void LoadInitialFolder()
        {
            PhotoBox photo = photoBox;
            Config config = Config.Current;
            if (ForFilms)
            {
                if (ForCovers)
                {
                    photo.SaveImageFolder = config.CoverFolderEx;
                    photo.InitialFolder = config.PictureFolder;
                }
                else
                {
                    photo.SaveImageFolder = config.ShotsFolderEx;
                    photo.InitialFolder = config.ShotsFolderIn;
                }
            }
            else if (ForNames)
            {
                photo.SaveImageFolder = config.PhotoFolderEx;
                photo.InitialFolder = config.PhotoFolderIn;
            }
            else
            {
                photo.SaveImageFolder = config.ImageFolderEx;
                photo.InitialFolder = config.ImageFolderIn;
            }
        }

        /// <summary>
        /// Opens the info form on the Photos row of the shown image; the image info is refreshed
        /// when the form reports a change, and always for a newly added photo.
        /// </summary>
        protected void PreparePhotoInfo(bool newPhoto)
        {
            PhotoManager photos = this.photos;
            SetPhotoForm form = (SetPhotoForm)BaseForm.GetForm("SetPhotoForm", this);
            form.DataRow = database.GetDataRow("Photos", photos.ImageID);

            form.Photo = photoBox.Image;
            if (form.RequestValues() || newPhoto)
                photos.ShowImageInfo(false);
        }

        protected void SetAppSettings()
        {
            // The check box takes the kind's stretch flag and the spinner takes its target width,
            // and both are passed to the manager with MaxWidth.
            photos.SetStretchMode(setWidth.Checked = ForCovers ? AppSettings.StretchCovers : ForFilms ? AppSettings.StretchShots : AppSettings.StretchPhotos, MaxWidth, forWidth.Value = NewWidth);
        }

        /// <summary>
        /// Adding images is allowed only for a saved item (positive itemID); otherwise the manager
        /// is reset with ID 0 and no title.
        /// </summary>
        protected void SetImageItems()
        {
            if (HasImages)
            {
                bool withItem = photoBox.CanAddImage = HasItem;
                photos.ResetImages(itemID, withItem ? ImageID : 0, withItem ? dataItem.ToString() : null);
                CanStretch = false;
            }
        }

        /// <summary>
        /// The read-only state and images are refreshed before the base raises VisibleChanged.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs ea)
        {
            if (Visible)
            {
                SetReadOnly(0);
                SetImageItems();
            }
            base.OnVisibleChanged(ea);
        }

        /// <summary>
        /// After options change, folders and stretch settings are reloaded, but only for pages with
        /// a photo panel.
        /// </summary>
        public override void SetOptions()
		{
			base.SetOptions();
            if (HasImages)
            {
                LoadInitialFolder();
                SetAppSettings();
            }
		}

        #endregion
        #region Properties

        public string MovieName
        {
            set { movieName = value; }
        }

        public string VideoName
        {
            set { videoName = value; }
        }

        public string FriendName
        {
            set { friendName = value; }
        }

        /// <summary>
        /// Setting the value already held does nothing; a different value is stored first, so the
        /// hook sees the new ID.
        /// </summary>
        public int MovieID
        {
            set
            {
                if (movieID != value)
                {
                    movieID = value;
                    MovieIsChanged();
                }
            }
        }

        public int VideoID
        {
            set
            {
                if (videoID != value)
                {
                    videoID = value;
                    VideoIsChanged();
                }
            }
        }

        public int PersonID
        {
            set
            {
                if (personID != value)
                {
                    personID = value;
                    PersonIsChanged();
                }
            }
        }

        public int FriendID
        {
            set
            {
                if (friendID != value)
                {
                    friendID = value;
                    FriendIsChanged();
                }
            }
        }

        public int ActionID
        {
            set
            {
                if (actionID != value)
                {
                    actionID = value;
                    ActionIsChanged();
                }
            }
        }

        public bool NotItem
        {
            get { return (itemID == 0); }
        }

        public bool HasItem
        {
            get { return (itemID > 0); }
        }

        /// <summary>
        /// True while the current row view is a row added by AddNew whose edit has not been ended.
        /// </summary>
        public bool IsNewRow
        {
            get
            {
                DataRowView view = DataRowView;
                return (view != null && view.IsNew);
            }
        }

        /// <summary>
        /// Checks the row state instead, so it stays true after the edit ends until the table
        /// accepts its changes.
        /// </summary>
        public bool AddedRow
        {
            get
            {
                DataRow row = dataRow;
                return (row != null && row.RowState == DataRowState.Added);
            }
        }

        public bool IsNewItem
        {
            get { return (HasItems && IsNewRow); }
        }

        /// <summary>
        /// The page's Tag serves as the on/off flag; changing it re-runs SyncIsChanged only when a
        /// movie ID is set.
        /// </summary>
        public bool SyncMovie
        {
            get { return (Tag != null && movieID > 0); }
            set
            {
                this.Tag = value ? "" : null;
                if (movieID > 0) SyncIsChanged();
            }
        }

        #endregion
        #region DataRow methods

        public int GetItemID()
        {
            return DataTables.GetItemID(dataRow);
        }

        public int GetItemID(string fieldName)
        {
            return DataTables.GetInt32(dataRow, fieldName);
        }

        public string GetItemString(string fieldName)
        {
            return DataTables.GetString(dataRow, fieldName);
        }

        public DateTime GetDateTime(string fieldName)
        {
            return DataTables.GetDateTime(dataRow, fieldName);
        }

        public int IndexInTable(string fieldName)
		{
			return DataTables.IndexInTable(dataTable, fieldName);
		}

        /// <summary>
        /// Writes nothing when no row is loaded.
        /// </summary>
        public void SetItem(string fieldName, object item)
        {
            DataRow row = dataRow;
            if (row != null)
                row[fieldName] = item;
        }

        /// <summary>
        /// Alt without Ctrl toggles the website sort setting. Otherwise, for a saved item, Ctrl or
        /// an empty field saves pending edits before opening its site IDs, passing whether Shift is
        /// held, and then recolours the link.
        /// </summary>
        protected void ItemSites(object control)
        {
            if (Common.IsAlt && !Common.IsControl)
                AppConfig.ToggleData("SortWebsiteItems");
            else if (WithItem && !IsNewItem)
                if (Common.IsControl || ((LineItem)control).IsEmpty)
                {
                    SaveInPageEdit();
                    MainBase.TheForm.ShowInSiteIDs(dataItem, Common.IsShift);
                    HasItemSites();
                }
        }

        protected void HasItemSites()
        {
            LineItem link = siteUrl;
            DataItem item = dataItem;
            // The link gets the warning colour only for a saved item that has no site IDs and
            // whose kind the database can fill in.
            if (link != null) link.Named.ForeColor = (!WithItem || IsNewItem || item.SiteIDs || !database.CanSetItemIDs(item is FilmDataItem)) ? SystemColors.WindowText : AppSettings.NoInSiteItems;
        }

        protected void SetResetData(LineItem control)
        {
            control.LabelCommand += ResetData;
        }

        /// <summary>
        /// Ctrl-click, with the setting on, resets the field from the row, passing whether Shift is
        /// held; a plain click while the form has focus opens the table of combo and check items or
        /// focuses any other item.
        /// </summary>
        protected void ResetData(object control)
        {
            DataRow row = dataRow;
            LineItem item = (LineItem)control;
            if (AppSettings.ResetValues && row != null && Common.IsControl)
                item.ResetDataValue(row, Common.IsShift);
            else if (Common.IsNone && FindForm().ContainsFocus)
            {
                if (item is ComboItem || item is CheckItem)
                    item.WithTableClicked();
                else
                    item.Focus();
            }
        }

        #endregion
        #region Local methods

        /// <summary>
        /// Ends the edit of an existing row but drops a new unsaved one, then tears down the list.
        /// </summary>
        public void EndInPageEdit()
        {
            if (!IsNewItem)
                EndCurrentEdit();
            else
                CancelCurrentEdit();

            ViewList view = listView;
            if (view != null)
                view.DestructList();
        }

        /// <summary>
        /// Removes a new row, or restores the original values of an existing one, then returns to
        /// the shown ID if positive or otherwise to prevID: showing 12 and adding sets prevID to
        /// 12, and cancelling repositions on row 12.
        /// </summary>
        public void CancelCurrentEdit()
        {
            if (HasItems)
            {
                bool withNew = IsNewItem;
                CurrencyManager cursor = cursorManager;

                if (withNew)
                    cursor.RemoveAt(cursor.Position);
                else
                    cursor.CancelCurrentEdit();

                int itemID = this.itemID; if (itemID <= 0) itemID = prevID;
                if (withNew && itemID > 0)
                    SyncToItem(0, itemID, true);
                else
                    SetItemData();
            }
        }

        /// <summary>
        /// Control values are written before the edit ends so they reach the row, and a new edit is
        /// opened afterwards so later changes can still be cancelled.
        /// </summary>
        public void EndCurrentEdit()
        {
            if (HasItems)
            {
                WriteValues();
                cursorManager.EndCurrentEdit();
                BeforeUpdate();
                DataRowView.BeginEdit();
            }
        }

        public void SaveInPageEdit()
        {
            VideoDatabase dB = database;
            string tableName = this.tableName, valueName = this.valueName;
            // IsNewItem is read before EndCurrentEdit, because ending the edit clears the row's
            // new state.
            bool withAdd = IsNewItem;

            EndCurrentEdit();
            if (withAdd)
                SyncToItem(dB.UpdateTable(tableName, dataRow));
            else if ((!ForFilms || dB.SetFromFilms()) &&
                     dB.UpdateTable(tableName) != 0 &&
                     valueName != null && WithItem)
                     SetItemValue(valueName + "Title", dataItem.ToString());
        }

        /// <summary>
        /// Remembers the shown ID so CancelCurrentEdit can come back to it, then adds a row and
        /// loads it.
        /// </summary>
        public virtual void AddNewRecord()
        {
            prevID = itemID;
            cursorManager.AddNew();
            SetItemData();
        }

        protected virtual void BeforeUpdate()
        {
        }

        protected virtual void MovieIsChanged()
        {
        }

        protected virtual void VideoIsChanged()
        {
        }

        protected virtual void PersonIsChanged()
        {
        }

        protected virtual void FriendIsChanged()
        {
        }

        protected virtual void ActionIsChanged()
        {
        }

        #endregion
        #region Overriden Form

        protected DataPage(string name)
            : base(name)
        {
            // The page's name doubles as the table it binds to.
            tableName = name;
        }

        /// <summary>
        /// Gets the table and its cursor from the form's binding context; with zero or one row the
        /// row is loaded directly, otherwise only the DataView is captured here.
        /// </summary>
        public override void BindControls()
        {
            VideoDatabase dB = database;
            dataTable = dB.GetDataTable(tableName);
            cursorManager = (CurrencyManager)BindingContext[dB.DataSet, tableName];

            if (cursorManager.Count <= 1)
                SetItemData();
            else
                SetDataView();
        }

        /// <summary>
        /// The view is taken from the first current row and then kept; with no rows it stays null
        /// and later calls try again.
        /// </summary>
        private bool SetDataView()
        {
            if (dataView == null)
            {
                DataRowView item = DataRowView;
                if (item != null)
                    dataView = item.DataView;
            }
            return (dataView != null);
        }

        #endregion
        #region Synchronization methods

        /// <summary>
        /// Does nothing when the page already shows that ID.
        /// </summary>
        public void SyncToItem(int itemID)
        {
            if (this.itemID != itemID)
                SyncToItem(0, itemID, false);
        }

        /// <summary>
        /// Searches the named column instead of the first, and never takes the early return in the
        /// private overload.
        /// </summary>
        public void SyncToItem(string fieldName, int itemID)
        {
            SyncToItem(IndexInTable(fieldName), itemID, false);
        }

        /// <summary>
        /// Scans the visible, filtered rows in order and moves the cursor to the first match. The
        /// current row is reloaded even when the ID is not positive or nothing matches, so ID 0
        /// just refreshes the row already shown.
        /// </summary>
        private void SyncToItem(int fieldIndex, int itemID, bool force)
        {
            if (itemID > 0 && SetDataView())
            {
                if (!force && fieldIndex == 0 && this.itemID == itemID)
                    return;

                for (int index = 0; index < dataView.Count; index++)
                    if ((int)dataView[index][fieldIndex] == itemID)
                    {
                        SetCursorPosition(index);
                        break;
                    }
            }
            SetItemData();
        }

        protected void SetItemData()
        {
            DataRowView item = DataRowView;
            dataRow = item != null ? item.Row : null;
            // Mono's CurrencyManager, unlike .NET's, does not begin an edit of the current row, so
            // the typed values would go straight into the row and Back could not drop them.
            if (item != null) item.BeginEdit();
            itemID = GetItemID();
            ItemIsChanged();
        }

        /// <summary>
        /// The item counts as changed when a positive ID differs from the last one, or when the
        /// item's text is non-empty and differs. Renaming item 5 and reloading it republishes its
        /// values, while images and ItemChanged are refreshed every time.
        /// </summary>
        internal virtual void ItemIsChanged()
        {
            int itemID = this.itemID; if (itemID == 0)
            {
                dataItem = null;
                currentName = null;
            }
            SetReadOnly(1);

            bool changed = itemID > 0 && itemID != currentID;
            currentID = itemID;

            if (itemID != 0)
            {
                // Once a row is loaded, the pending return target is cleared so a later cancel
                // does not jump to a stale item.
                prevID = 0;
                SetDataItem();

                string currentName = dataItem.ToString();
                changed |= !Common.IsEmpty(currentName) && this.currentName != currentName;
                this.currentName = currentName;
            }
            if (changed) SetItemValues();
            SetImageItems();
            SetReadOnly(2);
            Common.Callback(ItemChanged);
        }

        /// <summary>
        /// Mono's CurrencyManager ends an edit, or moves, without first taking the controls' values
        /// into the row as .NET's does; the bindings write them here.
        /// </summary>
        private void WriteValues()
        {
            foreach (Binding binding in cursorManager.Bindings)
                binding.WriteValue();
        }

        /// <summary>
        /// Does nothing when already at the position; control values are written before moving, and
        /// any exception from the write or move is swallowed, leaving the cursor where it was.
        /// </summary>
        private void SetCursorPosition(int position)
        {
            CurrencyManager cursor = cursorManager;
            if (cursor != null && cursor.Position != position)
                try
                {
                    WriteValues();
                    cursor.Position = position;
                }
                catch
                {
                }
        }

        protected abstract void SetDataItem();

        /// <summary>
        /// With valueName "X" it publishes "XName" and "XID", always preceded by Sender set to
        /// "Cards".
        /// </summary>
        protected void SetItemValues()
        {
            string valueName = this.valueName;
            if (valueName != null)
            {
                Current.SetValue("Sender", "Cards");
                Current.SetValue(valueName + "Name", currentName);
                Current.SetValue(valueName + "ID", currentID);
                if (syncTable)
                    Current.SetValue(tableName, currentID);
            }
        }

        protected static void SetItemValue(string name, object value)
        {
            Current.SetValue("Sender", "Cards");
            Current.SetValue(name, value);
        }

        #endregion
        #region Global player methods

        public bool CanOpenCurrentItem
        {
            get { return WithItem && dataItem.CanOpen; }
        }

        /// <summary>
        /// From the toolbar, Alt+Ctrl shows media info instead of playing; nothing happens when the
        /// item cannot be opened.
        /// </summary>
        public void OpenCurrentItem(bool fromTool)
        {
            DataItem dataItem = this.dataItem;
            if (CanOpenCurrentItem)
                if (fromTool && Common.IsAlt && Common.IsControl)
                    MainForm.ShowMediaInfo(dataItem);
                else
                    MainForm.PlayVideo(dataItem, fromTool);
        }

        #endregion
        #region Filter methods

        /// <summary>
        /// Built by SetViewFilter and AddDataFilter and applied to the view only by SetDataFilter.
        /// </summary>
        protected string rowFilter;

        protected void AddDataFilter(string name, int itemID)
        {
            rowFilter = SqlStrings.AddFilterString(rowFilter, name, itemID);
        }

        protected void SetViewFilter(bool setIt)
        {
            // Restarts the filter from scratch, so earlier AddDataFilter parts are dropped; it
            // filters by FilmID only when movie syncing is on and the table has that column.
            rowFilter = (SyncMovie && IndexInTable("FilmID") >= 0) ? SqlStrings.FilterString("FilmID", movieID) : "";
            SetDataFilter(setIt);
        }

        protected virtual void SetDataFilter(bool setIt)
        {
            if (SetDataView())
            {
                string tableName = this.tableName;
                // Filters apply only to Actions and Media, and only when setIt is true and the
                // filter differs from the view's.
                if (setIt && (tableName == "Actions" || tableName == "Media") && dataView.RowFilter != rowFilter)
                {
                    // Skips the case where both filters are empty, such as null against "", which
                    // would otherwise count as different.
                    if (!Common.IsEmpty(rowFilter) || !Common.IsEmpty(dataView.RowFilter))
                    {
                        dataView.RowFilter = rowFilter;
                        // Changing the filter can change the current row, so it is reloaded.
                        SetItemData();
                    }
                }
            }
        }       

        #endregion

    }
