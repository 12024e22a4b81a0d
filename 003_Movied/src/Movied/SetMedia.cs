/*
 * Form family for entering a film and the media files belonging to it. SetMovieForm edits a folder
 * and, except in the form named SetMedia, a film name written as Name|Year plus a same-title
 * check. SetFilesForm adds a file name and type and joins folder, name and extension into
 * FilePath. SetMediaForm adds a sync row for the file. SetVideoForm fills the film title from the
 * file name and offers a unique-item check. Each ProceedOK adds its own condition to its base's.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

class SetMovieForm : SyncItemForm
{
// Data Members ========================================

protected InputItem	inFolder;
protected InputItem	filmName;

// Constructors ========================================

public SetMovieForm() : this("SetMovie")
{
}

public SetMovieForm(string name) : base(name)
{
baseControl.Name = "SetMedia";
}

// Public Properties ===================================

public bool ShowSameTitle
	{
	set { ShowCheck = value; }
	}

public bool AddSameTitle
	{
	get { return IsChecked; }
	set { IsChecked = value; }
	}

public int FilmYear
	{
	get
	{
	int year;
	// For example, Title|1999 gives 1999; text with no year part, more parts, or a non-numeric
	// year gives 0.
	string[] values = InName.Split(filmName.Text,'|');
	// 2 Name|Year
	return values.Length != 2 || !Int32.TryParse(values[1],out year) ? 0 : year;
	}
	}

public string FolderName
	{
	get { return inFolder.ItemPath; }
	set { inFolder.ItemPath = value; }
	}

public string FilmTitle
	{
	get { return InName.Split(filmName.Text,'|')[0]; }
	set { filmName.Text = value; }
	}

// Protected Methods ===================================

protected override void CreateControls()
{
base.CreateControls();

inFolder = AddTextItem("FilePath");
inFolder.asFolder = true;

bool isMovie;

// Only the form named SetMedia lacks the film name controls, so filmName stays null there and
// ProceedOK tests the name before touching it.
if (isMovie = Name != "SetMedia")
	{
	AddCheckBox("SameName");
	checkKey = Keys.A;
	filmName = AddTextItem("FilmName");
	filmName.GetLowerUpper = true;
	}


itemsStep /= 2;
AddLineItem(showMovie = new ShowItem("SyncFilm"));

if (isMovie)
	showMovie.CheckedChanged += new StateCallback(CheckChanged);

SetClientSize(500);
}

private void CheckChanged(object sender)
{
// When the film comes from the sync row, the typed name is locked and grayed. Check_Changed(null)
// then lets subclasses react; SetVideoForm uses it to show or hide the unique check.
filmName.Control.ForeColor = (filmName.ReadOnly = CurrentMovie) ? SystemColors.GrayText : SystemColors.WindowText;

Check_Changed(null);
}

protected override bool ProceedOK()
{
return Name == "SetMedia" || CurrentMovie || !filmName.IsEmpty;
}

} // End of SetMovieForm class

abstract class SetFilesForm : SetMovieForm
{
// Data Members ========================================

protected string	filePlus;
	    internal string	filePath;

protected InputItem	fileType;

// Constructors ========================================

protected SetFilesForm(string name) : base(name)
{
}

// Protected Methods ===================================

protected override void CreateControls()
{
SetLineLayout(130,10,true);

itemName = AddTextItem("FileName");
AddLineItem(fileType = new ConstItem("FileType"));
base.CreateControls();

SetBrowseButton(itemName);

// The file type row was added before the folder row, so the two swap places and tab order, putting
// the folder where the type was.
InputItem two = inFolder;
int top = fileType.Top;
fileType.Top = two.Top;
two.Top = top;

int tab = fileType.TabIndex;
fileType.TabIndex = two.TabIndex;
two.TabIndex = tab;
}

protected override void OnBrowseClick()
{
// A path from the CD-ROM check sets only the folder and skips the file dialog.
string drivePath = FileSystem.ProceedForCDRom();

if (drivePath != null)
	{
	FolderName = drivePath;
	return;
	}

bool video = Name == "SetVideo";
Config config = Config.Current;
string fromPath = LayoutForm.database.GetWorkingPath(FilePath,video);
// The filter index and folder are passed by ref, so the choice is kept in Config separately for
// video and for other media.
string filePath = video ? MainBase.GetOpenFilePath(ref config.VideoFilterIndex,ref config.VideoFolderIn,fromPath)
                        : MainBase.GetOpenFilePath(ref config.MediaFilterIndex,ref config.MediaFolderIn,fromPath);

if (FilePathOK(filePath))
	FilePath = filePath; 
}

public bool FileExists
	{
	get { return File.Exists(FilePath); }
	}

// Public Properties ===================================

public string FileType
	{
	set { fileType.Text = Common.IsEmpty(filePlus = value) ? null : InRegistry.GetContentName(value); }
	}

public string FilePath
	{
	get
	{
	string fileName = ItemName;
	string folder = FolderName;
	// Null when folder or name is empty. A name without a real extension gets filePlus, or .avi
	// when that is empty: folder Films, name clip and filePlus .mkv give Films\clip.mkv, and with
	// no filePlus give Films\clip.avi.
	return Common.HaveEmpty(folder,fileName) ? null
	     : Path.Combine(folder,Common.NoTrueExtension(fileName) ? fileName + Common.IfEmpty(filePlus,".avi")
	                                                            : fileName);
	}
	set
	{
	// A valid path is split into name without extension, folder and extension. FileType also
	// stores the extension in filePlus, so the getter rebuilds the same path. An invalid path
	// clears all three.
	if (Paths.IsValidPath(value,true))
		{
		ItemName = Path.GetFileNameWithoutExtension(value);
		FolderName = Path.GetDirectoryName(value);
		FileType = Path.GetExtension(value);

		FilePathIsSet();
		}
	else
		{
		ItemName = null;
		FolderName = null;
		FileType = null;
		}
	}
	}

protected virtual void FilePathIsSet()
{
}

protected bool FilePathOK(string path)
{
// A non-empty path equal to the filePath field passes even if absent on disk; any other path must
// exist.
return !Common.IsEmpty(path) && (path == filePath || File.Exists(path) ); 
}

protected override bool ProceedOK()
{
return base.ProceedOK() && FilePathOK(FilePath);
}

} // End of SetFilesForm class

class SetMediaForm : SetFilesForm
{
// Constructors ========================================

public SetMediaForm() : base("SetMedia")
{
}

// Protected Methods ===================================

protected override void CreateControls()
{
base.CreateControls();

AddLineItem(showVideo = new ShowItem("SyncFile"));
SetClientSize(500);
}

protected override bool ProceedOK()
{
return base.ProceedOK() && (!NewItem || CurrentMovie || CurrentVideo);
}

} // End of SetMediaForm class

class SetVideoForm : SetFilesForm
{
// Data Members ========================================

	    bool	showUnique = false;

// Constructors ========================================

public SetVideoForm() : base("SetVideo")
{
}

// Protected Methods ===================================

protected override void CreateControls()
{
base.CreateControls();

checkNew = Keys.C;
nextCheck = showMovie.AddCheckBox("AsUnique",0,false,true);
}

protected override void FilePathIsSet()
{
// Only new items get a title derived from the file name, with NextTip adding the order when
// ProceedName reports a nonzero one.
if (!NewItem) return;

int order;
string title = InName.ProceedName(ItemName,false,false,out order);
if (order != 0) title = Common.NextTip(title,order);
FilmTitle = title;
}

protected override void Check_Changed(string name)
{
nextCheck.Visible = ShowUnique;
}

public bool UniqueItem
	{
	get { return ShowUnique && nextCheck.Checked; }
	set { nextCheck.Checked = value; }
	}

public bool ShowUnique
	{
	// The unique check counts only when enabled and the film is either linked or not added under
	// the same title.
	get { return showUnique && (CurrentMovie || !AddSameTitle); }
	set { nextCheck.Visible = showUnique = value; }
	}

// Public Properties ===================================

public override bool NewItem
	{
	// Existing items keep their film name read-only; the value is also stored in newItem.
	set { filmName.ReadOnly = !(newItem = value); }
	}

} // End of SetVideoForm class
