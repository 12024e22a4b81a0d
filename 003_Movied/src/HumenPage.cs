/// <summary>
/// Abstract page for person records. CreateControls lays out the name inputs, a subclass hook for
/// extra main-group items, a notes item, and a row of country, birth date and death date whose
/// arrangement depends on AppSettings.ShowGoneItems. ItemIsChanged refreshes the page and then runs
/// BeforeUpdate. For a newly added row, BeforeUpdate fills any empty name field from the ones that
/// have text. For any current row with pending changes, it asks the database to correct the person.
/// </summary>
internal abstract class HumenPage : DataPage {
	protected InputItem firstName, lastName, alterName, localName;
	protected DateItem birthDate, deathDate;
	protected LinesItem additional;
	protected System.Windows.Forms.Control secondItem;

	protected abstract void SetPlusInMain();

	protected HumenPage(string name) : base(name) {}

	protected void CreateControls(string valueName) {
		bool largeFonts = Program.LargeFonts;

		baseControl.Name = "Humen";
		syncTable = true;

		// The table name is the value name plus 's', so "Actor" gives "Actors".
		this.tableName = (this.valueName = valueName) + 's';
		string table = tableName;

		labelWidths[0] = largeFonts ? 125: 110;

		CreateControls(new System.Drawing.Size(12, -6), GB_MI__, "MainInfo", "InfoPlus");

		ItemsPage.ForLineLayout();
		NewInGroup(0);

		this.firstName = AddTextItem("FirstName", table);
		this.lastName = AddTextItem("LastName", table);
		this.alterName = AddTextItem("Alternative", table);

		// This runs while line layout is still on, so items the subclass adds here are laid out as
		// lines in group 0.
		SetPlusInMain();
		ItemsPage.NotLineLayout();

		AddLastItem(additional = new LinesItem("Additional", table)).TabIndex = 32;
		additional.InsertWebLink = true;

		ComboItem country = new ComboItem("Country", "Countries", table);
		this.birthDate = new DateItem("DateOfBirth", table);
		this.deathDate = new DateItem("DateOfDeath", table);

		// This pulls the bottom edge in by 2 or 4 pixels before the last pair is placed.
		this.itemBottom -= largeFonts ? 2: 4;
		// With gone items shown, country gets its own row and the death date sits beside the birth
		// date. Otherwise the death date is never placed and country takes its slot. secondItem
		// records whichever control sits beside the birth date.
		if(AppSettings.ShowGoneItems) {
			ForLastPair(country);
			country.TabIndex = 30;

			AddLastPair(new TwoControls(
				birthDate, this.secondItem = deathDate, itemsGapX)
			).TabIndex = 31;
		}
		else {
			AddLastPair(new TwoControls(
				birthDate, this.secondItem = country, itemsGapX)
			).TabIndex = 31;
		}
		itemsStep += 2;

		CreatePhotoItems();

		SetResetData(additional);
		SetResetData(this.birthDate);
		SetResetData(this.deathDate);
		SetResetData(this.lastName);
		SetResetData(this.alterName);
		SetResetData(this.firstName);
	}
	internal override void ItemIsChanged() {
		base.ItemIsChanged();
		// With no current item, both date check boxes are cleared.
		if(NotItem) birthDate.Checked = deathDate.Checked = false;
		BeforeUpdate();
	}
	protected override void SetReadOnly(int kind) {
		if(this.lastName != null)
			this.lastName.ReadOnly =
			this.firstName.ReadOnly = NotItem && !IsNewRow;
	}
	protected override void BeforeUpdate() {
		// auto full name
		if(AddedRow) {
			// isAdded stays set until a later call finds an item on a row that is no longer added.
			isAdded = true;
			bool emptyLastName = lastName.IsEmpty;
			bool emptyFirstName = firstName.IsEmpty;
			bool emptyAlterName = alterName.IsEmpty;
			InputItem localName = this.localName;
			bool hasLocalName = (localName != null) && !localName.IsEmpty;
			// When localName is null, both local-name flags are false, so the local name neither
			// supplies text nor gets filled.
			bool emptyNamesAll = (localName != null) && localName.IsEmpty;

			// The first group needs at least one empty field. The second group needs at least one
			// source with text.
			if((emptyFirstName || emptyLastName || emptyAlterName || emptyNamesAll)
			&& (!emptyFirstName || !emptyLastName || !emptyAlterName || hasLocalName)) {
				string fullName =
				  (!emptyFirstName || !emptyLastName)? DataTables.GetFullName(firstName.Text, lastName.Text)
				: !emptyAlterName? alterName.Text
				: hasLocalName? localName.Text
				: "First Last";
				fullName = Common.Normalize(fullName);
				// A one-word name is paired with the placeholder "Lastname", so the split yields
				// distinct first and last parts.
				if(!Common.HasSpaces(fullName)) fullName = DataTables.GetFullName(fullName, "Lastname");

				// Example: only Alternative holds "Jo Smith". If Normalize keeps the text, the
				// split gives "Jo" and "Smith", which fill FirstName and LastName, while
				// Alternative is left as it is.
				string[] names = Common.Split(fullName, ' ');
				string first = names[0];
				string last = names[names.Length - 1];

				if(emptyLastName) SetItem("LastName", last);
				if(emptyFirstName) SetItem("FirstName", first);
				if(emptyNamesAll) SetItem("LocalName", fullName);
				if(emptyAlterName) SetItem("Alternative", fullName);
			}
		}
		else if(isAdded && HasItem) isAdded = false;

		// The person is corrected only when the row has pending changes.
		if(HasItem && DataTables.IsRowChanged(dataRow) > 0) database.CorrectPerson(itemID);
	}
}
