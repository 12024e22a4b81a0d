/// <summary>
/// Page for media file records. It adds disk type, media type and language combos, a row of flags,
/// date and size, a video check, and a list of media items. The list and the data filter follow the
/// synced movie and video: SyncMovie limits items to the current film and SyncVideo to the current
/// video. A change to either synced value refreshes the page only while that sync is on.
/// </summary>
internal class MediaPage : MediaBasePage {
	private int mediaID;

	public MediaPage() : base("Media") {}

	public override void CreateControls() {
		// The table name is read before base.CreateControls runs.
		string table = this.tableName;

		// valueName must be set before base.CreateControls builds the items.
		valueName = "Media";

		base.CreateControls();
		int gapX = itemsGapX;

		ItemsPage.NotLineLayout();
		SetInGroup(0);
		itemGroup.Name = "Media";
		itemTop += (Program.LargeFonts) ? 1: 2;


		AddLineItem(new TriControls(
			new ComboItem("DiskType", "DiskTypes", table),
			new ComboItem("Type", "MediaTypes", table),
			new ComboItem("Language", "Languages", table),
			gapX
		));

		CheckItem flags = this.flags = new CheckItem("Flags", "MediaFlags", table);
		ShownItem date = this.date = new ShownItem("Date");
		ShownItem size = this.size = new ShownItem("MediaSize");

		flags.VisibleCount = 6;
		// The grouping container takes the flags' height and holds the size field and the video
		// check in the third slot.
		System.Windows.Forms.Control grouping = new ForControls();
		grouping.Height = flags.Height;
		AddLastItem(new TriControls(flags, date, grouping, gapX));

		// locate size
		size.Parent = grouping;
		size.Width = grouping.Width;
		// Size and date are aligned to the top of the flags control.
		size.Top = date.Top = flags.Control.Top;

		CreateVideoCheck(grouping);

		ItemsPage.ForLineLayout();
		SetInGroup(1);

		if(!AppSettings.VideoQuality) {
			// Without the quality setting, info goes here, sized to the grouping height less the
			// date's top.
			info.Height = (grouping.Height - date.Top);
			AddLastItem(info);
		}
		ViewList listView = CreateListView(
			"Media",
			Common.GetArray("Name", "Date"), Common.GetArray("String", "Date"),
			"Film", "Folder", "ShownSize"
		);
		listView.FilterItems += this.ListView_FilterItems;
		listView.CanDragDrop = true;

		this.focusControl = info;
		SetListViewMenu(1, true);

		date.ReadOnly = true;
		size.ReadOnly = true;
		date.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		size.TextAlign = System.Drawing.ContentAlignment.TopCenter;

		date.LabelCommand += Date_LabelClick;
		SetResetData(flags);
		info.TabIndex = 33;
	}

	protected override void ToChangeItem(MediaBaseItem nextItem, MediaBaseItem prevItem, SetFilesForm setMediaForm) {
		base.ToChangeItem(nextItem, prevItem, setMediaForm);
		MediaDataItem next = (MediaDataItem)nextItem;
		MediaDataItem prev = (MediaDataItem)prevItem;

		// The video link comes from the page only when the form marks the video current. Otherwise
		// the previous video is kept.
		next.VideoID = (setMediaForm != null && setMediaForm.CurrentVideo) ?
			this.videoID: prev.VideoID;
		next.LanguageID = prev.LanguageID;
	}
	public override void AddNewRecord() {
		SetFilesForm setMediaForm = ShowMediaForm(true);
		if(setMediaForm != null && setMediaForm.FileExists) {
			int added = 0;

			bool video = Database.AddMediaItem(new FileItem(setMediaForm.FilePath),
				setMediaForm.CurrentMovie? this.movieID: 0,
				setMediaForm.CurrentVideo? this.videoID: 0, out added);

			// The MediaExists notice is shown only when the out count is positive and the call
			// returned false.
			if((added > 0) && !video) Common.ShowInfo("MediaExists");
		}
	}

	protected override void SetDataItem() {
		dataItem = MediaDataItem.FromDataRow(this.dataRow);
	}
	internal override void ItemIsChanged() {
		base.ItemIsChanged();
		ViewList listView = this.listView;

		// The list selection follows the current item. -1 clears it when there is none.
		if(NotItem) listView.SelectedIndex = -1;
		else listView.SelectedItemID = this.itemID;
		this.mediaID = this.itemID;
	}
	protected override void MovieIsChanged() {
		if(SyncMovie) SyncIsChanged();
	}
	protected override void VideoIsChanged() {
		if(SyncVideo) SyncIsChanged();
	}
	protected override void SetDataFilter(bool setIt) {
		// The video filter is added before the base applies the filter set.
		if(SyncVideo) AddDataFilter("VideoID", videoID);
		base.SetDataFilter(setIt);
	}
	private bool ListView_FilterItems(object item, string listName) {
		// A null item always passes. Each sync flag restricts the list only while it is on.
		if(item == null) return true;
		MediaDataItem media = (MediaDataItem)item;
		return (!SyncMovie || media.FilmID == movieID)
		&& (!SyncVideo || media.VideoID == videoID);
	}
}
