// Processus

// Base for Tag FileEdit & Database
//----------------------------------

abstract class DataPagesHolder : ItemPagesHolder
{
    // Constructor
    //-------------
    
    public DataPagesHolder (string name) : base (name) { }
    
    // Accessor
    
    public bool GetCanSync (string name)
    {
        // True when the named page currently has an item.
        return (GetDataPage (name).HasItem) ;
    }

    // GetDataPage
    
    public DataPage GetDataPage (string name)
    {
        // The cast throws InvalidCastException when the named tab is not a DataPage.
        return ((DataPage) GetTabPage (name)) ;
    }

    // SyncToItem
    
    public void SyncToItem (string pageName, int itemID)
    {
        GetDataPage (pageName).SyncToItem (itemID) ;
    }
    
    // GetItemID
    
    public int GetItemID (string pageName, string itemName)
    {
        return (GetDataPage (pageName).GetItemID (itemName)) ;
    }

    // BeforeUpdate
    
    public void BeforeUpdate ()
    {
        // Every tab page must be a DataPage, or the typed foreach throws on the cast.
        foreach (DataPage page in TabPages)
            page.BeforeUpdate () ;
    }
}
