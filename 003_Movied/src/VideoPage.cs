/// <summary>
/// Page for video records. It holds codec combos, flags or file lists, read-only technical fields,
/// ratings when enabled, and an extra info field with a 3D check box. VideoIsChanged moves the page
/// to the synced video. AddNewRecord can move that video to an existing record and the movie to the
/// new record's film. The stream count is stored as one packed byte, and the binding handlers show
/// and accept it as "count - mode". A length typed as minutes is turned into hours, minutes and
/// seconds.
/// </summary>
internal class VideoPage : MediaBasePage {
	private ShownItem colorDepth;
	private ShownItem frameWidth, frameHeight;
	private ShownItem aspect, channels, streams;
	private ShownItem length, frames;
	private CheckItem lists;
	private RateItem vQuality, aQuality;
	private NamedBox video3D;

	public VideoPage() : base("Video") {}

	public override void CreateControls() {
		string table = this.tableName;
		bool largeFonts = Program.LargeFonts;
		this.valueName = "Video";
		this.syncTable = true;

		// The group 1 label width is set before base.CreateControls builds the items.
		this.labelWidths[1] = largeFonts ? 85 : 80;

		base.CreateControls();
		int gapX = itemsGapX;

		ItemsPage.NotLineLayout();
		SetInGroup(0);
		itemTop += largeFonts ? 1: 2;

		AddLineItem(new TriControls(
			new ComboItem("DiskType", "DiskTypes", table),
			new ComboItem("VideoCodec", "VideoCodecs", table),
			new ComboItem("AudioCodec", "AudioCodecs", table),
			gapX
		));

		SetFlagsLists("VideoFlags", "VideoLists",
			new CheckItem("Subtitles", "Languages", table), new CheckItem("Sounds", "Languages", table),
			null, null, 6,
		out this.flags, out this.lists);

		ItemsPage.ForLineLayout();
		SetInGroup(1);

		ShownItem date = this.date = new ShownItem("Date");
		ShownItem size = this.size = new ShownItem("MediaSize");
		frameWidth= new ShownItem("FrameWidth", table);
		frameHeight = new ShownItem("FrameHeight", table);
		length = new ShownItem("MediaLength", table);
		aspect = new ShownItem("Aspect");
		colorDepth = new ShownItem("Colors", table);
		frames = new ShownItem("Frames", table);
		vQuality = new RateItem("VRate", table);
		aQuality = new RateItem("ARate", table);
		channels = new ShownItem("Channels", table);
		streams = new ShownItem("StreamCount", table);

		AddLineItem(new TwoControls(date, size, gapX));
		AddLineItem(new TwoControls(length, aspect, gapX));
		AddLineItem(new TwoControls(frameWidth, frameHeight, gapX));
		AddLineItem(new TwoControls(colorDepth, frames, gapX));
		AddLineItem(new TwoControls(streams, channels, gapX));
		if(AppSettings.VideoQuality) {
			AddLineItem(new TwoControls(vQuality, aQuality, gapX));
			itemTop += largeFonts? 4: 2;
		}
		else {
			// Without ratings, info fills their place with the flags' height.
			info.Height = flags.Height;
			AddLastItem(info);
			itemTop += largeFonts? 3: 2;
		}
		ItemsPage.NotLineLayout();

		ShownItem infoPlus = this.infoPlus = new ShownItem("Plus", table);
		video3D = infoPlus.AddCheckBox("Video3D", 50);
		AddLineItem(new TwoControls(new ComboItem("SoundType", "SoundTypes", table), infoPlus, gapX));
		infoPlus.GetLowerUpper = true;

		this.SetHasMedia(info);

		if(AppSettings.CenterRights) {
			size.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			aspect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			frames.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			channels.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			aQuality.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			frameHeight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		}
		aspect.ReadOnly = true;
		date.ReadOnly = true;
		size.ReadOnly = true;

		SetResetData(vQuality);
		SetResetData(aQuality);
		SetResetData(infoPlus);
		info.TabIndex = 33;

		date.LabelCommand += Date_LabelClick;
		length.Control.LostFocus += Length_Correct;
	}
	protected override void VideoIsChanged() {
		if(itemID != videoID) SyncToItem(videoID);
	}
	protected override void SetDataItem() {
		dataItem = VideoDataItem.FromDataRow(this.dataRow);
	}
	internal override void ItemIsChanged() {
		// The 3D check box is written into the current item before the base refresh runs.
		this.BeforeUpdate();
		base.ItemIsChanged();

		bool readOnly = true;
		if(NotItem) {
			aspect.Text = null;
			Common.ClearCheck(video3D);
		}
		else {
			VideoDataItem data = (VideoDataItem)dataItem;
			// A nonzero media code makes the technical fields read-only.
			readOnly = (data.MediaCode != 0);

			video3D.Checked = data.Video3D;
			aspect.Text = data.Aspect;
			Length_Correct(null, null);
		}

		videoName = this.currentName;
		SetReadOnly(readOnly);
	}
	public void SetReadOnly(bool readOnly) {
		frameWidth.ReadOnly =
		frameHeight.ReadOnly =
		length.ReadOnly =
		channels.ReadOnly = NotItem? true: readOnly;
		// With an item, streams is editable when the item is not read-only or when its text holds
		// '-' (the packed form).
		streams.ReadOnly = NotItem || readOnly && !Common.HasIn(streams.Text, '-');
	}
	protected override void BeforeUpdate() {
		if(WithItem && video3D.Visible) {
			((VideoDataItem)dataItem).Video3D = video3D.Checked;
		}
	}

	private void Length_Correct(object sender, System.EventArgs ea) {
		string length = this.length.Text;
		// Text that already holds ':' is left alone. Otherwise it is read as minutes with optional
		// seconds after ',' or '.'.
		if(!Common.IsEmpty(length) && !Common.HasIn(length, ':')) {
			int minutes;
			int secs = 0;
			string[] text = length.Split(",.".ToCharArray());

			// Example: "95.30" gives 95 minutes and 30 seconds, which is 5730 seconds, stored as
			// "01:35:30". Zero or unparsable minutes change nothing.
			if(int.TryParse(text[0], out minutes) && minutes != 0) {
				if(text.Length > 1) int.TryParse(text[1], out secs);
				EndCurrentEdit();
				SetItem(
					"MediaLength", this.length.Text =
					new System.TimeSpan(0, 0, minutes * 60 + secs).ToString()
				);
			}
		}
	}

	public override void BindControls() {
		base.BindControls();

		System.Windows.Forms.Binding binding = streams.Binding;
		binding.Parse += ParseBinding;
		binding.Format += FormatBinding;
		// The value already bound is read again so the new Format handler applies to it.
		binding.ReadValue();
	}
	private void FormatBinding(object sender, System.Windows.Forms.ConvertEventArgs ea) {
		if(ea.DesiredType == typeof(string) && ea.Value is byte) {
			byte value = (byte)ea.Value;
			// The top 3 bits hold the mode and the low 5 bits the count. Example: 69 (0x45) has
			// mode 2 and count 5 and shows as "5 - 2". A zero mode keeps the plain number.
			byte mod = (byte)((value & 0xe0) >> 5);
			if(mod != 0)
				ea.Value = string.Format(
					"{0} - {1}",
					value & 0x01F, mod
				);
		}
	}
	private void ParseBinding(object sender, System.Windows.Forms.ConvertEventArgs ea) {
		if(ea.DesiredType == typeof(byte) && ea.Value is string) {
			string text = Common.RemoveSpaces(ea.Value.ToString());
			if(Common.HasIn(text, '-')) {
				byte frames, mod;
				string[] texts = Common.Split(text, '-');
				if(texts.Length == 2
				&& byte.TryParse(texts[0], out frames)
				&& byte.TryParse(texts[1], out mod)) {
					// The mode is capped at 7 because it has only 3 bits. Example: "5-2" gives 5 +
					// (2 << 5) = 69. Text without '-' is left to the default parsing.
					if(mod > 7) mod = 7;
					ea.Value = (byte)(frames + (mod << 5));
				}
				else ea.Value = (byte)2;
			}
		}
	}
	/// <summary>
	/// Values the new file's analysis left at zero or empty are taken from the previous item. Lists
	/// always carry over.
	/// </summary>
	protected override void ToChangeItem(MediaBaseItem nextItem, MediaBaseItem prevItem, SetFilesForm setMediaForm) {
		base.ToChangeItem(nextItem, prevItem, setMediaForm);
		VideoDataItem next = (VideoDataItem)nextItem;
		VideoDataItem prev = (VideoDataItem)prevItem;

		if(next.MediaLength == "00:00:00" || Common.IsEmpty(next.MediaLength))
			next.MediaLength = prev.MediaLength;
		if(next.SoundTypeID == 0) next.SoundTypeID = prev.SoundTypeID;
		if(next.StreamCount == 0) next.StreamCount = prev.StreamCount;
		if(next.Subtitles == 0) next.Subtitles = prev.Subtitles;
		if(next.Sounds == 0) next.Sounds = prev.Sounds;
		if(next.VRate == 0.0f) next.VRate = prev.VRate;
		if(next.ARate == 0.0f) next.ARate = prev.ARate;
		if(Common.IsEmpty(next.Plus)) next.Plus = prev.Plus;
		next.Lists = prev.Lists;
	}
	public override void AddNewRecord() {
		SetFilesForm setForm = PrepareMediaForm(true);

		// Shift adds a DVD. With Caps Lock on, the file system is reset first. The volume name
		// becomes the film title and the movie is not marked current.
		if(Common.IsShift) {
			if(System.Console.CapsLock) MainBase.TheForm.ResetFileSystem(1);

			string dvdPath = FileSystem.VideoDVDPath(true, false);
			if(Program.FileNotExists(dvdPath)) return;

			setForm.FilePath = dvdPath;
			setForm.CurrentMovie = false;
			setForm.FilmTitle = DvdMediaInfo.GetVolumeName(dvdPath);
		}
		if((ShowMediaForm(setForm) != null) && setForm.FileExists) {
			int old;
			MainForm.AddVideoItem((SetVideoForm)setForm, out old);
			// If the add matched an existing video, the page moves to it.
			if((old > 0) && (videoID != old)) SyncToItem(videoID = old);

			int film = GetItemID("FilmID");
			// The current movie follows the film of the added record.
			if(film != movieID) DataPage.SetItemValue("MovieID", film);
		}
	}

	public override void SetOptions() {
		base.SetOptions();

		vQuality.Maximum = aQuality.Maximum = AppSettings.MaximumQuality;
		video3D.Visible = AppSettings.VideoIn3D;
		lists.Visible = AppSettings.FileLists;
		// The flags and lists controls are never visible together. ChangeNext flips the setting
		// and swaps them.
		flags.Visible = !AppSettings.FileLists;
	}

	public override void ChangePlus() {
		video3D.Visible = !video3D.Visible;
	}
	public override void ChangeNext() {
		AppSettings.FileLists = !AppSettings.FileLists;
		FoursPage.SwitchVisible(flags, lists);
	}
}
