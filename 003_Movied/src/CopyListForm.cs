/*
 * Shows a list of files recorded by a CopiedFiles object taken from the main layout form, either
 * the list for playing or the clipboard list, chosen by the constructor flag. FillItems builds one
 * row per non-empty source path and stores that path's array index in the row Tag, so ItemIndex
 * leads back into listCopied's parallel Sources, Targets, Volumes and InDates arrays. GetFilePath
 * resolves paths, relocating a missing one and writing the found path back into those arrays.
 * Buttons, the context menu and Ctrl shortcuts all lead to the same open, copy, folder, delete and
 * remove actions, and ProceedOK keeps the form open afterwards.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;


// List for copied files
//-----------------------

class CopyListForm : ListDataForm
{// Constants

    /// <summary>
    /// Parallel to columnTypes index by index, so column 0 "ByName" is a String and column 4
    /// "InSize" is an Int32; both arrays must keep the same length.
    /// </summary>
    private static string[] columnNames = { "ByName", "Volume", "InDate", "InTime", "InSize" } ;
    private static string[] columnTypes = { "String", "String", "Date", "Time", "Int32" } ;

    // Fields
    //--------

    private bool forPlaying ;
    
    /// <summary>
    /// Row Tags index into this object's arrays, and GetFilePath may overwrite its Sources and
    /// Targets entries with relocated paths.
    /// </summary>
    private CopiedFiles listCopied ;
    
    private Button btnOpenIt ;
    private Button btnRemove ;
    private Button btnFolder ;
    private TextItem source ;
    /// <summary>
    /// Time of the last FillItems; ResetItems rebuilds only when listCopied.Changed is later than
    /// this.
    /// </summary>
    private DateTime Changed ;
    
    // Constructors
    //--------------

    public CopyListForm (bool forPlaying) : base ("CopyList")
    {
        resetItems = true ;
        LayoutForm layout = LayoutForm.mainForm ;
        // forPlaying is assigned inside the call, so the field is set and then used to pick which
        // copied list to fetch.
        listCopied = layout.GetCopiedFiles (this.forPlaying = forPlaying) ;
    }

    // Apply language
    //----------------

    public void ApplyLanguage ()
    {
        SetCaption (Strings.GetCaption (forPlaying ? "InPlaying" : "Clipboard")) ;
    }

    // CreateControls
    //----------------

    protected override void CreateControls ()
    {
        base.CreateControls () ;
        
        // The OK button is removed next, and Enter is bound to OpenIt through AcceptButton.
        changeHeight = true;

        // Controls in the upper panel

        source = new TextItem ();
        source.ReadOnly = true ;
        AddLastItem (source) ;
        
        // The list view

        AddListItem (columnNames, columnTypes) ;
        listView.CanDragDrop = true ;
        listView.WithItemTip = true ;
        // The list view asks this form for a path through SetFilePath, which answers with
        // SomeFilePath for the selected row.
        listView.SetFilePaths += new ValueCallback (SetFilePath) ;
        
        // Control buttons

        RemoveOKButton () ;
        AddButton ("OpenIt", Keys.O);
        btnOpenIt = GetButton ("OpenIt") ;
        AddButton ("Remove", Keys.D) ;
        btnRemove = GetButton ("Remove") ;
        AddButton ("Folder", Keys.F) ;
        btnFolder = GetButton ("Folder") ;

        AcceptButton = btnOpenIt ;
        
        // The contextual menu

        SetContextMenu () ;
                
        // And the minimum size
        SetMinimumSize (505, 333) ;
    }

    // Events
    //--------

    // ProcessKey

    protected override bool ProcessKey (Keys keyData)
    {
        bool processed = false ;

        // Only Ctrl without Alt is handled here: Ctrl+C copies, Ctrl+J copies to play, Ctrl+P
        // opens; any other key sets processed back to false.
        if (ExtendedForm.hasAlt || !ExtendedForm.hasControl) { }
        else
        {
            processed = true ;
            
            switch (ExtendedForm.keyCode)
            {
                case Keys.C :
                    CopyItem () ;
                    break ;
                    
                case Keys.J :
                    CopyPlay () ;
                    break ;
                    
                case Keys.P :
                    OpenItem () ;
                    break ;
                
                default :
                    processed = false ;
                    break ;
            }
        }
        
        // Short-circuit means base.ProcessKey runs only when no local shortcut handled the key.
        return(processed || base.ProcessKey (keyData)) ;
    }

    // ProceedOK

    protected override bool ProceedOK ()
    {
        switch (clickedButton)
        {
            case "OpenIt" :
                OpenItem () ;
                break ;
                
            case "Remove" :
                RemoveFromList (SelectedIndex) ;
                break ;
                
            case "Folder" :
                InFolder () ;
                break ;
        }
        
        InListView () ; // Even after Cancel !
        return(false) ; // Stay in the form !
    }

    // SelectedChanged

    protected override void SelectedChanged (object item)
    {
        // Selection changes during a removal skip the refresh, so the view is not updated against
        // a row that is being taken out.
        if (!inRemove)
            UpdateView () ;
    }
    
    // ActivateSelected
    
    protected override void ActivateSelected (object item)
    {
        // Activating a row goes through the same path as clicking OpenIt, including ProceedOK and
        // its InListView call.
        PerformClick ("OpenIt") ;
    }

    // ResetItems

    protected override void ResetItems ()
    {
        // When nothing was copied since the last fill, the rows are kept as they are; after a
        // rebuild the last row is selected.
        if (listCopied.Changed > Changed)
        {
            base.ResetItems () ;
            listView.SelectedIndex = listView.LastIndex;
        }

        listView.EnsureVisible () ;
    }

    // FillItems

    protected override void FillItems ()
    {
        int n = listCopied.Count ;

        // Rows are skipped for empty sources while Tag keeps the array index, so Sources {"a", "",
        // "c"} gives two rows tagged 0 and 2.
        for (int i = 0 ; i < n ; i++)  // (* Theoretically, no selection when 0 *)
        {
            string filePath = listCopied.Sources[i] ;
            
            if (Common.IsEmpty (filePath))
                continue ;
            
            string name = Path.GetFileName (filePath) ;
            ListViewItem item = listView.AddItem (name) ;
            ViewList.AddSubItem (item, listCopied.Volumes[i]) ;

            // Don't forget !
            DateTime date = listCopied.InDates[i] ;
            ViewList.AddSubItem (item, date.ToShortDateString ()) ;
            ViewList.AddSubItem (item, date.ToShortTimeString ()) ;
            // The size uses the resolved path on the forPlaying side, so filling may write
            // relocated paths back into listCopied.
            ViewList.AddSubItem (item, GetSizeString (GetFilePath (forPlaying, i))) ;
            
            item.ToolTipText = name ;
            item.Tag = i ;
        }
        
        listView.CanSortList = true ;
        // Stamped after filling so the next ResetItems compares against this pass.
        Changed = DateTime.Now ;
    }

    // DeleteListItem

    protected override bool DeleteListItem (int index)
    {
        // Shift deletes the file or folder on disk and returns false so the row stays; otherwise
        // the entry is removed from listCopied.
        if (index < 0 || SelectedItem == null) return (false) ;
        if (Common.IsShift) { DeleteIt () ; return (false) ; }
        return (DeleteItemFromList (listCopied)) ;
    }
    
    // SetContextMenu
    //----------------

    void SetContextMenu ()
    {
        ContextMenuOne menu = new ContextMenuOne ("CopyMenu") ;
        menu.Popup += new EventHandler (Menu_Popup) ;
        // ItemClicked is a static event reached through the MenuItemEx type, so Menu_Click gets
        // clicks from every such menu and filters by name.
        MenuItemEx.ItemClicked += new NamedCallback (Menu_Click) ;
        listView.ContextMenu = menu ;
    }
    
    // Menu_Popup
    //------------

    void Menu_Popup (object sender, EventArgs ea)
    {
        Menu menu = (Menu) sender ;
        
        bool canRemove = (SelectedIndex >= 0) ;
        // True only when the path on the forPlaying side exists or can be relocated.
        bool canLocate = (ItemFilePath != null) ;

        foreach (MenuItemEx item in menu.MenuItems)
        {
            bool enabled = true ;
            
            switch (BaseStrings.LastName (item.Name))
            {
                case "RemoveIt" :
                    enabled = canRemove ;
                    break ;
                    
                case "DeleteIt" :
                    enabled = canLocate ;
                    break ;
                    
                case "InFolder" :
                    // In playing mode InFolder works without a path, since it falls back to the
                    // configured play folder.
                    enabled = forPlaying || canLocate ;
                    break ;
                    
                case "PlayItem" :
                case "CopyItem" :
                    enabled = CanCopyItem ;
                    break ;
                    
                case "CopyPlay" :
                    enabled = CanCopyPlay ;
                    break ;
            }

            item.Enabled = enabled ;
        }
    }

    // Menu_Click
    //------------

    void Menu_Click (string name)
    {
        // Ignores clicks that come from menus other than "CopyMenu".
        if (BaseStrings.BaseName (name) != "CopyMenu")
            return ;
        
        switch (BaseStrings.LastName (name))
        {
            case "PlayItem" :
                OpenItem () ;
                break ;
                
            case "InFolder" :
                InFolder () ;
                break ;
                
            case "DeleteIt" :
                DeleteIt () ;
                break ;
                
            case "CopyItem" :
                CopyItem () ;
                break ;
                
            case "CopyPlay" :
                CopyPlay () ;
                break ;
                
            case "RemoveIt" :
                RemoveFromList (SelectedIndex) ;
                break ;
        }
    }

    // Processus
    //-----------
    
    void InFolder ()
    {
        string itemPath = ItemFilePath ;
        
        // With no resolvable item path, the folder from LayoutForm.config.PlayVideoFrom is opened.
        Program.OpenFolder ((itemPath != null) ? Path.GetDirectoryName (itemPath)
                                               : LayoutForm.config.PlayVideoFrom) ;
    }
    
    // OpenItem

    void OpenItem ()
    {
        string filePath = SomeFilePath ;

        // The second argument is true when the action did not come from the keyboard.
        if (filePath != null)
            MainForm.OpenPath (filePath, !ExtendedForm.FromKeyboard) ;
    }
    
    void CopyItem ()
    {
        string filePath = SomeFilePath ;

        if (filePath == null)
            return ;
        
        // Shift copies text: Ctrl+Shift the full path, Shift alone just the file name; without
        // Shift the path goes to Database.CopyPaths with the flag set to !forPlaying.
        if (Common.IsShift)
            MainFormBase.CopyToClipboard (Common.IsControl ? filePath
                                                           : Path.GetFileName (filePath)) ;
        else
            Database.CopyPaths (ArrayService.GetList (filePath), !forPlaying) ;
    }

    void CopyPlay ()
    {
        // Copies the source only when it exists and no target can be found, which is what
        // CanCopyPlay checks.
        if (CanCopyPlay) LayoutForm.mainForm.CopyToPlay (ArrayService.GetList (SourceFilePath), forPlaying) ;
    }

    void DeleteIt ()
    {
        string itemPath = ItemFilePath ;

        // Needs a resolvable path and the user's confirmation before anything is removed.
        if (itemPath == null || !Common.AskFor ("DeleteFile", itemPath))
            return ;
        
        try
        {
            // A folder is removed as a whole; failures are shown through InfoForm and do not stop
            // the refresh below.
            if (Paths.FolderExists (itemPath))
                Paths.RemoveFolder (itemPath) ;
            else if (File.Exists (itemPath))
                File.Delete (itemPath) ;
        }
        catch (Exception ex) { InfoForm.ShowException (ex) ; }
        
        Thread.Sleep (500) ;    // Small delay to let the file system work
        UpdateView () ;
    }

    // SetFilePath

    string SetFilePath (object state)
    {
        return (SomeFilePath) ;
    }
    
    // GetSizeString

    static string GetSizeString (string itemPath)
    {
        long size = 0 ;
        
        if (Paths.FolderExists (itemPath))
            size = FileInfoService.GetFolderSize (itemPath) ;
        else if (File.Exists (itemPath))
            size = new FileInfo (itemPath).Length ;

        string factor ;

        // A size of 0, from a missing path or an empty file, leaves the cell null; otherwise the
        // shown size and its factor are joined by Common.Spaced.
        return ((size != 0) ? Common.Spaced (MediaFileItem.GetShownSize (size, out factor), factor) : null) ;
    }

    // GetFilePath
    
    string GetFilePath (bool target)
    {
        return (GetFilePath (target, ItemIndex)) ;
    }

    /// <summary>
    /// Index -1 or an empty entry gives null; an existing path is returned as is; a missing one is
    /// relocated, the target through config.InPlayingFolder and the source through
    /// database.GetWorkingPath with the row's volume, and a hit is cached back into the array.
    /// </summary>
    string GetFilePath (bool target, int index)
    {
        string path = null ;

        if (index >= 0)
        {
            path = (target) ? listCopied.Targets[index] : listCopied.Sources[index] ;

            if (Common.IsEmpty (path))
                path = null ;
            else if (!Paths.PathExists (path))
            {
                path = (target) ? LayoutForm.config.InPlayingFolder (path, null)
                                : LayoutForm.database.GetWorkingPath (path, listCopied.Volumes[index], null, true) ;
                
                if (!Paths.PathExists (path))
                    path = null ;
                else if (target)
                    listCopied.Targets[index] = path ;
                else
                    listCopied.Sources[index] = path ;
            }
        }
        
        return (path) ;
    }
    
    // Accessors

    string TargetFilePath
    {
        get { return (GetFilePath (true)) ; }
    }
    
    string SourceFilePath
    {
        get { return (GetFilePath (false)) ; }
    }
        
    string ItemFilePath
    {
        get { return (GetFilePath (forPlaying)) ; }
    }
    
    string SomeFilePath
    {
        // Prefers the target when it is an existing file; File.Exists is false for null or a
        // folder, so those cases fall back to the source.
        get { return (File.Exists (TargetFilePath) ? TargetFilePath : SourceFilePath) ; }
    }
        
    /// <summary>
    /// Source present but target not found, the only case where copying to play makes sense.
    /// </summary>
    bool CanCopyPlay { get { return (SourceFilePath != null && TargetFilePath == null) ; } }
    bool CanCopyItem { get { return (SomeFilePath != null) ; } }

    int ItemIndex
    {
        get {
            ListViewItem item = SelectedItem ;
            // The Tag holds the array index set in FillItems, not the row position.
            return ((item != null) ? (int) item.Tag : -1) ;
        }
    }
    
    // UpdateItem ---
    
    void UpdateItem ()
    {
        ListViewItem item = SelectedItem ;
        
        if (item != null)
            ViewList.SetSubItemText (item, 5, GetSizeString (ItemFilePath)) ;
    }
    
    protected override void UpdateView ()
    {
        int index = ItemIndex ;
        bool hasItem = (index >= 0) ;

        string sourcePath = (hasItem) ? listCopied.Sources[index] : null ;
        // Shows the folder of the raw stored source path, not of a relocated one.
        source.Text = (Paths.IsValidFilePath (sourcePath)) ? Path.GetDirectoryName (sourcePath) : null ;
        
        bool hasTarget = (ItemFilePath != null) ;
        btnOpenIt.Enabled = (SomeFilePath != null) ;
        btnRemove.Enabled = hasItem ;
        // Same rule as the menu's InFolder entry.
        btnFolder.Enabled = hasTarget || forPlaying ;
        UpdateItem () ;
    }
}
