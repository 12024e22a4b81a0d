/*
 * Base for dialogs that record a date, an optional time, a place from a lookup table and free text
 * in one row. Subclasses call CreateControls with the places table and a flag for the time item.
 * Clicking the Place label opens a SetPlaceForm to edit or add a place. ProceedOK fills PlaceID,
 * Info and Date without saving, and mustHaveDate makes the date required.
 */
using System;
using System.Windows.Forms;
using System.Data;

/// <summary>
/// Диалог задания информации о просмотре/покупке.
/// </summary>
abstract class SetInfoForm: SetLinesForm
{
    protected DateItem date;
    protected TimeItem time;
    protected ComboItem place;
    protected bool withTime, mustHaveDate;
    protected string placesTable;
    private SetPlaceForm setPlaceForm;

    public SetInfoForm(string name): base(name) {}

    protected void CreateControls(string placesTable, bool withTime)
    {
        this.withTime = withTime; this.placesTable = placesTable;
        // The label width is 80 when a time item is shown and 60 otherwise.
        SetLineLayout(withTime? 80: 60, 20);
        AddLineItem(date = new DateItem("Date"));
        if (withTime) AddLineItem(time = new TimeItem("Time"));
        AddLineItem(place = new ComboItem("Place", placesTable));
        place.LabelCommand += new StateCallback(Place_Clicked);
        date.ShowLongDate = true;
        base.CreateControls();
    }

    private void Place_Clicked(object state)
    {
        // The place dialog is created on first use and reused afterwards.
        if (setPlaceForm == null) setPlaceForm = new SetPlaceForm(placesTable, this);
        // The click adds a new place when Control is held or no place is selected. Otherwise the
        // selected row is loaded for editing.
        int id = Place; bool newProperty = Common.IsControl || id == 0;
        setPlaceForm.DataRow = !newProperty? LayoutForm.database.GetDataRow(placesTable, id):
            null;
        // After OK the combo list is reloaded, and only a newly added place becomes the selection,
        // through the ItemID it got in UpdateTable.
        if (setPlaceForm.RequestValues()) { place.ResetItems(); if (newProperty) Place = setPlaceForm.ItemID; }
    }

    protected override void InitializeData()
    {
        base.InitializeData();
        if (NewItem)
        {
            Place = 0; Info = null; Date = DateTime.MinValue;
            // A new record defaults the time to the current time of day, with its check cleared.
            if (withTime) { Time = Common.ShortTime(Common.TimeOfDay, false, true); time.Checked = false; }
        }
        else
        {
            Info = GetString("Info"); Place = GetInt32("PlaceID");
            // The time is taken from the stored date before Date is set.
            DateTime date = GetDateTime("Date"); if (withTime) Time = date.TimeOfDay; Date = date;
        }
    }

    protected override bool ProceedOK()
    {
        int place = Place; bool hasDate = date.Checked; 

        if (mustHaveDate && !hasDate) control = date;
        else { DataRow dataRow = SetDataRow();
            // An unchecked date stores DBNull. Otherwise the TimeSpan is added to the date, and it
            // is zero when there is no time item. Subclasses must still call UpdateTable.
            dataRow["PlaceID"] = place; dataRow["Info"] = Info; dataRow["Date"] = !hasDate?
                DBNull.Value: (object)(Date + Time); }
        return base.ProceedOK();
    }

    public int Place { get { return this.place.Value; } set { this.place.Value = value; } }

    public DateTime Date { get { return date.Date; } set { date.Date = value; } }

    /// <summary>
    /// Without a time item, Time reads as zero and writes are ignored.
    /// </summary>
    public TimeSpan Time { get { return !withTime? TimeSpan.Zero: time.Time; }
                           set { if (withTime) time.Time = value; } }
}
