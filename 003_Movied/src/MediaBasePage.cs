/// <summary>
/// Shared base for the video and media file pages, which take their video or media path by
/// comparing the page Name with "Video". CreateControls places read-only file fields and the Info
/// item, and attaches label commands that choose an action from the held modifier keys.
/// ChangeRecord points a record at another file. It takes the path from the form built by
/// PrepareMediaForm and ShowMediaForm, or from the item's open path, then rejects a file owned by
/// another record. Next it copies kept fields through the virtual ToChangeItem and moves the film
/// link with ChangeFilmID. ItemIsChanged copies the current MediaBaseItem into the display fields.
/// </summary>
internal abstract class MediaBasePage : DataPage {
	// controls
	protected InputItem name, folder, volume;
	protected ShownItem date, size, infoPlus;
	protected CheckItem flags;
	protected LinesItem info;
	protected InputItem fileType;

	/// <summary>
	/// This marker is hidden at creation and shown by ItemIsChanged while the item's ForDoPath is
	/// true.
	/// </summary>
	protected ImageBox notExists;

	public MediaBasePage(string name) : base(name) {}

	public override void CreateControls() {
		baseControl.Name = "Video";

		System.Drawing.Size position = new System.Drawing.Size(12, -6);

		CreateControls(position, 3, "MainInfo", "InfoPlus");

		itemsStep -= 2;
		ItemsPage.ForLineLayout();
		NewInGroup(0);

		name = new ConstItem("MediaName");
		folder = new ConstItem("MediaPath");
		fileType = new ConstItem("FileType");
		volume = new ConstItem("Volume");

		AddLineItem(name);
		AddLineItem(folder);
		AddLineItem(fileType);
		AddLineItem(volume);
		AddLineItem(new ComboItem("Source", "Sources", tableName));
		notExists = SetImageBox("NExists", "Yellow", false, 0);
		notExists.Visible = false;

		ItemsPage.NotLineLayout();

		NewInGroup(1);

		info = new LinesItem("Info", tableName);
		// Without the quality setting, info is built but not placed here. MediaPage and VideoPage
		// each place it in their own layout.
		if(AppSettings.VideoQuality) {
			info.Lines = 4;
			AddLastItem(info);
		}

		info.InsertWebLink = true;
		SetResetData(info);

		name.LabelCommand += Path_ChangeName;
		folder.LabelCommand += Path_ChangeFolder;
		volume.LabelCommand += Volume_ChangeName;
	}
	/// <summary>
	/// Shift, or the lack of an item, opens the folder table instead. Control opens the folder on
	/// disk. A plain click asks for a new folder.
	/// </summary>
	private void Path_ChangeFolder(object control) {
		VideoDatabase videoTables = DataPage.database;
		MediaBaseItem dataItem = (MediaBaseItem)this.dataItem;
		Config config = Config.Current;
		bool video = (this.Name == "Video");

		if(dataItem != null && !Common.IsShift) {
			string fullFolder = dataItem.Folder;

			if(Common.IsControl) {
				Program.OpenFolder(fullFolder);
				return;
			}
			else {
				SetNextFolder folderForm = (SetNextFolder)BaseForm.GetForm("SetNextFolder", this);
				// This suggests the stored folder if it exists, or else the configured input
				// folder for this page kind. If the stored file is missing but the open path
				// exists, the open path's directory is suggested instead.
				folderForm.NextText =
					  System.IO.Directory.Exists(fullFolder)? fullFolder
					: video? config.VideoFolderIn: config.MediaFolderIn;

				if(!System.IO.File.Exists(dataItem.FullPath)) {
					string openPath = dataItem.OpenPath;
					if(System.IO.File.Exists(openPath)) {
						folderForm.NextText =
							System.IO.Path.GetDirectoryName(openPath);
					}
				}

				folderForm.ItemText = fullFolder;
				if(folderForm.RequestValues()) {
					string folderPath = folderForm.ItemPath;

					string itemPath = System.IO.Path.Combine(folderPath, dataItem.FileName);
					// The request stops if the chosen folder does not hold the item's file name.
					if(Program.FileNotExists(itemPath))
						return;

					if(folderPath != fullFolder) {
						string prevFolder =
							System.IO.Path.IsPathRooted(fullFolder)? System.IO.Path.GetDirectoryName(fullFolder): fullFolder;
						string nextFolder = System.IO.Path.GetDirectoryName(folderPath);

						// A sibling folder, with the old one gone and the parent still present,
						// counts as a rename. Example: the stored folder D:\Films\Old is missing,
						// the chosen folder is D:\Films\New, and D:\Films exists. This renames the
						// path record to "New" rather than re-pointing it.
						bool forNewName =
							Common.SameNames(prevFolder, nextFolder)
							&& !System.IO.Directory.Exists(fullFolder)
							&& System.IO.Directory.Exists(prevFolder);

						int pathID = dataItem.PathID;

						if(forNewName) {
							string newPathName = System.IO.Path.GetFileName(folderPath);
							videoTables.NewFolderName(pathID, newPathName);
							Common.ShowInfo("NewFolder", newPathName);
						}
						else {
							videoTables.SetFolderPath(pathID, folderPath);
							videoTables.AddFolderPath(folderPath, video);
						}
					}

				}
			}
		}
		else {
			FoldersDataForm folderForms = (FoldersDataForm)BaseForm.GetForm("FoldersDataForm", this);
			folderForms.SelectedFolder = (dataItem != null ? videoTables.GetFolderID(dataItem.PathID) : 0);
			folderForms.RequestValues();
			videoTables.UpdateTable("Folders");

			// The folder grid's row header width is kept in the config.
			config.LeftWidth_F = folderForms.dataGrid.RowHeadersWidth;
		}

		// Whichever branch ran, the item's path and volume are rebuilt and the fields are redrawn.
		if(dataItem != null) {
			dataItem.SetPathVolume();
			ItemIsChanged();
		}
	}

	protected void Date_LabelClick(object control) {
		if(HasItem) {
			// With both modifiers held, the record is re-pointed at the item's open path without
			// showing the form.
			if(Common.Both) {
				ChangeRecord(false);
				return;
			}
			else if(Common.IsControl)
				MainForm.ShowMediaInfo(dataItem);
		}
	}
	/// <summary>
	/// Shift renames the file on disk. A plain click re-points the record through the form. With no
	/// item, or with Control held, a new record is added unless Alt is down.
	/// </summary>
	protected void Path_ChangeName(object control) {
		if(HasItem && !Common.IsControl) {
			if(Common.IsShift) {
				DataItem data = dataItem;
				if(MainForm.ChangePathName((MediaBaseItem)data)) {
					name.Text = data.CopyName;
				}
				return;
			}
			else {
				ChangeRecord(true);
				return;
			}
		}
		else if(!Common.IsAlt)
			AddNewRecord();
	}
	private void Volume_ChangeName(object control) {
		// Anything other than an unmodified click on an existing item opens the Volumes table.
		// Disks that MainForm reports as CD-ROM are never renamed.
		if(!(WithItem && Common.IsNone)) {
			MainBase.TheForm.ViewTables_ShowTable("Volumes");
			return;
		}

		MediaBaseItem data = (MediaBaseItem)dataItem;
		if(MainForm.IsCDRomDisk(data)) return;

		SetDiskName form = (SetDiskName)BaseForm.GetForm("SetDiskName", this);
		form.ItemText = form.NextText = data.Volume;

		if(form.RequestValues()) {
			// One chained assignment updates the field, the item and the stored volume name.
			database.NewVolumeName(data.VolumeID, volume.Text = data.Volume = form.NextText);
		}
	}

	protected void ChangeRecord(bool showForm) {
		// Pending edits are committed before the row is read and overwritten.
		EndCurrentEdit();

		SetFilesForm setMediaForm = showForm? this.ShowMediaForm(false): null;

		// A cancelled or refused form ends the call. Without the form, the new path is the item's
		// open path.
		if(showForm && setMediaForm == null) return;

		VideoDatabase videoTables = DataPage.database;
		MediaBaseItem data = (MediaBaseItem)dataItem;
		bool video = (this.Name == "Video");

		bool isChanged = false;
		string newPath = showForm? setMediaForm.FilePath: data.OpenPath;

		if(System.IO.File.Exists(newPath)) {
			videoTables.CorrectMediaPath(dataRow, true);

			MediaBaseItem newItem;
			int newID;
			if(video) {
				VideoDataItem newVideo = VideoDataItem.FromFileItem(newPath);
				newItem = newVideo;
				newID = videoTables.FindTheVideo(newVideo);
			}
			else {
				MediaDataItem newMedia = MediaDataItem.FromFileItem(new FileItem(newPath));
				newItem = newMedia;
				newID = videoTables.FindTheMedia(newMedia);
			}
			// A match on this record's own ID is allowed. Any other match means the file is
			// already stored, so the call stops.
			if(newID > 0 && newID != this.itemID) {
				Common.ShowInfo(
					this.Name + "Exists",
					(video ? videoTables.GetVideoName(this.videoID): null)
				);
				return;
			}

			// When the folder is unchanged and the chosen file name calls for a rename, the name
			// field is refreshed.
			if(showForm && Common.SameNames(setMediaForm.FolderName, data.Folder)
			&& videoTables.IsToChangeFileName(data, setMediaForm.ItemName, false, false)) {
				this.name.Text = data.CopyName;
			}

			FileSystem.AddNewFile(newPath);
			// Kept values go into the new item before it overwrites the current row.
			ToChangeItem(newItem, data, setMediaForm);

			newItem.FillDataRow(this.dataRow);
			videoTables.AddFolderPath(newItem.Folder, video);
			if(!video) ListView_FillItems(true);
			isChanged = true;
		}

		// Film and video links can change even when the file path was not found.
		if(showForm) {
			if(ChangeFilmID(setMediaForm)) {
				isChanged = true;
			}

			if(video) {
				((VideoDataItem)data).UniqueItem = ((SetVideoForm)setMediaForm).UniqueItem;
			}
			else if(setMediaForm.CurrentVideo && (data.VideoID != this.videoID)) {
				SetItem("VideoID", data.VideoID = videoID);
				isChanged = true;
			}
		}
		if(isChanged) {
			if(video) {
				data.fullPath = newPath;	// correct view of file name

				if(!infoPlus.IsEmpty)
					infoPlus.Focus();	// correct path receiving

				videoTables.CorrectVideoInfo((VideoDataItem)data, false, 2);
			}
			else data.Update();

			ItemIsChanged();
		}
	}
	/// <summary>
	/// Source, type, flags and info carry over from the old item. The film comes from the page's
	/// movie only when the form marks it current.
	/// </summary>
	protected virtual void ToChangeItem(MediaBaseItem newItem, MediaBaseItem oldItem, SetFilesForm setMediaForm) {
		newItem.SourceID = oldItem.SourceID;
		newItem.TypeID = oldItem.TypeID;
		newItem.Flags = oldItem.Flags;
		newItem.Info = oldItem.Info;

		newItem.FilmID = ((setMediaForm != null) && setMediaForm.CurrentMovie)?
			this.movieID: oldItem.FilmID;
	}

	protected SetFilesForm PrepareMediaForm(bool addNew) {
		bool video = (this.Name == "Video");
		MediaBaseItem data = (MediaBaseItem)dataItem;

		SetFilesForm setMediaForm = (SetFilesForm)BaseForm.GetForm(video? "SetVideoForm": "SetMediaForm", this);
		setMediaForm.NewItem = addNew;
		// A new item starts with no path. An existing one starts with its full path.
		setMediaForm.FilePath = setMediaForm.filePath = addNew? null: data.FullPath;
		setMediaForm.MovieName = this.movieName;
		setMediaForm.CurrentMovie = (addNew && SyncMovie) || (!addNew && (this.movieID == data.FilmID));

		if(!video) {
			setMediaForm.VideoName = this.videoName;
			setMediaForm.CurrentVideo = (addNew || (this.videoID == data.VideoID));
		}
		else {
			SetVideoForm form = (SetVideoForm)setMediaForm;
			VideoDataItem item = (VideoDataItem)data;

			form.FilmTitle = (form.ShowSameTitle = addNew)? null: database.GetFilmTitle(data.FilmID);
			form.ShowUnique = !item.Combined;
			form.UniqueItem = !addNew && item.UniqueItem;
		}
		return setMediaForm;
	}
	protected SetFilesForm ShowMediaForm(bool addNew) {
		return ShowMediaForm(PrepareMediaForm(addNew));
	}
	protected SetFilesForm ShowMediaForm(SetFilesForm setMediaForm) {
		// A non-video page with neither a video nor a movie selected gets null without the form
		// being shown. A cancelled form also gives null.
		return (((this.Name != "Video") && (videoID == 0) && (movieID == 0))
		  || !setMediaForm.RequestValues())? null: setMediaForm;
	}
	public bool ChangeFilmID(SetFilesForm setMediaForm) {
		int filmID = this.movieID;
		int prevFilmID;
		VideoDatabase videoTables = DataPage.database;
		MediaBaseItem data = (MediaBaseItem)dataItem;

		// Nothing changes when there is no item, when the film already matches, or when the form
		// does not mark the movie current.
		if((data == null) || ((prevFilmID = data.FilmID) == filmID)
		|| ((setMediaForm != null) && !setMediaForm.CurrentMovie))
			return false;

		EndCurrentEdit();

		int newVideoID = videoTables.FindFirstVideo(filmID);

		if(this.tableName == "Video") {
			// check current item
			VideoDataItem content = (VideoDataItem)data;
			VideoDataItem item = videoTables.FindVideoPlusItem(content);
			// A video-plus entry is moved to the new film when it is combined or when that film
			// already has a video.
			if((item != null) && (item.Combined || (newVideoID != 0))) {
				videoTables.RemoveFromPlus(content);
				content.FilmID = filmID;
				bool newVideo = false;
				videoTables.AddToVideoPlus(content, ref newVideo);
			}
		}
		else if((newVideoID != 0) && (videoTables.GetVideoFilm(data.VideoID) != filmID)) {
			SetItem("VideoID", data.VideoID = newVideoID);
		}
		SetItem("FilmID", data.FilmID = filmID);

		videoTables.UpdateTable(this.tableName);

		// The new film and the previous film are each passed to SetItemValue.
		DataPage.SetItemValue("Films", filmID);
		DataPage.SetItemValue("Films", prevFilmID);

		return true;
	}

	internal override void ItemIsChanged() {
		base.ItemIsChanged();

		ShownItem shownDate = date;
		ShownItem shownSize = size;
		InputItem pathItem = folder;
		MediaBaseItem data = (MediaBaseItem)this.dataItem;
		string mainInfo = null;

		if(data != null) {
			mainInfo = data.File;
			name.Text = data.CopyName;
			volume.Text = data.Volume;
			this.fileType.Text = data.FileType;
			shownDate.Text = data.MediaDate;
			shownDate.TextBoxTip = data.Date.ToLongDateString();
			pathItem.ItemPath = pathItem.TextBoxTip = data.Folder;

			string fullSize = data.ShownSize;
			string briefSize = data.Size;
			// With the suffix setting, the full size is shown with no tip. Otherwise the brief
			// size is shown and the full size becomes its tooltip.
			if(AppSettings.ShowSizeSuffix) {
				shownSize.Text = fullSize;
				shownSize.TextBoxTip = null;
			}
			else {
				shownSize.Text = briefSize;
				shownSize.TextBoxTip = fullSize;
			}
			notExists.Visible = data.ForDoPath;
		}
		else {
			shownSize.Text = null;
			shownDate.Text = null;
			name.Text = null;
			volume.Text = null;
			this.fileType.Text = null;

			shownSize.TextBoxTip = null;
			shownDate.TextBoxTip = null;
			pathItem.ItemPath = null;
			pathItem.TextBoxTip = null;
			notExists.Visible = false;
		}
		// The name field's tooltip shows the file, or is cleared when there is no item.
		Strings.SetToolTipText(name.Control, mainInfo);
	}

	public override void ChangeView() {
		// While the missing marker is shown, each view change retries finding the media and
		// redraws if it succeeds.
		if(notExists.Visible && ((MediaBaseItem)dataItem).FindMedia()) ItemIsChanged();
	}
}
