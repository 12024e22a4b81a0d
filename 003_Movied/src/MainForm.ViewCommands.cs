/*
 * Turns main-form menu clicks into actions and keeps the language menus, item view and status line
 * in step with the settings. ProcessForView reads the clicked item's name, its tag, the menu it
 * sits in and the held modifier keys. It then picks exactly one branch for that menu context, and
 * most commands run directly and return. Others leave a toggle name in fName, or a text in say,
 * which the shared tail handles by opening or copying the text and then calling ToggleData. The
 * helpers below cache menu items, state characters and tooltip texts in static fields that later
 * status-line updates read.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;

internal partial class MainForm : MainBase
{
  /// <summary>
  /// Returns false only when no branch claims the command, which is the default of the final
  /// switch; every other path returns true. Branches that set neither fName nor say still reach
  /// ToggleData, with a null name.
  /// </summary>
  bool ProcessForView(string name)
  {
    string fName = null;
    string rName = lastName;
    bool shift = shiftValues;
    bool ctrl = withControl;
    bool alt = alternative;
    bool both = byShiftCtrl;

    ItemList items = listView;
    MenuItemEx click = MainBase.menuItem;
    DataItem curItem = SelectedItem;
    DataItem newItem = CurrentItem;

    FilmBaseItem ofItem = curItem as FilmBaseItem;
    VideoDatabase db = database;
    FilmDataItem film = currentFilm;
    PersonDataItem name1 = currentName;

    // The clicked item's tag carries a numeric payload such as a history entry, template slot or
    // site index; id stays 0 when the tag is not an int.
    object tag = click == null ? null : click.Tag;
    int id = tag is int ? (int)tag : 0;

    string say = null;
    string view = null;

    string last = baseName;
    string prev = prevName;
    bool nowAll = Common.IsNone;
    Config conf = Config.Current;

    // Interface submenu items are language names, so rName is handed straight to SetInterface
    // before any other routing.
    if (BaseStrings.IsThisName(prev, "Interface"))
    {
      BaseForm.SetInterface(rName);
      return true;
    }

    // Used only by the Actors, Himens, IFlags and InList branches, which act only when itemID is
    // nonzero.
    int itemID = Converters.ParseInt32(rName);

    // History menu: entries carry their index in the tag, while untagged items are commands chosen
    // by modifier; every case ends by rebuilding the list.
    if (click != null && MainBase.parentMenu == lastsMenu)
    {
      if (tag != null)
      {
        if (both) RemoveFromHistory(id);
        else ShowInHistory(id, !nowAll, !shift);
      }
      else if (both) RemoveFromHistory(CurrentItem);
      else if (ctrl) fName = "DeleteInHistory";
      else if (shift) fName = "SaveHistory";
      else if (nowAll) ClearHistoryList(true);
      UpdateHistoryList();
    }
    else if (BaseStrings.HasTheParent(name, "Templates"))
    {
      // SetAllItems applies to the template set named after prev, and DesignParts is only a
      // toggle.
      if (rName == "SetAllItems")
      {
        SetAllTemplates(BaseStrings.NextName(prev), true, false);
      }
      else if (rName == "DesignParts") fName = rName;
      else
      {
        // The selected template is stored in the config only for slots 0 to 19, and the view is
        // redrawn only when the renamed template is the list now shown.
        string itemText = BaseStrings.NextName(name, "Templates");
        string shown = Templates.SetItemName(itemText);
        if (shown != null)
        {
          if (id >= 0 && id < 20) conf.TemplateList[id] = itemText;
          if (shown == currentList)
            RefreshTemplate(true);
        }
      }
    }
    else if (last == "ItemMenu")
    {
      // Ctrl+ShowPopup prepares the image for mode 2 and skips every other handling.
      if (ctrl && rName == "ShowPopup")
      {
        PrepareImageIn(2);
        return true;
      }
      if (ForAppField(rName)) return true;
      if (rName == "Refresh") RefreshTemplate();
    }
    else if (last == "FormMenu" || BaseStrings.IsThisName(prev, "Coloring"))
    {
      if (ForFormMenu(rName, click) ||
        ForAppField(rName)) return true;
    }
    else if (last == "StateMenu" || last == "FilesMenu")
    {
      if (ForAppField(rName)) return true;
      // Maps the command to a list mode: WereShown gives 2, Clipboard gives 1, and anything else
      // gives 0.
      ShowFilesList(rName == "WereShown" ? 2 :
        rName == "Clipboard" ? 1 : 0, shift);
    }
    else if (last == "LeftMenu")
    {
      if (ForAppField(rName)) return true;
      // Names not listed here fall out of the switch and end in ToggleData(null).
      switch (rName)
      {
        case "ResetLeft" : FilterItems("Reset"); return true;
        case "ResetList" : FilterItems("Reset", true); return true;
        case "FilterList": FilterItems("Filter"); return true;
        case "FilterPlus": FilterItems("Filter", true); return true;
        case "ShowButtons": FilterButtons(); return true;
        case "Person":
        case "SyncFilm": FilterForItem(); return true;
        case "WithFlag" : FilterAnyFlag(); return true;
        case "CanOpen"  : FilterCanOpen(); return true;
        case "HasImport": FilterImports(); return true;
        case "HasExport": FilterExports(); return true;
        case "Unique"   : FilterIdentif(); return true;
        case "Awards"   : FilterInAward(); return true;
      }
    }
    else if (BaseStrings.IsThisName(prev, "Fill"))
    {
      switch (rName)
      {
        case "WatchIt":
          FilesWatching(0); return true;
        case "Interface":
          RefreshLanguage(); return true;
        case "Refresh":
          RefreshItems(false); return true;
        case "Template":
          RefreshTemplate(); return true;

        case "FilesUp":
          // Shift turns this into the ExtendFolders toggle instead of resetting the file system.
          if (shift) { fName = "ExtendFolders"; break; }
          ResetFileSystem(5); break;

        case "Selected":
          // Ctrl edits the selected file only when one exists; otherwise the item details are just
          // refreshed.
          if (ctrl && currentFile != null)
            EditSelected(false);
          else SelectedItem_Update();
          return true;

        case "Extension":
          if (SetupExtensions(true))
            MainBase.ShowInfoItem("Extensions");
          return true;

        default: return ForAppField(rName);
      }
    }
    else if (MainBase.menuLast == "IOpens")
    {
      if (rName == "Lines")
      {
        if      (shift) fName = "OpenViaHotKeys";
        else if (ctrl ) ShowMediaInfo(curItem);
        else if (nowAll) ShowOpensList();
      }
      else if (tag != null)
      {
        if (nowAll) OpenFromList(id);
      }
    }
    else if (Common.InTheNames(MainBase.menuLast,
      "OpenSite", "FSites", "ISites", "PSites"))
    {
      // Site entries only fill say and view; the tail then opens the text for the item or copies
      // it to the clipboard.
      if (rName != "InSiteID")
      {
        say = click.HelpText;
        view = "item";
      }
      else if (shift) ShowDataSites();
      else if (ctrl) fName = "SortWebsiteItems";
      else ShowInSiteIDs(curItem);
    }
    else if (MainBase.menuLast == "WebSites")
    {
      if (rName != "TheSites")
      {
        // id is the clicked site's tag and indexes DataSiteShows, so untagged items read index 0.
        say = db.DataSiteShows[id];
        view = "item";
      }
      else if (shift) fName = "InfoInWeb";
      else if (ctrl) fName = "SortWebsiteItems";
      else ShowDataSites();
    }
    else if (BaseStrings.IsThisName(prev, "InOptions"))
    {
      if (ForAppField(rName)) return true;
    }
    else if (last == "IFlags")
    {
      if (itemID != 0) ResetItemFlags(itemID);
    }
    else if (last == "InList")
    {
      if (itemID != 0) ResetItemLists(itemID);
    }
    else if (last == "Actors")
    {
      if (itemID != 0)
      {
        // Without Ctrl the person is switched in the current film; with Ctrl the person item is
        // looked up and activated with Shift, or selected in the list without it.
        if (!ctrl) SwitchPersonInFilm(itemID, 0);

        else
        {
          DataItem anItem = db.GetDataItem("Himen", itemID);
          if (shift) ActivateTheItem(anItem);
          else List_ShowSelectedItem(anItem, false);
        }
      }
    }
    else if (last == "Himens")
    {
      // Skips the person already current and ignores ids not found in himenList, where the index
      // is -1.
      if (itemID != 0 && itemID != personID)
      {
        int index = himenList.GetItemIndex(itemID);
        if (index >= 0) himenList.SelectedIndex = index;
      }
    }
    else if (BaseStrings.IsThisName(prev, "IWeb"))
    {
      switch (rName)
      {
        case "DSExport":
          if (shift) { fName = "Tomatoes"; break; }
          ExportDataSites(); break;

        case "DSImport":
          if (shift) { fName = "ReplaceIt"; break; }
          ImportDataSites(null); break;

        case "InSiteID":
          ShowInSiteIDs(curItem); return true;

        case "SortMenu":
          fName = shift ? "SortWebsiteItems" : "SortDatasiteItem"; break;

        case "ForWidth":
          fName = "SortWebsiteWidth"; break;
      }
    }
    else if (last == "MenuItems")
    {
      switch (rName)
      {
        case "BeSeen":
        case "IsSeen" : SwitchIsSeen(shift); return true;
        case "InFilm" :
        case "Person" :
          // Ctrl on a movie list sets the film names for movieID; otherwise the current person is
          // switched in the film.
          if (ctrl && CurrentListIsMovie) SetFilmNames(movieID, null, true);
          else SwitchPersonInFilm(personID, 0);
          return true;
        case "QView1"  : ViewItem();  return true;
        case "QView2"  : ViewItem(true);  return true;
        case "QClose"  : ShutView();  return true;
        case "Import"  : ImportItemData(); return true;
        case "Export"  : ExportItemData(); return true;
        case "SetImp"  : SetDataOptions(0); return true;
        case "SetExp"  : SetDataOptions(1); return true;
        case "InSiteID":
          if (shift) ShowDataSites();
          else if (ctrl) fName = "SortWebsiteItems";
          else ShowInSiteIDs(curItem);
          // Breaks instead of returning, so a toggle chosen with Ctrl still reaches ToggleData.
          break;
        case "ACover":
          // Shift filters the list to images, menuControl looks for a new cover, and a plain click
          // sets the cover automatically.
          if (shift) QuickFilter("Images"); else
          if (MainBase.menuControl) FindNewCover();
          else AutoSetCover();
          return true;
      }
    }
    else if (MainBase.menuLast == "CopyPlay")
    {
      if (rName == "AllFiles") CopyToPlay();
      else CopyFromList(click, true);
      return true;
    }
    else if (MainBase.menuLast == "CopyItem")
    {
      switch (rName)
      {
        case "AllFiles"  : CopyForItems(); return true;
        case "CopyPath"  : CopyItemPath(); return true;
        case "FileName"  : CopyFileName(); return true;
        case "CopyName" :
        case "NextName"  : CopyItemName(rName == "NextName"); return true;
        case "ItemInfo"  : MainBase.CopyToClipboard(curItem.GetItemString("Info")); return true;

        case "NameList"  :
          // Ctrl flips LocalPerson only for this copy and flips it back after it; Shift asks
          // GetInRole for role 3 instead of 1.
          if (ctrl) AppSettings.LocalPerson = !AppSettings.LocalPerson;
          MainBase.CopyToClipboard(db.GetInRole(ofItem.FilmID, shift ? 3 : 1));
          if (ctrl) AppSettings.LocalPerson = !AppSettings.LocalPerson;
          return true;
        case "FilmList"  :
          // Ctrl cycles FilmTitleFrom for one copy only, advancing 1 step or 2 with Shift, modulo
          // 3. From value 2, Ctrl gives 3 % 3 = 0 and Ctrl+Shift gives 4 % 3 = 1. The saved value
          // is restored once the copy is done.
          FilmTitle from = AppSettings.FilmTitleFrom;
          if (ctrl)
          {
            int index = (int)from + 1;
            if (shift) index++;
            AppSettings.FilmTitleFrom = (FilmTitle)(index % 3);
          }
          // Shift alone copies the person's roles, while any other mix copies the film names.
          MainBase.CopyToClipboard(shift && !ctrl ?
            name1.InRoles : name1.FilmNames);
          AppSettings.FilmTitleFrom = from;
          return true;

        default: CopyFromList(click, false); return true;
      }
    }
    else if (last == "ListMenu")
    {
      switch (rName)
      {
        case "DeleteIt":
        case "DropFile" : DeleteFiles(); return true;
        // Shift widens RemoveIt from removing list items to deleting their files.
        case "RemoveIt" : if (shift) DeleteFiles(); else DeleteItems(); return true;
        case "ShutView" : ShutView(); return true;
        case "CopyItem" : CopyForItems(); return true;
        case "SetItems" : SetItems(null); return true;
        case "VPreview" : ViewItem(); return true;
        case "TPreview" : ViewItem(true); return true;

        case "PlayItem" :
        case "PlayFilm" : PlayVideo(); return true;

        case "FilmSite":
        case "FilmClip":
        case "FilmLink":
          say = ofItem.GetItemString(rName);
          // Drops the four-letter prefix, so FilmSite, FilmClip and FilmLink give the views site,
          // clip and link.
          view = rName.Substring(4).ToLower();
          break;

        case "FilmInfo" :
          // CanShowItem(3) gates showing the info; if it refuses, nothing else happens apart from
          // the null toggle.
          if (!CanShowItem(3)) break;
          items.ShowItem(curItem);
          EnsureVisible();
          break;

        case "InFolder" :
          if (curItem != null)
            Program.OpenFolder(Path.GetDirectoryName(curItem.OpenPath));
          break;
        case "CopyPlay" :
          // With Shift, CopyToPlay runs only when BuildCopyMenu fails; when it succeeds, the built
          // playsMenu is left for the user.
          if (MainBase.menuControl) fName = "DontAskForCopy";
          else if (!shift || !BuildCopyMenu(ref playsMenu))
            CopyToPlay();
          break;
        case "EditItem"  :
          // The argument is true when nowAll matches whether currentSeen is null, for example
          // nowAll true with no currentSeen.
          EditSelected(nowAll == (currentSeen == null));
          return true;
      }
    }
    else if (BaseStrings.IsThisName(prev, "Images"))
    {
      if (!ForAppField(rName))
      {
        // The folder key is the command plus "Folder", such as CoverFolder. Each export uses its
        // own config folder by ref, so it can be updated, and this branch always returns before
        // ToggleData.
        fName = rName + "Folder";
        if (rName == "Cover")
          ExportImages(fName, ref conf.CoverFolderEx, Database.ExportCovers);
        if (rName == "Shots")
          ExportImages(fName, ref conf.ShotsFolderEx, Database.ExportFShots);
        if (rName == "Himen")
          ExportImages(fName, ref conf.PhotoFolderEx, Database.ExportPPhotos);
        if (rName == "Fimen")
          ExportImages(fName, ref conf.ImageFolderEx, Database.ExportFPhotos);
      }
      return true;
    }
    else if (BaseStrings.IsThisName(prev, "Cards"))
    {
      if (ForAppField(rName)) return true;
    }
    else if (BaseStrings.IsThisName(prevLast, "Open"))
      Program.OpenFolder(GetFolderPath(rName), true);
    else if (IsGroupName(rName))
    {
      // With Shift and an open item, the item is first assigned to the group, and the group is
      // then activated.
      if (shift && HasOpenItem)
        SetItems(rName);
      ActivateItems(rName);
    }
    else if (ForAppField(rName)) return true;
    else switch (rName)
    {
      case "Exit": { Exit(true); return true; }
      case "Play":
        if (MainBase.withCtrlAlt) ShowFilesList();
        else if (SyncCurrentItems(true)) PlayVideo();
        return true;

      case "Sites" :
        if (!both)
        {
          if (ctrl || shift) ShowInSiteIDs(ctrl ? newItem : curItem);
          else ShowDataSites();
          return true;
        }
        // Shift+Ctrl fetches web info for the current film, which needs both a film and a
        // successful sync.
        if (film == null || !SyncCurrentItems()) return true;
        // Unless Caps Lock is on, a film whose Country is filled shows DataMissed and stops before
        // any web lookup.
        if (!Console.CapsLock && film.NotEmptyIn("Country"))
        { MainBase.ShowInfoItem("DataMissed"); return true; }
        // The tables are written and the details refreshed only when GetWebInfo reports success.
        if (GetWebInfo(film))
        { db.UpdateTables(); SelectedItem_Update(); }
        return true;

      case "FGenre"   : SwitchFGenre(); return true;

      case "Filter"   : ShowFilters(true); return true;

      case "Viewer"   :
        // Alt shows media info, and Caps Lock copies the item image unless a tool or next control
        // holds the menu; otherwise the browser opens.
        if (alt) ShowMediaInfo(shift ? curItem : newItem);
        else if (Console.CapsLock && !MainBase.toolControl && !MainBase.nextControl)
          CopyItemImage(shift);
        else ShowBrowser(true);
        return true;
      case "Opens"    :
        if (nowAll) ShowOpensList();
        else if (both) SyncCurrentItems(true);
        else ShowMediaInfo(shift ? curItem : newItem);
        return true;
      case "InColumn" :
        // Shift shows the free page; otherwise ShowAtBottom is toggled.
        if (shift) items.ShowFreePage();
        else fName = "ShowAtBottom"; break;
      case "Group"    :
        // Alt switches between free-page actions and the PushedGroup toggle; without it, grouping
        // turns on and off or the files list opens.
        if (alt)
        {
          if (ctrl) items.ShowFreePage();
          else if (shift) items.PushFreePage();
          else fName = "PushedGroup";
          break;
        }
        if (nowAll) GroupItems();
        else ShowFilesList();
        break;

      case "TurnSize" : TurnCurrentSize(shift); return true;
      case "BestView" : SetBrowserWidth(); return true;
      case "MinWidth" : SetMinimumWidth(); return true;
      case "InButtons": SwitchLeftButtons(); return true;
      case "ItemsTip" : ListsItemsTips(); return true;
      case "PlusTips" : ListsItemsPlus(); return true;

      case "SaveConfig":
        // Shift moves the save, load and default commands to registry export, registry import and
        // default settings; both paths return.
        if (!shift) SaveConfig(MainBase.GetSavePrefrPath());
        else ExportRegFile(); return true;

      case "LoadConfig":
        if (!shift) MainBase.LoadConfig();
        else ImportRegFile(); return true;

      case "DefaultCfg":
        if (!shift) MainBase.DefaultConfig();
        else MainBase.DefaultSettings(); return true;

      case "Settings":
        Program.OpenSettings(); return true;
      case "ReadMeTxt":
        if (!shift) Program.OpenReadMe(); else
          Program.OpenFolder("Info Stuff"); return true;
      case "HelpSite":
        Program.ForInSite(0); return true;
      case "Goodwill":
        Program.ForInSite(1); return true;
      case "HelpMail":
        Program.MailIn(null);  return true;

      case "InPlaying":
      case "InCopied":
        if (shift) { fName = "CopyWithMedia"; break; }
        // Ctrl picks list mode 2, while without it InCopied gives 1 and InPlaying gives 0.
        ShowFilesList(ctrl ? 2 : rName == "InCopied" ? 1 : 0, false); break;

      case "Correct":
        if (shift) { fName = "CorrectInCDRom"; break; }
        // Correct and Removes share SetVideoPaths and differ only in the message key and the
        // database operation named.
        SetVideoPaths("Corrected", "CorrectMediaPaths"); break;

      case "Removes":
        if (shift) { fName = "DontAskCorrect"; break; }
        SetVideoPaths("Removed", "RemoveDirtyParts"); break;

      case "InFilms":
        if (ctrl)
        {
          // Ctrl corrects the video info after a confirmation, with Shift passed to both the
          // question and the correction.
          if (Common.AskFor("CorrectIt", shift))
          {
            Common.SetWaitCursor();
            Common.ShowInfo("Corrected", db.CorrectVideoInfo(shift));
          }
          break;
        }
        if (shift) { fName = "DontAskCorrect"; break; }
        Common.SetWaitCursor();
        Common.ShowInfo("AddedCount", db.AddFilmsVideo());
        break;

      case "ClearAll":
        if (shift)
        {
          if (!Common.AskFor("ClearSeen")) return true;

          // InIsSeen stays true while every film's seen flag is cleared, and it is reset before
          // returning.
          InIsSeen = true;
          foreach (FilmDataItem film2 in db.GetDataItems("Films"))
            film2.IsSeen = false;
          if (CurrentListIsMovie) List_ShowCurrentItem();
          MainBase.ShowInfoItem("Done");
          InIsSeen = false;
          return true;
        }

        if (Common.AskFor("ClearAll"))
        {
          // Each open form gets viewState 512 and loses its saved bounds, and only then are forms
          // released and options cleared.
          IEnumerator forms = BaseForm.ForForms();
          while (forms.MoveNext())
          {
            BaseForm baseForm = (BaseForm)forms.Current;
            baseForm.viewState = 512;
            baseForm.ClearBounds();
          }
          BaseForm.LetForms();
          Options.ClearOptions();
        }
        return true;
      case "GradLine" : fName = "GradientLine"; break;
      case "OverLine" : fName = shift ?
        "WaitsForOver" : "UseOverColor"; break;

      case "SColumns" :
        ShowColumns(); return true;

      default: return false;
    }

    // say holds a site text or link; nowAll opens it as the view kind, and otherwise it is copied.
    if (say != null)
    {
      if (nowAll)
           OpenPath(curItem, null, say, view);
      else MainBase.CopyToClipboard(say);
    }

    // Reached by commands that only toggle a named setting, and by those that set nothing, with a
    // null fName.
    ToggleData(fName);
    return true;
  }

  /// <summary>
  /// With Ctrl, it searches for new videos and imports them; without it, it runs the database
  /// operation named by call and reports its result under the info key.
  /// </summary>
  void SetVideoPaths(string info, string call)
  {
    VideoDatabase db = database;
    // Folders are extended before either path runs.
    db.ExtendFolders();
    Common.SetWaitCursor();

    if (MainBase.withControl)
    {
      StringCollection found = db.FindNewVideos();
      if (found.Count == 0)
           Common.ShowInfo("NoFileFound");
      else
      {
        if (Common.AskFor("WereFound", found.Count))
        {
          // Loops over Arrays.ToArray(found) rather than found itself, because removing from a
          // StringCollection during its own foreach breaks the enumerator. Names ending in '+' are
          // skipped, and only files that import are removed.
          foreach (string aName in Arrays.ToArray(found))
            if (!Common.EndsWith(aName, '+') && ImportMediaFile(aName, true))
              found.Remove(aName);
        }
        // Any names not imported, including all of them when the question is declined, are written
        // to Videos.txt and opened for the user.
        if (found.Count != 0)
        {
          string fileName = Paths.GetCommonPath("Videos.txt");
          Files.WriteLines(fileName, found);
          Program.OpenFile(null, fileName);
        }
      }
    }
    else Common.ShowInfo(info, Reflected.Invoke(db, call));
  }

  #region SelectLanguage.cs

  /// <summary>
  /// Runs only before a valid config exists or once the form is ready. It opens the language
  /// dialog, or activates it if visible, and then stores its menu choice and input-language
  /// settings.
  /// </summary>
  public static void SelectLanguage()
  {
    if (!configOK || readyFor)
    {
      SetLanguage anInput = (SetLanguage)BaseForm.GetForm("SetLanguage");
      anInput.ForMenu = AppConfig.Languages;
      if (anInput.Visible) anInput.Activate();
      else if (anInput.RequestValues()) BaseForm.SetInterface(anInput.Language);
      else if (Common.IsShift) FileStrings.OpenNewItems();
      AppConfig.Languages = anInput.ForMenu;
      AppSettings.InputInStates = InputLanguages.UseService;
      // PersonInfo is filled from the string table only when it is empty.
      AppSettings.PersonInfo = Common.IfEmpty(AppSettings.PersonInfo, Strings.GetItemText("PersonInfo"));
      if (readyFor) ShowLanguages();
    }
  }

  static void ShowLanguages()
  {
    // The Tool and Interface items are looked up once and kept in static fields for later calls.
    MenuItem menuItem1 = menuTool;
    MenuItem menuItem2 = menuLang;
    if (menuItem1 == null)
    {
      menuItem1 = menuTool = MenuItemEx.FindItem(menu, "Tool");
      menuItem2 = menuLang = MenuItemEx.FindItem(menuItem1, "Interface");
    }
    MenuItem firstItem = menuItem1.MenuItems[0];
    MenuItem menuItem;

    // Swaps the first Tool submenu item. When the language flag is set and Interface is not first,
    // it replaces the lists menu. When the flag is clear and Interface is first, the lists menu
    // returns. Otherwise nothing changes.
    MenuItem newItem = (AppConfig.Languages && firstItem != menuItem2 ? menuList :
      (!AppConfig.Languages && firstItem == menuItem2) ? menuItem2 : null);

    if (newItem != null)
    {
      // newItem only signals that a swap is needed: Interface is inserted when the lists menu must
      // go, and the lists menu is inserted otherwise.
      menuItem1.MenuItems.RemoveAt(0);
      menuItem = newItem == menuItem2 ? menuList : menuItem2;
      // The lists menu is built and filled from IOpens the first time it has to return to the
      // first slot.
      if (menuItem == null) MenuItemEx.FillItems(menuItem = menuList = new MenuItemEx("MenuItems.IOpens"), "MenuItems.IOpens");

      menuItem1.MenuItems.Add(0, menuItem);
    }
  }

  static void CorrectLanguageMenu(Menu menu)
  {
    MenuItemEx.Correct(menu, "Interface", Languages.Names);
  }

  /// <summary>
  /// Without the input-language service, the input-language state is forced off while config is not
  /// valid, and four menu items that depend on the service are removed.
  /// </summary>
  static void CorrectInOptionMenu(Menu menu)
  {
    if (!InputLanguages.UseService)
    {
      if (!configOK) AppSettings.InputInStates = false;
      MenuItemEx.RemoveItem(menu, "Cards", "Colors");
      MenuItemEx.RemoveItem(menu, "InOptions", "TextBoxLng");
      MenuItemEx.RemoveItem(menu, "InOptions", "SaveInputs");
      MenuItemEx.RemoveItem(menu, "InOptions", "DefaultLng");
    }

    // The Open submenu is normalized only for the main menu under BaseScreen with MenuItems on.
    if (Program.BaseScreen && AppConfig.MenuItems && menu == MainForm.menu)
    {
      Menu Open = MenuItemEx.FindMenu(menu, "Open");
      if (Open != null) MenuItemEx.Normalize(Open);
    }
  }

  #endregion

  #region ShowItemInfo.cs

  /// <summary>
  /// A null selection puts the remembered item back into the view. A new item becomes current and,
  /// if it is in the history, moves historyIndex to it; the image is prepared in every non-null
  /// case.
  /// </summary>
  void ItemView_SelectedChanged(object dataItem)
  {
    if (dataItem == null)
    {
      itemView.CurrentItem = currentItem;
      return;
    }
    DataItem newItem = (DataItem)dataItem;

    if (!DataItem.TheSame(currentItem, newItem))
    {
      // currentItem is assigned inside the IndexOf call, so the history lookup uses the new item.
      int index = historyList.IndexOf(currentItem = newItem);
      if (index >= 0)
      { historyIndex = index; UpdateHistoryList(); }
    }

    PrepareImageIn(0);
  }

  #endregion

  #region ClickItemMenu.cs

  static void GroupItems()
  {
    viewList.GroupItems = !viewList.GroupItems;
    SetPushedGroup();
  }

  static void SetPushedGroup()
  {
    // The Group button shows pressed only when the PushedGroup setting is on and the list is
    // grouped.
    toolLine.SetPushed("Group", AppSettings.PushedGroup && viewList.GroupItems);
  }

  void CollectVideoItem()
  {
    VideoDataItem item = currentFile;
    // Combined files are left alone; the shown message carries the new UniqueItem value.
    if (item != null && !item.Combined)
    {
      MainBase.ShowInfoItem("IsUnique", item.UniqueItem = !item.UniqueItem);
      if (!AppSettings.ShowVideoPlus) SetItemStateInfo();
    }
  }

  #endregion

  #region RefreshLists.cs

  /// <summary>
  /// Returns the upper-case key letter of a label from the string table. For a label with spaces,
  /// first keeps the first word in item and reads the letter from the whole label; otherwise item
  /// keeps the whole label and the letter comes from the second word.
  /// </summary>
  public static char GetItemStateChar(string baseName,
    string nextName, out string item, bool first)
  {
    item = FileStrings.GetItemPart(baseName, nextName);
    string Item = item;

    if (Common.HasSpaces(item))
    {
      string[] part = Common.Split(item, ' ');
      if (first) item = part[0]; else Item = part[1];
    }

    char aChr = Common.From(Item);
    // A leading '&' mnemonic marker is skipped, so "&Video" gives Item[1], 'V'.
    if (aChr == '&') aChr = Item[1];
    return char.ToUpper(aChr);
  }

  /// <summary>
  /// Fills the static state letters, labels and tooltip texts read by the status line; every letter
  /// call passes first = false.
  /// </summary>
  static void SetItemStateChar()
  {
    const string headName = "ItemView.FBase";

    sPlus = Strings.GetToolTip("HasStuff");
    cPlay = GetItemStateChar(headName, "VPlayer", out sPlay, false);
    cClip = GetItemStateChar(headName, "Trailer", out sClip, false);
    cLink = GetItemStateChar(headName, "FilmLink", out sLink, false);
    cSite = GetItemStateChar(headName, "FilmSite", out sSite, false);

    cImpt = GetItemStateChar("ItemView.Films", "HasToImport", out sImpt, false);
    cExpt = GetItemStateChar("ItemView.Films", "HasToExport", out sExpt, false);
    tInfo = Strings.GetToolTip("StateInfo");
    tHave = Strings.GetToolTip("StateHave");
    tList = Strings.GetToolTip("StateList");
    tItem = Strings.GetToolTip("StateItem");
    tLang = Strings.GetToolTip("StateLang");
    tTime = Strings.GetToolTip("StateTime");
    tDate = Strings.GetToolTip("StateDate");
  }

  static void SetInfoLineShows()
  {
    InfoLine info = infoLine;
    info.Show("Plus", AppSettings.ListItemParts);
    info.Show("List", AppSettings.ListItemsInfo);
    info.Show("Item", AppSettings.ItemInHistory);
    info.Show("Lang", AppSettings.InputInStates);
    info.Show("Date", AppSettings.DateInStates);
    info.Show("Time", AppSettings.ShowDaytime);
  }

  static void SetItemsListInfo()
  {
    if (viewList != null)
    {
      string text;
      string tip = showList.SetTipText(out text);
      // The list tooltip and text are applied only when ListItemsInfo is on.
      if (AppSettings.ListItemsInfo)
      {
        if (AppSettings.StatusbarTips)
        {
          const char C = '\n';
          string info = tList;
          int stop = info.IndexOf(C);
          // For non-video lists, the part from the first newline up to the last one is removed, so
          // "A\nB\nC" gives stop 1 and removes 2 characters, leaving "A\nC".
          tip = !CurrentListIsVideo ? info.Remove(stop, info.LastIndexOf(C) - stop) : info;
        }
        infoLine.SetTipText("List", tip);
        infoLine.SetText("List", text);
      }
      // Panel visibility is refreshed whenever viewList exists, even when list info is off.
      SetInfoLineShows();
    }
  }
  #endregion
}
