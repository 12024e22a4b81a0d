/*
 * Hosts two stacked browser panes, "1" and "2", of which only the selected one is visible, plus a
 * ViewLine strip for switching between them and showing their titles. Settings changes are not
 * pushed into the pages at once. Every pane has an ItemState of pending flags, and SetForEach
 * raises a flag on all panes and tries the matching script call through reflection. A script call
 * clears its flag only when the page is ready and the script reports success. UpdateOnIdle retries
 * the pending flags in a fixed order, and also notices when a pane has loaded a new document, so
 * that the mouse hook and the title are applied again. A pane counts as empty while its title in
 * the ViewLine equals its own name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

class ItemView : Control
{
    /// <summary>
    /// Last HtmlDocument hooked by SetHtmlMouse for each pane; UpdateOnIdle compares against it to
    /// detect a new document.
    /// </summary>
    ListDictionary documents = new ListDictionary();
    /// <summary>
    /// ListDictionary keeps insertion order, so "1" comes before "2" in every enumeration, and the
    /// position is the view index.
    /// </summary>
    ListDictionary htmlViews = new ListDictionary();
    Dictionary<string, ItemState> viewState =
        new Dictionary<string, ItemState>();
    bool inDebug;
    string viewName;
    string emptyPath;
    ViewLine viewLine;
    Control container;

    public StateCallback SelectedChanged;

    #region construction

    public ItemView()
    {
        container = new Control();
        container.Dock = DockStyle.Fill;
        container.Parent = this;

        AddHtmlView("1");
        AddHtmlView("2");

        viewLine = new ViewLine();
        ListDictionary views = htmlViews;
        viewLine.SetItems(views.Keys, views.Count);
        // Pane "1" starts current, matching AddHtmlView, which makes only "1" visible.
        viewLine.SetChecked(viewName = "1");
        viewLine.SelectedChanged += SelectedIsChanged;
        viewLine.Visible = false;
        viewLine.Parent = this;
    }

    #endregion

    #region properties

    public string ImagePath
    {
        get { return GetBrowser(viewName).ImagePath; }
        set { GetBrowser(viewName).ImagePath = value; }
    }

    public int ImageIndex
    {
        get { return GetBrowser(viewName).ImageIndex; }
        set { GetBrowser(viewName).ImageIndex = value; }
    }

    bool InvokeScript(string viewName, string scriptName,
        params object[] args)
    {
        return GetBrowser(viewName).InvokeScript(scriptName, args);
    }

    public string EmptyPath
    {
        set
        {
            emptyPath = value;
            SetEmptyPaths();
        }
    }

    void AddHtmlView(string viewName)
    {
        ListDictionary views = htmlViews;
        // Adding an existing name does nothing. A new pane joins the current debug setting, starts
        // hidden unless it is "1", and gets fresh pending flags.
        if (!views.Contains(viewName))
        {
            HtmlView view = new HtmlView(viewName);
            view.Parent = container;
            view.Dock = DockStyle.Fill;
            views.Add(viewName, view);
            SetInDebugMode(viewName, inDebug);
            view.Visible = viewName == "1";
            viewState[viewName] = new ItemState();
        }
    }

    public bool ShowViewLine
    {
        set { viewLine.Visible = value; }
    }

    public DataItem CurrentItem
    {
        get { return GetBrowser(viewName).DataItem; }
        set { GetBrowser(viewName).DataItem = value; }
    }

    public bool InDebugMode
    {
        set
        {
            // inDebug is assigned inside the loop, so with no panes the stored value would stay
            // unchanged.
            if (inDebug != value)
            {
                IDictionaryEnumerator views = htmlViews.GetEnumerator();
                while (views.MoveNext())
                    SetInDebugMode((string)views.Key, inDebug = value);
            }
        }
    }

    public string DocumentPath
    {
        set
        {
            string viewName = this.viewName;
            SetDocumentPath(viewName, value);
            // Right after loading into pane "1" while it still shows its own name as title, the
            // other panes that have no path yet are given either the empty page or the same path,
            // depending on SetToLastItem.
            if (viewName == "1" && IsEmptyDocument(viewName))
            {
                IDictionaryEnumerator views = htmlViews.GetEnumerator();
                while (views.MoveNext())
                {
                    string othName = (string)views.Key;
                    if (viewName != othName &&
                        Common.IsEmpty(GetDocumentPath(othName)))
                    {
                        SetDocumentPath(othName,
                            AppSettings.SetToLastItem ? emptyPath : value);
                    }
                }
            }
        }
    }

    #endregion

    #region public functions

    public void SetEmptyPath()
    {
        SetEmptyPath(viewName);
    }

    /// <summary>
    /// Setting the title to the pane's own name is what marks it as empty for IsEmptyDocument.
    /// </summary>
    public void SetEmptyPath(string viewName)
    {
        SetDocumentPath(viewName, emptyPath);
        SetTitle(viewName, viewName);
    }

    public void SetEmptyPaths()
    {
        IDictionaryEnumerator names = htmlViews.GetEnumerator();
        while (names.MoveNext())
        {
            SetEmptyPath((string)names.Key);
        }
    }

    public void SetEmptyNames()
    {
        IDictionaryEnumerator names = htmlViews.GetEnumerator();
        while (names.MoveNext())
        {
            string name = (string)names.Key;
            SetTitle(name, name);
        }
    }

    public bool IsEmptyDocument(string viewName)
    {
        // Compares the ViewLine text, not the browser, so a pane stays "empty" until an idle pass
        // replaces its title with the document title.
        return viewLine.GetCheck(viewName).Text == viewName;
    }

    void SetTitle(string viewName, string title)
    {
        viewLine.SetText(viewName, title);
        SetViewState(viewName, "SetTitle", false);
    }

    public int ViewIndex
    {
        get { return GetViewIndex(viewName); }
        set
        {
            // Selecting the index already shown does nothing, so no popups are closed and no
            // callback fires.
            if (ViewIndex != value)
            {
                SetViewIndex(value);
            }
        }
    }

    public int GetViewIndex(string viewName)
    {
        IDictionaryEnumerator views = htmlViews.GetEnumerator();

        int setIndex = 0;
        while (views.MoveNext())
        {
            // Position in insertion order, or -1 for an unknown name.
            if (viewName == (string)views.Key)
                return setIndex;
            setIndex++;
        }
        return -1;
    }

    void SetViewIndex(int setIndex)
    {
        // Wraps around: with two panes, index 2 becomes 0 and -1 becomes 1.
        int setCount = htmlViews.Count - 1;
        if (setIndex > setCount)
            setIndex = 0;
        if (setIndex < 0)
            setIndex = setCount;
        IDictionaryEnumerator views = htmlViews.GetEnumerator();
        setCount = 0;
        while (views.MoveNext())
        {
            string viewName = (string)views.Key;
            // Every pane, not only the one selected, is asked to hide its popup before the switch.
            InvokeScript(viewName, "HidePopup", null);
            if (setCount == setIndex)
                SelectedIsChanged(viewName);
            setCount++;
        }
    }

    void SelectedIsChanged(string viewName)
    {
        string oldName = this.viewName;
        if (oldName == viewName)
            return;
        // Switching to an empty pane from one that shows something carries the old pane's path
        // over, so the new pane does not open blank.
        if (IsEmptyDocument(viewName) && !IsEmptyDocument(oldName))
        {
            SetDocumentPath(viewName, GetDocumentPath(oldName));
        }
        // viewName is updated here, so the CurrentItem passed to SelectedChanged below already
        // belongs to the new pane.
        InvokeScript(this.viewName = viewName, "ResetCookie", null);

        IDictionaryEnumerator views = htmlViews.GetEnumerator();
        while (views.MoveNext())
        {
            ((HtmlView)views.Value).Visible = (string)views.Key == viewName;
        }
        Common.Callback(SelectedChanged, CurrentItem);
        viewLine.SetChecked(viewName);

        MainBase.SetReturnFocus();
    }

    public string GetDocumentPath(string viewName)
    {
        // Any exception while reading the path, including an unknown pane name, yields null.
        try { return GetBrowser(viewName).DocumentPath; }
        catch { return null; }
    }

    public void SetDocumentPath(string viewName, string urlPath)
    {
        HtmlView view = GetBrowser(viewName);
        Uri localUri = view.Url;
        string localPath = localUri == null ? null : localUri.LocalPath;
        bool empty = urlPath == emptyPath;
        // Reloading the path already shown is done as a browser refresh instead of a new
        // navigation, and the image state is reset by hand.
        if (AppSettings.RefreshBrowser && !empty && localPath == urlPath)
        {
            view.Refresh();
            view.imagePath = null;
            view.ImageIndex = 0; // otherwise wrong image on item switch
        }
        else
        {
            view.DocumentPath = urlPath;
            // Loading the empty page also clears the pane's item. When a file was loaded before,
            // the empty page's file is copied over it after a 200 ms pause.
            if (empty)
            {
                view.DataItem = null;
                if (localPath != null)
                {
                    #region this may be necessary on strange systems:

                    Thread.Sleep(200);
                    Paths.CopyFile(urlPath, localPath);

                    #endregion
                }
            }
        }
        // The title is not read here; the flag makes the next idle pass fetch it once the document
        // is ready.
        SetViewState(viewName, "SetTitle", true);
    }

    public HtmlView GetBrowser(string viewName)
    {
        return (HtmlView)htmlViews[viewName];
    }

    public void SetInDebugMode(string viewName, bool data)
    {
        GetBrowser(viewName).InDebugMode = data;
    }

    public HtmlDocument GetDocument(string viewName)
    {
        try { return GetBrowser(viewName).Document; }
        catch { return null; }
    }

    bool CanCallScript(string viewName)
    {
        return CanCallScript(viewName, true);
    }

    bool CanCallScript(string viewName, bool visible)
    {
        // Scripts can run only after the main form exists and the pane has a document with a DOM
        // and a body. By default the pane must also be visible, so hidden panes keep their pending
        // flags until they are shown. Any exception counts as not ready.
        if (MainBase.isCreated)
        {
            try
            {
                HtmlView view = GetBrowser(viewName);
                if (view != null && (!visible || view.Visible))
                {
                    HtmlDocument document = GetDocument(viewName);
                    return document != null && document.DomDocument != null &&
                        document.Body != null;
                }
            }
            catch { }
        }
        return false;
    }

    public void UpdateOnIdle()
    {
        ListDictionary docs = documents;
        string viewName = this.viewName; ItemState state;

        // A document object that differs from the one last hooked means a new page was loaded, so
        // the mouse hook and the title must be applied again.
        if (CanCallScript(viewName) &&
            (!docs.Contains(viewName) ||
                !object.ReferenceEquals(docs[viewName],
                    GetDocument(viewName))))
        {
            state = viewState[viewName];
            state.SetHtmlMouse = state.SetTitle = true;
        }

        IDictionaryEnumerator views = htmlViews.GetEnumerator();
        while (views.MoveNext())
        {
            // Reuses the local viewName for each pane in turn; the earlier check applied only to
            // the current pane.
            state = viewState[viewName = (string)views.Key];
            if (CanCallScript(viewName) && state.HasToDo)
            {
                // Each step clears its own flag only when its script succeeds, so failed steps are
                // retried on a later idle pass.
                if (state.OnDeactivate) OnDeactivate(viewName);
                if (state.SetBaseColor) SetBaseColor(viewName);
                if (state.SetBackColor) SetBackColor(viewName);
                if (state.SetShowPopup) SetShowPopup(viewName);
                if (state.SetShowPhoto) SetShowPhoto(viewName);
                if (state.SetShowCover) SetShowCover(viewName);
                if (state.SetShowOther) SetShowOther(viewName);
                if (state.SetOtherName) SetOtherName(viewName);
                if (state.KeepItemView) KeepItemView(viewName);
                if (state.ShowPartLine) ShowPartLine(viewName);
                if (state.SetMaxWidths) SetMaxWidths(viewName);
                if (state.SetHtmlMouse) SetHtmlMouse(viewName);
                if (state.SetTitle) SetTitle(viewName);
            }
        }
    }

    #endregion

    #region set view states

    internal void SetToRefresh()
    {
        // Passing false only sets the flag on every state without calling a method.
        SetForEach("HasToDo", false);
    }

    internal void OnDeactivate()
    {
        SetForEach("OnDeactivate", true);
    }

    internal void SetShowPopup()
    {
        SetForEach("SetShowPopup", true);
    }

    internal void SetShowPhoto()
    {
        SetForEach("SetShowPhoto", true);
    }

    internal void SetShowCover()
    {
        SetForEach("SetShowCover", true);
    }

    internal void SetShowOther()
    {
        SetForEach("SetShowOther", true);
    }

    internal void SetOtherName()
    {
        SetForEach("SetOtherName", true);
    }

    internal void KeepItemView()
    {
        SetForEach("KeepItemView", true);
    }

    internal void ShowPartLine()
    {
        SetForEach("ShowPartLine", true);
    }

    internal void SetMaxWidths()
    {
        SetForEach("SetMaxWidths", true);
    }

    internal void SetBaseColor()
    {
        SetForEach("SetBaseColor", true);
    }

    internal void SetBackColor()
    {
        SetForEach("SetBackColor", true);
    }

    /// <summary>
    /// name must match an ItemState property and, when call is true, a method of this class that
    /// takes a view name; the methods above rely on this.
    /// </summary>
    private void SetForEach(string name, bool call)
    {
        IDictionaryEnumerator views = htmlViews.GetEnumerator();
        while (views.MoveNext())
        {
            string viewName = (string)views.Key;
            SetViewState(viewName, name, true);
            if (call) Reflected.Invoke(this, name, viewName);
        }
    }

    private void SetViewState(string viewName, string name, bool data)
    {
        Reflected.SetProperty(viewState[viewName], name, data);
    }

    #endregion

    #region call script functions

    private void SetTitle(string viewName)
    {
        if (CanCallScript(viewName, false))
            SetTitle(viewName, GetBrowser(viewName).DocumentTitle);
    }

    /// <summary>
    /// Wraps a single argument so the params overload gets it as one element instead of as the
    /// whole argument array.
    /// </summary>
    private void SetShowStuff(string viewName, string name, object param)
    {
        SetShowStuff(viewName, name, new object[] { param });
    }

    private void SetShowStuff(string viewName, string name,
        params object[] values)
    {
        // The script name doubles as the ItemState flag name, so the flag clears only after a
        // successful call. SetBackColor and SetBaseColor call scripts with other names and clear
        // their flags themselves.
        if (CanCallScript(viewName) &&
            InvokeScript(viewName, name, values))
        {
            SetViewState(viewName, name, false);
        }
    }

    public void OnDeactivate(string viewName)
    {
        // The null array is passed as the argument list, so the script is called with no
        // arguments.
        SetShowStuff(viewName, "OnDeactivate", (object[])null);
    }

    public void SetShowPopup(string viewName)
    {
        SetShowStuff(viewName, "SetShowPopup", AppSettings.ShowPopup);
    }

    public void SetShowPhoto(string viewName)
    {
        SetShowStuff(viewName, "SetShowPhoto", AppSettings.ShowPhoto);
    }

    public void SetShowCover(string viewName)
    {
        SetShowStuff(viewName, "SetShowCover", AppSettings.ShowCover);
    }

    public void SetShowOther(string viewName)
    {
        SetShowStuff(viewName, "SetShowOther", AppSettings.ShowOther);
    }

    public void SetOtherName(string viewName)
    {
        SetShowStuff(viewName, "SetOtherName", AppSettings.OtherName);
    }

    public void KeepItemView(string viewName)
    {
        SetShowStuff(viewName, "KeepItemView", AppSettings.KeepItemView);
    }

    public void ShowPartLine(string viewName)
    {
        SetShowStuff(viewName, "ShowPartLine",
            AppSettings.InfoInFilms, AppSettings.InfoInVideo);
    }

    public void SetMaxWidths(string viewName)
    {
        SetShowStuff(viewName, "SetMaxWidths",
            AppSettings.SetMaxWidths,
            AppSettings.MaxCoverWidth.ToString(),
            AppSettings.MaxPhotoWidth.ToString(),
            AppSettings.ShowPhotoSize.ToString(),
            AppSettings.ShowCoverSize.ToString());
    }

    public void SetBackColor(string viewName)
    {
        if (CanCallScript(viewName) &&
            InvokeScript(viewName, "SetMainColors", AppConfig.BlackMode))
        {
            SetViewState(viewName, "SetBackColor", false);
        }
    }

    public void SetBaseColor(string viewName)
    {
        if (CanCallScript(viewName))
        {
            Color color = AppSettings.ViewPaneColor;
            // Seven colours in a fixed order: the base colour shifted by ViewDegree3, 2 and 1, the
            // base colour itself in HTML notation, and then the same three shifts negated.
            object[] values = new object[] {
                        Common.GetRelColor(color, AppSettings.ViewDegree3),
                        Common.GetRelColor(color, AppSettings.ViewDegree2),
                        Common.GetRelColor(color, AppSettings.ViewDegree1),
                        ColorTranslator.ToHtml(color),
                        Common.GetRelColor(color, -AppSettings.ViewDegree1),
                        Common.GetRelColor(color, -AppSettings.ViewDegree2),
                        Common.GetRelColor(color, -AppSettings.ViewDegree3),
                    };

            if (InvokeScript(viewName, "SetColors", values))
                SetViewState(viewName, "SetBaseColor", false);
        }
    }

    public void SetHtmlMouse(string viewName)
    {
        if (CanCallScript(viewName))
        {
            HtmlDocument doc = GetDocument(viewName);
            // Removing before adding keeps the handler attached once even when the same document
            // is hooked again.
            doc.MouseUp -= Html_MouseUp;
            doc.MouseUp += Html_MouseUp;
            SetViewState(viewName, "SetHtmlMouse", false);
            // Recording the document stops UpdateOnIdle from asking for the hook again until a new
            // document appears.
            documents[viewName] = doc;
        }
    }

    #endregion

    #region context menu

    public ContextMenu ContextMenu
    {
        get { return contextMenu; }
        set { contextMenu = value; }
    }

    ContextMenu contextMenu;

    void Html_MouseUp(object sender, HtmlElementEventArgs ea)
    {
        // The menu is suppressed in debug mode. It opens at the mouse position reported by the
        // page, taken relative to this control.
        if (!inDebug && ea.MouseButtonsPressed == MouseButtons.Right)
        {
            ContextMenu menu = contextMenu;
            if (menu != null)
            {
                menu.Show(this, ea.ClientMousePosition);
                MainBase.SetToShowCurrent();
            }
        }
    }

    #endregion

    #region event overrides

    protected override void OnVisibleChanged(EventArgs ea)
    {
        base.OnVisibleChanged(ea);
        // Hiding the view raises OnDeactivate for all panes; panes whose script cannot run yet
        // keep the flag for a later idle pass.
        if (!Visible) OnDeactivate();
    }

    #endregion
}
