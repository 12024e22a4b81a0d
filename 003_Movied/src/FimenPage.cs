/// <summary>
/// Friend page on HumenPage, bound to the Friend source. SetPlusInMain adds home and mobile phone
/// boxes side by side, an e-mail item and an address box to the main group. The shared label width
/// is set to 95 or 90 only for the mobile box and then restored. The page follows friendID, builds
/// FriendDataItem rows, and clears friendID before a new record is added.
/// </summary>
sealed class FimenPage: HumenPage
{
  public FimenPage(): base("Fimen")
  {
  }

  protected override void SetPlusInMain()
  {
    string tableName = this.tableName;
    bool large = Program.LargeFonts;

    ShownItem left = new ShownItem("HomePhone", tableName);
    int labelWidth = LineItem.LabelWidth;
    LineItem.LabelWidth = large ? 95 : 90;
    ShownItem right = new ShownItem("MobilePhone", tableName);
    right.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
    LineItem.LabelWidth = labelWidth;
    AddLineItem(new TwoControls(left, right, 0, large ? 15 : 10));

    EMailItem email;
    AddLineItem(email = new EMailItem("EMail", tableName));
    InputItem address = AddTextItem("Address", tableName);

    SetResetData(left);
    SetResetData(right);
    SetResetData(email);
    SetResetData(address);
  }

  public override void CreateControls()
  {
    CreateControls("Friend");
  }

  protected override void FriendIsChanged()
  {
    if (itemID != friendID)
      SyncToItem(friendID);
  }

  protected override void SetDataItem()
  {
    dataItem = FriendDataItem.FromDataRow(dataRow);
  }

  public override void AddNewRecord()
  {
    friendID = 0;
    base.AddNewRecord();
  }
}
