/*
 * Form base holding several groups of tab pages, one ItemPages per group name, and showing one
 * group at a time. The subclass fills tabControls and may add a tool bar, and OnLoad then selects
 * the stored group and page. Before load, SelectGroup only records names; after load it swaps
 * which group is visible. ProcessKey maps Alt and Ctrl keys to tab and group navigation and to the
 * selected page's Change methods. Showing the form reloads every page's options.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


internal abstract class TabPagesForm : HolderForm
{
    /// <summary>
    /// One entry per group name, in the same order; the base only allocates the array.
    /// </summary>
    protected ItemPages[] tabControls;

    protected ItemPages tabControl;
    protected ToolLine toolLine;
    protected UserControl controls;
    protected LineControl buttons;

    protected string[] groupNames;
    protected string groupName, pageName;
    /// <summary>
    /// shownGroups limits Alt+Shift cycling to the first groups. It starts as all of them.
    /// </summary>
    protected int groupIndex, shownGroups;

    #region Methods

    protected TabPagesForm(
        string name, params string[] groupNames)
        : base()
    {
        Name = name;

        closeOnEscape = false;
        this.groupNames = groupNames;
        shownGroups = groupNames.Length;
        simpleForm = !(gradiented = Application.RenderWithVisualStyles);

        // Height grows by the button size above 24. For example, SetButtonsSize 28 with normal
        // fonts on a newer system gives 782 x 494.
        int add = AppSettings.SetButtonsSize - 24;

        ClientSize = Program.LargeFonts ? new Size(900, (Program.PrevWindows ? 550 : 544) + add) :
            new Size(782, (Program.PrevWindows ? 494 : 490) + add);
        // This virtual call runs a subclass override before that subclass's own constructor body.
        CreateControls();

        LineItem.LineLayout = true;
        SetMinSize(0); SetMaxSize(222);
        FormBorderStyle = FormBorderStyle.Sizable;
    }

    #region CreateControls

    protected virtual void CreateControls()
    {
        tabControls = new ItemPages[groupNames.Length];

        // When the override returns true, it must already have created toolLine, which is placed
        // right-aligned in a holder 26 pixels high.
        if (CreateToolBar())
        {
            UserControl holder = controls = new ForControls();

            holder.Parent = baseControl;
            holder.Height = 26; SetControlsWidth();

            ToolLine line = toolLine;
            line.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            line.Left = holder.Width - line.Width;
            line.Parent = holder;
        }
    }

    #endregion

    protected override void OnLoad(EventArgs ea)
    {
        // Gives the first group as a default, since SelectGroup returns early for an unknown name.
        tabControl = tabControls[0];

        base.OnLoad(ea);
        SelectGroup(groupName, pageName, true);
    }

    protected void SelectGroup(string groupName)
    {
        SelectGroup(groupName, null, false);
    }

    /// <summary>
    /// ForSelectGroup may rewrite the names first. Without force, the same group with no page or
    /// the same page is a no-op. An unknown group changes nothing. Before load only the names are
    /// stored, and OnLoad reapplies them with force.
    /// </summary>
    protected void SelectGroup(string groupName,
        string pageName, bool force)
    {
        ItemPages[] tabs = tabControls;

        ForSelectGroup(ref groupName, ref pageName);

        if (!force && this.groupName == groupName)
        {
            if (pageName == null || this.pageName == pageName)
                return;
        }

        int index = Array.IndexOf(groupNames, groupName);
        if (index < 0) return;

        groupIndex = index;
        this.groupName = groupName;
        this.pageName = pageName;

        if (isLoaded)
        {
            foreach (ItemPages item in tabs)
                if (item.Name == groupName) item.Visible = true;
            foreach (ItemPages item in tabs)
                if (item.Name != groupName) item.Visible = false;

            tabControl = tabs[index];

            if (pageName != null)
            {
                tabControl.SelectTab(pageName);
            }
            else this.pageName = SelectedName;

            EnableToolButtons();
            ForSelectGroup();
        }
    }

    protected virtual bool CreateToolBar()
    {
        return false;
    }

    public string SelectedName
    {
        get
        {
            return tabControl.SelectedTab.Name;
        }
    }

    public ItemsPage SelectedPage
    {
        get
        {
            return (ItemsPage)tabControl.SelectedTab;
        }
    }

    protected virtual void EnableToolButtons()
    {
    }

    protected virtual void ForSelectGroup()
    {
    }

    protected virtual void ForSelectGroup(ref string groupName, ref string pageName)
    {
    }

    protected override bool ProcessKey(Keys keyCode)
    {
        // For every form with tab pages...
        bool control = BaseForm.hasControl;
        bool shift = BaseForm.hasShift;
        bool alt = BaseForm.hasAlt;

        if (alt && !control)
        {
            bool left = keyCode == Keys.Left;
            if (left || keyCode == Keys.Right)
            {
                ItemPages tabs = tabControl;

                // Both modes wrap around. With 4 shown groups, Alt+Shift+Right from index 3 goes
                // to 0, and Left from 0 goes to 3.
                int change, max;
                if (shift)
                {
                    max = shownGroups - 1;
                    change = Array.IndexOf(groupNames, groupName);
                }
                else
                {
                    max = tabs.TabCount - 1;
                    change = tabs.SelectedIndex;
                }
                change += left ? -1 : +1;

                if (change < 0) change = max;
                if (change > max) change = 0;

                if (shift)
                {
                    SelectGroup(groupNames[change]);
                }
                else tabs.SelectedIndex = change;

                return true;
            }
        }

        if (control && !alt)
        {
            bool m = keyCode == Keys.Q, p = keyCode == Keys.W, l = keyCode == Keys.E;
            if (m || p || l)
            {
                ItemsPage page = SelectedPage;

                // Ctrl+Shift+E calls ChangeLast, Ctrl+E or Ctrl+Shift+W calls ChangeNext, Ctrl+W
                // or Ctrl+Shift+Q calls ChangePlus, and Ctrl+Q calls ChangeView.
                if (l && shift != false) page.ChangeLast();
                else if (l || (p && shift != false)) page.ChangeNext();
                else if (p || (m && shift != false)) page.ChangePlus();
                else page.ChangeView();

                return true;
            }
        }

        return base.ProcessKey(keyCode);
    }

    protected override void OnSizeChanged(EventArgs ea)
    {
        base.OnSizeChanged(ea);
        SetControlsWidth();
    }

    protected override void OnVisibleChanged(EventArgs ea)
    {
        ForPages(null, Visible);
        base.OnVisibleChanged(ea);
    }

    protected void ForPages(string name)
    {
        ForPages(name, Current.GetValue(name));
    }

    /// <summary>
    /// With a null name, item must be a bool. When it is true, each page reloads through SetOptions
    /// with InSetItems set and has IsChanged cleared. Hidden pages get WasVisible false either way.
    /// With a name, that property is set on every page by reflection.
    /// </summary>
    protected void ForPages(string name, object item)
    {
        foreach (ItemPages tabs in tabControls)
            foreach (ItemsPage page in tabs.tabPages)

                if (name == null)
                {
                    if ((bool)item)
                    {
                        LineItem.InSetItems = true;
                        page.SetOptions();
                        page.IsChanged = false;
                        LineItem.InSetItems = false;
                    }

                    if (page.Visible != true)
                        page.WasVisible = false;
                }
                else Reflected.SetProperty(page, name, item);
    }

    void SetControlsWidth()
    {
        UserControl holder = controls;

        if (holder != null)
        {
            // For example, a base width of 800 with baseSize 8 gives a width of 384 and a left of
            // 414, leaving 2 pixels on the right.
            holder.Width = baseControl.Width / 2 - baseSize * 2;
            holder.Left = baseControl.Width - holder.Width - 2;
        }
    }

    #endregion
}
