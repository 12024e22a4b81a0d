/*
 * Edits one ActionTypes row: a type name, a local name and four flag values, add and remove for
 * films and for video, each held by a CheckItem. InitializeData clears every control for a new row
 * or reads the six fields from the existing one. ProceedOK requires both names, then copies the
 * six values into the row from SetDataRow and saves it through UpdateTable.
 */
using System.Windows.Forms;
using System.Data;

/// <summary>
/// Диалог установки типа действий над архивируемой информацией.
/// </summary>
class SetActionType: SetDataForm
{
    private InputItem typeName, localName;
    private CheckItem aMovie, rMovie, aVideo, rVideo;

    public SetActionType(): base("SetAction") { tableName = "ActionTypes"; }

    protected override void CreateControls()
    {
        // Names get labelled lines with label width 80.
        SetLineLayout(80, 20);
        typeName = AddTextItem("TypeName");
        localName = AddTextItem("LocalName");

        // Line layout is switched off and the step halved so each add/remove pair sits side by
        // side on one TwoControls line.
        LayoutForm.NotLineLayout(); itemsStep /= 2;
        AddLineItem(new TwoControls(aMovie = new CheckItem("FAssigns", "FilmFlags"),
          rMovie = new CheckItem("FRemoves", "FilmFlags"), itemsStep));
        AddLineItem(new TwoControls(aVideo = new CheckItem("VAssigns", "VideoFlags"),
          rVideo = new CheckItem("VRemoves", "VideoFlags"), itemsStep));
        SetClientSize(400);
    }

    protected override void InitializeData()
    {
        base.InitializeData();
        // A new item has a null dataRow, so defaults are set and the method returns before any
        // field is read.
        if (NewItem) { TypeName = null; LocalName = null; MovieAssigns = 0; MovieRemoves = 0;
            VideoAssigns = 0; VideoRemoves = 0; return; }
        TypeName = GetString("TypeName");
        LocalName = GetString("LocalName");
        MovieAssigns = GetInt32("FAssigns");
        MovieRemoves = GetInt32("FRemoves");
        VideoAssigns = GetInt32("VAssigns");
        VideoRemoves = GetInt32("VRemoves");
    }

    protected override bool ProceedOK()
    {
        // An empty name marks the first empty box and skips the write, so nothing reaches the
        // table until both names are given.
        if (typeName.IsEmpty) control = typeName;
        else if (localName.IsEmpty) control = localName;
        else
        {
            // SetDataRow either takes the existing row's ID or makes a fresh row, and UpdateTable
            // then saves or adds it.
            DataRow dataRow = SetDataRow();
            dataRow["TypeName"] = TypeName;
            dataRow["LocalName"] = LocalName;
            dataRow["FAssigns"] = MovieAssigns;
            dataRow["FRemoves"] = MovieRemoves;
            dataRow["VAssigns"] = VideoAssigns;
            dataRow["VRemoves"] = VideoRemoves;
            UpdateTable();
        }
        return base.ProceedOK();
    }

    public string TypeName { get { return typeName.Text; } set { typeName.Text = value; } }

    public string LocalName { get { return localName.Text; } set { localName.Text = value; } }

    public int MovieAssigns { get { return aMovie.Value; } set { aMovie.Value = value; } }

    public int MovieRemoves { get { return rMovie.Value; } set { rMovie.Value = value; } }

    public int VideoAssigns { get { return aVideo.Value; } set { aVideo.Value = value; } }

    public int VideoRemoves { get { return rVideo.Value; } set { rVideo.Value = value; } }
}
