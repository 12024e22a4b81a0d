/*
 * Builds a persons selection form: a list of people on the left with a role-info input under it,
 * and a photo panel on the right with previous/next paging and an alternative-name label. Picking
 * a person in the list loads their photos, a tooltip and the form caption. Role info moves between
 * the input and list items as the selection changes: a newly selected item fills the input, and
 * the item losing selection receives its text. In control mode, confirming or cancelling stores
 * the chosen person ID in Current instead of running the base handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AR = System.Reflection.Assembly;

using ListViewItem = System.Windows.Forms.ListViewItem;
using ListView = System.Windows.Forms.ListView;
using ColumnHeaderStyle = System.Windows.Forms.ColumnHeaderStyle;
using View = System.Windows.Forms.View;


internal class PersonsForm : SelectsForm {
    public PersonsForm() : base("Persons") { lightRight = true; }

    private PhotoBox photoBox;
    private PrevNext prevNext;
    private PhotoManager photos;
    private UserControl controlA, controlL;

    /// <summary>
    /// The item type and name arrays are set before base.CreateControls, which creates listView,
    /// buttons and items used below.
    /// </summary>
    protected override void CreateControls() {
        itemsTypes = Common.GetArray("FullName", "FullName");
        itemsNames = Common.GetArray("FullName", "LocalName");
        base.CreateControls();
        Label alternative = new Label();
        UserControl space = new UserControl();
        UserControl photoData = new UserControl();
        UserControl rightZone = new UserControl();
        photoBox = new PhotoBox(false);
        controlA = new UserControl();
        controlL = new UserControl();
        prevNext = new PrevNext();
        ViewList members = listView;
        members.SetToolTips(new string[] { "Alternative", "DateOfBirth", "WhereBorn" }, null);
        LineItem.LabelWidth = 90;
        LineItem.LineLayout = true;
        buttons.ExtendLZone = false;
        roleInfo = new InputItem("RoleInfo");
        UserControl photoAlter = new TwoControls(prevNext, alternative, 0, -60);
        alternative.TextAlign = ContentAlignment.MiddleRight;
        controlA.Height = space.Height = 30;
        photoData.Width = 298;
        rightZone.Enabled = false;
        rightZone.Width = baseSize;
        // Resulting tree: items holds photoData and rightZone, both docked right, and controlL
        // filling the rest; controlL holds the list with controlA, which carries roleInfo, docked
        // at its bottom.
        photoData.Parent = rightZone.Parent = controlL.Parent = items;
        space.Parent = photoBox.Parent = photoData;
        controlA.Parent = members.Parent = controlL;
        roleInfo.Parent = controlA;
        photoAlter.Parent = space;
        photoBox.Dock = DockStyle.Fill;
        controlA.Dock = DockStyle.Bottom;
        space.Dock = DockStyle.Bottom;
        photoAlter.Dock = DockStyle.Bottom;
        roleInfo.Dock = DockStyle.Bottom;
        controlL.Dock = DockStyle.Fill;
        photoData.Dock = DockStyle.Right;
        rightZone.Dock = DockStyle.Right;
        // PhotoManager shares photoBox, prevNext and the alternative label, so paging and captions
        // are driven through it rather than through these controls directly.
        photos = new PhotoManager(photoBox, prevNext,
			alternative, "Photos", "PPhotos");
		// Both handlers share a name but are different overloads: one syncs role text, the other
		// refreshes photos and captions.
		members.ItemSelectionChanged += List_ItemChanged;
		members.SelectedChanged += List_ItemChanged;
        ClientSize = new Size(685, 485);
    }

	/// <summary>
	/// On selection the input shows the item's stored info; on deselection the current input text
	/// is written back to the item losing selection, so edits persist while moving through the
	/// list.
	/// </summary>
	private void List_ItemChanged(object sender, ListViewItemSelectionChangedEventArgs ea) {
        InputItem roleInfo = this.roleInfo;
		ListViewItem item = ea.Item;
        if (ea.IsSelected) roleInfo.Text = GetItemInfo(item);
        else SetItemInfo(item, roleInfo.Text);
	}

    /// <summary>
    /// A null or non-person item clears photos, tooltip and caption; otherwise the tooltip joins
    /// the alternative name, the long birth date (left out when empty) and the person's info.
    /// </summary>
    private void List_ItemChanged(object dataItem) {
        PersonDataItem person = dataItem as PersonDataItem;
        string toolTip;
        string caption;
        PhotoManager photoMan = photos;
        if (person == null) {
            photoMan.ClearImages(); toolTip = null; caption = null;
        } else {
            photoMan.ResetImages(person.PersonID, person.PhotoID);
            DateTime born = person.DateOfBirth; caption = listView.GetToolTip(person);
            toolTip = Common.NextSet(Common.PlusSet(person.Alternative, Common.IsEmpty(born)
                ? null : born.ToLongDateString()), person.Info); }
        Strings.SetToolTipText(photoBox, toolTip);
        Strings.SetCaption(this, caption);
    }

    protected override void LayoutControls() {
        LeftZoneWidth = listView.Width;
    }

    /// <summary>
    /// In control mode, cancelling behaves exactly like confirming, so a person ID is still stored.
    /// </summary>
    protected override bool ProceedCancel() {
        if (isControl) return ProceedOK();
        return base.ProceedCancel();
    }

    protected override bool ProceedOK() {
        ViewList members = listView;
        if (isNone) {
            ListViewItem item = members.SelectedItem;
            // Only checked items get the pending role text committed.
            if (item.Checked) SetItemInfo(item, roleInfo.Text);
        }
        // Control mode stores the sender and selected person ID and returns without calling the
        // base confirm.
        if (isControl) {
            Current.SetValue("Sender", "Cards");
            Current.SetValue("PersonID", members.SelectedItemID);
            return true;
        }
        return base.ProceedOK();
    }

    public override void SetAllItems(bool reset) {
        // The role input is cleared first so stale text cannot be written into the reloaded items.
        roleInfo.Text = null; base.SetAllItems(reset);
    }

    public override void ClearItems() {
        base.ClearItems(); photos.ClearImages();
        UserControl toItem = controlA, toList = controlL;
        // If controlA has been moved out of controlL, it is put back and the current language is
        // applied to it again.
        if (toItem.Parent != toList) {
            toItem.Parent = toList; Strings.ApplyLanguage(toItem, null);
        }
    }
}

/// <summary>
/// The array order here is the order of the tabs for each item kind.
/// </summary>
internal class FilmsPages : ItemPages {
    public FilmsPages() : base("Films") { }
    public override void CreatePages() {
        tabPages = new ItemsPage[] {
            new FilmsPage(), new FPlusPage(), new FInfoPage(), new FRemsPage()
        };
    }
}

internal class VideoPages : ItemPages {
    public VideoPages() : base("Video") { }
    public override void CreatePages() {
        tabPages = new ItemsPage[] {
            new VideoPage(), new MediaPage(), new VRemsPage()
        };
    }
}

internal class HimenPages : ItemPages {
    public HimenPages() : base("Himen") { }
    public override void CreatePages() {
        tabPages = new ItemsPage[] {
            new HimenPage(), new BiogrPage(), new RolesPage(), new HRemsPage()
        };
    }
}

internal class FimenPages : ItemPages {
    public FimenPages() : base("Fimen") { }
    public override void CreatePages() {
        tabPages = new ItemsPage[] {
            new FimenPage(), new FDonePage(), new PRemsPage()
        };
    }
}
