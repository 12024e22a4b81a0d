/// <summary>
/// Диалог задания типа звука фильма или видеозаписи.
/// </summary>
class SetSoundType: SetDataForm
{
    private ComboItem soundType;

    public SetSoundType(): base("SoundType") {}

    protected override void CreateControls()
    {
        // Edits SoundTypeID of a Video row through a combo filled from SoundTypes.
        SetLineLayout(80, 20); baseControl.Name = tableName = "Video";
        AddLineItem(soundType = new ComboItem("SoundType", "SoundTypes"));
        SetClientSize(284);
    }

    protected override void InitializeData()
    {
        soundType.Value = GetInt32("SoundTypeID"); base.InitializeData();
    }

    protected override bool ProceedOK()
    {
        // Stores the selected value and saves with no checks.
        dataRow["SoundTypeID"] = soundType.Value; UpdateTable();
        return true;
    }
}
