/*
 * Hosts several ItemPagesHolder groups, one per name in groupNames, with only the current one
 * visible; tabControl, groupName, pageName and groupIndex track it. The constructor sizes the form
 * and calls the virtual CreateControls, which allocates tabControls and optionally a toolbar. The
 * first OnLoad builds each holder's controls, makes the first holder current and forces
 * SelectGroup with the stored names; before that, SelectGroup only records them. Alt+arrows cycle
 * pages or groups, Ctrl+Q/W/E change the page view, and showing or hiding the form sets up or
 * closes page options.
 */
using System;
using System.Drawing;
using System.Windows.Forms ;


// Processes

// Base for various view forms.
//------------------------------

abstract class TabControlsForm : HolderForm
{
    // Fields

    protected ItemPagesHolder[] tabControls ;
    /// <summary>
    /// Current holder; it stays null until the first OnLoad.
    /// </summary>
    protected ItemPagesHolder  tabControl ;

    protected ToolBarEx toolLine ;
    protected UserControl controls ;
    protected LineControl buttons ;
    
    protected string[] groupNames ;
    protected string groupName ;
    protected string pageName ;
    protected int groupIndex ;
    /// <summary>
    /// Number of groups that Alt+Shift+arrow cycles through, counted from the start of groupNames;
    /// it starts at all of them.
    /// </summary>
    protected int shownGroups ;
    /// <summary>
    /// Alt plus this key calls buttons.LetCheck.
    /// </summary>
    protected Keys checkKey = Keys.None ;

    // Properties
    //------------

    // ShowCheck

    protected bool ShowCheck
    {
        set {
            // Write-only; buttons must exist before this is set.
            buttons.ShowCheck = value ;
        }
    }

    protected int LeftZoneWidth
    {
        set {
            buttons.LeftZoneWidth = value ;
        }
    }

    // SelectedPage

    public ItemsPage SelectedPage
    {
        get { return(tabControl.SelectedPage) ; }
    }

    // SelectedName

    public string SelectedName
    {
        get { return(tabControl.SelectedName) ; }
    }

    // GetPagesHolder
    //----------------

    public ItemPagesHolder GetPagesHolder (int index)
    {
        return(tabControls[index]) ;
    }
    
    // Fields

    protected MainForm mainForm = MainFormBase.TheForm ;
    /// <summary>
    /// True until the first OnLoad; while it is set, SelectGroup only stores the names and holders
    /// are not yet shown.
    /// </summary>
    protected bool doOnLoad = true ;

    // Constructors
    //--------------

    // Main constructor

    protected TabControlsForm (string name, string[] groupNames)
    {
        Name = name ;
        closeOnEscape = false ;
        this.groupNames = groupNames ;
        shownGroups = groupNames.Length ;

        // Old-style...
        simpleForm = !Program.ImprovedStyle ;
        // Large fonts give 900 wide, otherwise 782; the height is 6 pixels more when
        // Program.PrevWindows is set.
        ClientSize = Program.LargeFonts
                     ? (new Size (900, (!Program.PrevWindows) ? 544 : 550))
                     : (new Size (782, (!Program.PrevWindows) ? 488 : 494)) ;

        // A virtual call from the constructor, so derived overrides run before the derived
        // constructor body.
        CreateControls () ;

        LineItem.LineLayout = true ; // Because items are created initially
        
        SetMinimumSize (22) ;       // for Command !
        SetMaximumSize (222) ;      // for Command !
        FormBorderStyle = FormBorderStyle.Sizable ;
    }

    // CreateControls
    //----------------

    protected virtual void CreateControls ()
    {
        CreateBaseControl () ;

        // Only allocated here, one slot per group name; OnLoad iterates every slot.
        tabControls = new ItemPagesHolder[groupNames.Length] ;

        // CreateToolBar returns false by default; an override returning true must have created
        // toolLine, which is used below.
        if (CreateToolBar ())
        {
            controls = new ForControls () ;
            controls.Parent = baseControl ;
            controls.Height = 25 ; // toolLine.Height;
            // Remains normally to be placed in the title bar !
            SetControlsWidth () ;

            toolLine.Anchor = AnchorStyles.Top | AnchorStyles.Right ; // Already it !
            // Puts the toolbar's right edge at the right edge of the controls panel.
            toolLine.Left = controls.Width - toolLine.Width ;
            toolLine.Parent = controls ;                 // Proper way
        }
    }
    
    // OnLoad

    protected override void OnLoad (EventArgs ea)
    {
        if (doOnLoad)
        {
            foreach (ItemPagesHolder holder in tabControls)
                holder.CreateControls () ;
            
            // Needs at least one group in tabControls.
            tabControl = tabControls[0]; // Our default for now !
        }
        
        base.OnLoad (ea) ;
        
        // Cleared before the forced SelectGroup so that the call really shows the group instead of
        // only storing names.
        doOnLoad = false ;
        SelectGroup (groupName, pageName, true) ;
    }

    // Configuration
    //---------------

    // SetPagesProperty

    protected void SetPagesProperty (string name)
    {
        // Takes the value stored in Current under the same name.
        SetPagesProperty (name, Current.GetValue (name)) ;
    }

    protected void SetPagesProperty (string name, object value)
    {
        foreach (ItemPagesHolder holder in tabControls)
            holder.SetPagesProperty (name, value);
    }

    // SelectGroup
    //-------------

    protected void SelectGroup (string groupName)
    {
        SelectGroup (groupName, null, false) ;
    }
    
    protected void SelectGroup (string groupName, string pageName, bool force)
    {
        // Overrides may rewrite either name before anything is compared.
        PreSelectGroup (ref groupName, ref pageName) ;
        
        // With the same group already current, nothing happens when pageName is null or already
        // selected, unless force is set.
        if (!force && this.groupName == groupName
                   && (pageName == null || this.pageName == pageName))
            return ;
        
        int index = Array.IndexOf (groupNames, groupName) ;

        // An unknown group name is ignored and the current state is kept.
        if (index < 0)
            return ;
        
        this.pageName = pageName ;
        this.groupName = groupName ;
        groupIndex = index ;
        
        if (doOnLoad)
            return ;
        
        // The target holder is shown before the others are hidden, so at no point is no holder
        // visible.
        foreach (ItemPagesHolder holder in tabControls)
            if (holder.Name == groupName)
                holder.Visible = true ;
        
        foreach (ItemPagesHolder holder in tabControls)
            if (holder.Name != groupName)
                holder.Visible = false ;
        
        tabControl = GetPagesHolder (index) ;

        // With no page given, pageName records whichever tab the holder has selected.
        if (pageName != null)
            tabControl.SelectTab (pageName) ;
        else
            this.pageName = SelectedName ;
        
        EnableToolButtons () ;
        PostSelectGroup () ;
    }

    // Overridable

    protected virtual bool CreateToolBar ()
    {
		return(false) ;
    }
	
    protected virtual void EnableToolButtons ()
    {
    }
    
    protected virtual void PostSelectGroup ()
    {
    }
    
    protected virtual void PreSelectGroup (ref string groupName, ref string pageName)
    {
    }

    // Events
    //--------

    // OnVisibleChanged

    protected override void OnVisibleChanged (EventArgs ea)
    {
        if (Visible)
            SetupOptions () ;
        else
            CloseOptions () ;

        base.OnVisibleChanged (ea) ;
    }

    // ProcessKey
    //------------

    protected override bool ProcessKey (Keys keyData)
    {
        // Local shortcuts for group or page selection
        //---------------------------------------------

        if (ExtendedForm.isNone && ExtendedForm.keyCode == Keys.F1)
        {
            MainForm.ShowQuickHelp () ;
            return(true) ;
        }

        // Tested before the Alt+arrow handling, so checkKey wins when it matches.
        if (ExtendedForm.isAlt && ExtendedForm.keyCode == checkKey)
        {
            buttons.LetCheck () ;
            return(true) ;
        }

        if (ExtendedForm.hasAlt && !ExtendedForm.hasControl)
        {
            bool isLeft = (ExtendedForm.keyCode == Keys.Left) ;
            bool isRight = (ExtendedForm.keyCode == Keys.Right) ;
            
            if (isLeft || isRight)
            {
                int n ;
                int index ;
                
                if (ExtendedForm.hasShift)
                {
                    // Shift cycles groups, moving from the current group's position; without Shift
                    // it cycles tabs in the current holder.
                    n = shownGroups - 1 ;
                    index = Array.IndexOf (groupNames, groupName) ;
                }
                else
                {
                    n = tabControl.TabCount - 1 ;
                    index = tabControl.SelectedIndex ;
                }
                
                // Wraps around: with 3 tabs, n is 2, index 2 plus 1 is 3 and becomes 0, and index
                // 0 minus 1 is -1 and becomes 2.
                index += (isLeft ? -1 : 1) ;
                
                if (index < 0)
                    index = n ;

                if (index > n)
                    index = 0 ;
                
                if (ExtendedForm.hasShift)
                    SelectGroup (groupNames[index]) ;
                else
                    tabControl.SelectedIndex = index ;
                
                return(true) ;
            }
        }

        if (ExtendedForm.hasControl && !ExtendedForm.hasAlt)
        {
            bool isPrev = (ExtendedForm.keyCode == Keys.Q) ;
            bool isNext = (ExtendedForm.keyCode == Keys.W) ;
            bool isLast = (ExtendedForm.keyCode == Keys.E) ;
            
            if (isPrev || isNext || isLast)
            {
                // && binds tighter than ||: Ctrl+Shift+E gives ChangeLast, Ctrl+E or Ctrl+Shift+W
                // gives ChangeNext, Ctrl+W or Ctrl+Shift+Q gives ChangePlus, and plain Ctrl+Q
                // gives ChangeView.
                if (isLast && ExtendedForm.hasShift)
                    SelectedPage.ChangeLast () ;
                else if (isLast || isNext && ExtendedForm.hasShift)
                    SelectedPage.ChangeNext () ;
                else if (isNext || isPrev && ExtendedForm.hasShift)
                    SelectedPage.ChangePlus () ;
                else
                    SelectedPage.ChangeView () ;
                
                return(true) ;
            }
        }

        return(base.ProcessKey (keyData)) ;
    }
    
    // OnSizeChanged
    //---------------
    
    protected override void OnSizeChanged (EventArgs ea)
    {
        base.OnSizeChanged (ea) ;
        // The controls panel tracks the base control's new width.
        SetControlsWidth () ;
    }
    
    // Methods
    //---------

    protected void SetupOptions ()
    {
        foreach (ItemPagesHolder holder in tabControls)
            foreach (ItemsPage page in holder.TabPages)
            {
                // Every page gets its options set up and IsChanged cleared, so CloseOptions later
                // sees only changes made while the form was shown.
                page.SetupOptions () ;
                page.IsChanged = false ;
                
                if (!page.Visible)
                    page.WasVisible = false ;
            }
    }
    
    protected void CloseOptions ()
    {
        foreach (ItemPagesHolder holder in tabControls)
            foreach (ItemsPage page in holder.TabPages)
            {
                // Only pages that were visible and changed get CloseOptions; hidden pages then
                // lose WasVisible.
                if (page.WasVisible && page.IsChanged)
                    page.CloseOptions () ;
                
                if (!page.Visible)
                    page.WasVisible = false ;
            }
    }
    
    private void SetControlsWidth ()
    {
        if (controls != null)
        {
            // Half the base width less two baseSize units, right-aligned 2 pixels inside; with a
            // base width of 800 and baseSize 4, the width is 392 and Left is 406.
            controls.Width = baseControl.Width / 2 - baseSize * 2 ;
            controls.Left = baseControl.Width - controls.Width - 2 ;
        }
    }
}
