/*
 * Maps key presses and modifier combinations on the main form to actions, menus and option
 * toggles. Modifier state, views and the current item are first copied into locals. The key is
 * then tried in a fixed order: a pending Ctrl+A prefix, Return, control keys below Space, Space
 * and Apps menus, function keys, Alt combinations, Alt+Ctrl program hotkeys, and plain, Shift or
 * Ctrl combinations. Many branches act at once and return true. Others only store a command name
 * in tt or an option name in tp, which are resolved at the end, with the base handler as the
 * fallback. The nextKey field carries the Ctrl+A prefix from one call to the next.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;

partial class MainForm: MainBase {
/// <summary>
/// Returns true when the key was consumed here or by the command or toggle it selects, and
/// otherwise returns the base handler's result.
/// </summary>
protected override bool ProcessKey(Keys keyCode){
 // With AllowDrop off, no key is handled and the base handler is not consulted either.
 if(!AllowDrop)
  return false;
 // tt collects a command name for ProcessCommand and tp an option name for ToggleData; both are
 // read only after every branch has run.
 string tt=null,tp=null;

 #region Starts
 // Modifiers are copied into locals because the list-focus remapping below rewrites hasAlt,
 // hasCtrl and hasShift for Back and Tab.
 bool hasShift=BaseForm.hasShift;
 ViewList vl=viewList;
 ItemList il=listView;
 ItemView ii=itemView;
 ShowList li=showList;
 bool hasCtrl=BaseForm.hasControl;
 bool hasAlt=BaseForm.hasAlt;
 bool hasCAP=Console.CapsLock;
 bool onEsc=keyCode==Keys.Escape;
 int cg=currentGroup;
 VideoDatabase vb=database;
 DataItem wi=CurrentItem;
 DataItem ws=SelectedItem;
 bool hasImage=ii.Visible;
 bool onList=vl.Focused;
 bool isMovie=CurrentListIsMovie;
 bool isVideo=CurrentListIsVideo;
 bool isFSeen=CurrentListIsFSeen;
 bool WSSelectedItem=ws!=null;
 // onItem needs both a selected item and focus on the view list; Delete and the copy commands
 // depend on it.
 bool onItem=WSSelectedItem&&onList;
 VideoDataItem v=wi as VideoDataItem;
 #endregion

 #region onMenus/AltToMenu
 // With TurnMenu on, the Menu key while the list is focused sets altPlus and any other key sets
 // keyPlus, until both flags are set.
 if(AppSettings.TurnMenu)//AltOnly menu
  if(!keyPlus||!altPlus){
   if(keyCode==Keys.Menu&&onList!=false)altPlus=true;
   else keyPlus=true;
  };
 if(keyCode!=Keys.Menu)menuTurned=DateTime.MinValue;
  bool isControl=BaseForm.isControl;
 if(AppSettings.ShowWithControl)
 if(AppSettings.ShowItemImage||vl.WithItemTip){
  // onFirst is true while timeCtrl holds no stamp; Esc resets it to MinValue so the next Ctrl hold
  // starts a fresh timing.
  bool onFirst=Common.IsEmpty(timeCtrl);
  if(isControl&&keyCode==Keys.ControlKey){
   DateTime now=DateTime.Now;
   if(onFirst)timeCtrl=now;
   // Repeated ControlKey events while Ctrl is held compare against the first stamp, so a repeat at
   // 1000 ms past the first opens item help while one at 500 ms does not.
   if(now-timeCtrl>TimeSpan.FromMilliseconds(990))vl.InitItemHelp(2);
  }else
  if(onEsc)
  if(!onFirst){
   vl.HideItemHelp(5);
   timeCtrl=DateTime.MinValue;
  };
 };//popupOnImage+Esc
 ContextMenu itemMenu=ii.ContextMenu;
 ContextMenu listMenu=li.ContextMenu;
 // nextMenu follows focus: the view list's menu for a focused selected item, then the item view's
 // or show list's menu, else the form's own menu.
 ContextMenu nextMenu=onItem?vl.ContextMenu:ii.ContainsFocus
  ?itemMenu:li.ContainsFocus?listMenu:ContextMenu;
 // Menu prefers the visible show list, then the visible image, before falling back to nextMenu;
 // sizeLine uses the info line's menu only while that line is visible.
 ContextMenu Menu=li.Visible?listMenu:hasImage?itemMenu:nextMenu;
 ContextMenu sizeLine=infoLine.Visible?infoLine.ContextMenu:Menu;
 #endregion

 #region chooseGroup:int
 // D1 to D6 and NumPad1 to NumPad6 map to 1 to 6, and every other key, including D0 and NumPad0,
 // maps to 0; for example, Keys.NumPad4 gives 4.
 int chooseGroup=(int)keyCode>(int)Keys.D0&&(int)keyCode<=(int)Keys.D6?(int)keyCode-(int)Keys.D0
  :(int)keyCode>(int)Keys.NumPad0&&(int)keyCode<=(int)Keys.NumPad6?(int)keyCode-(int)Keys.NumPad0:0;
 #endregion

 #region holdNext
 // nextKey is armed by Ctrl+A and consumed by the next key here; a lone Shift or Ctrl press keeps
 // the prefix pending.
 if(nextKey){//followable Keys defined before F2
  if(keyCode==Keys.ShiftKey||keyCode==Keys.ControlKey)
   return true;
  string inNextKey=Strings.GetForInfo("NextKey");
  // The status text is restored only if it still shows the NextKey prompt.
  if(StatusText==inNextKey)StatusText=CurrentInfo;
  nextKey=false;
  switch(keyCode){
  case Keys.OemQuestion:case Keys.D0:if(chooseGroup==0)MainBase.ShowInfoText(Common.NextAnd(inNextKey,Strings.GetItemText("False")));
   else ShowMediaInfo(isControl?wi:hasShift?ws:SyncCurrentItems(true)?ws:null);
   return true;
  // Cases that only set tt leave the switch and reach ProcessCommand at the end; the others act
  // and return.
  case Keys.OemPeriod:tt="ControlTips";break;
  case Keys.B:tt="BalloonTips";break;
  case Keys.U:tt="NewLegends";break;
  case Keys.T:tt="TextItemsTips";break;

  case Keys.D1:tt="WordsWithTags";break;
  case Keys.A:
   AutoSetCover();
   return true;
  case Keys.J:
   PrepareImageIn(2);
   return true;
  case Keys.E:if(AppConfig.Chameleon)AppConfig.CBaseColor=AppConfig.ChamColor_;
   return true;
  case Keys.X:
   QuickFilter("SyncIn");
   return true;
  case Keys.D2:case Keys.Multiply:
   QuickFilter("FTypes");
   return true;
  case Keys.D3:case Keys.OemMinus:
   QuickFilter("Images");
   return true;
  case Keys.Q:
   QuickFilter("ToItem");
   return true;

  case Keys.D4:
   // The 3D flag is toggled only in the movie list and only when the current item is a
   // VideoDataItem.
   if(isMovie&&v!=null)
    v.Video3D=!v.Video3D;//toggle3D
   return true;
  case Keys.D5:
   if(isVideo&&v!=null)
    QuickFolder(v.Folder);//OpenFolder
   return true;
  case Keys.Z:
   // The Reset filter is run once with each value of the second argument.
   FilterItems("Reset",false);
   FilterItems("Reset",true);
   return true;
  case Keys.W:
   FilesWatching(0);
   return true;
 case Keys.M:
   ToggleLastShown();//History
   return true;
 case Keys.R:
   SelectedItem_Update();
   return true;
 case Keys.F:
   vl.InitFindText();
   return true;
 case Keys.G:
   // G builds from the free page when one exists, otherwise it shows that page.
   if(vl.HasFreePage)vl.MakeFromPage();
   else il.ShowFreePage();
   return true;
 case Keys.O:ShowContextMenu(dataMenuO);return true;
 case Keys.I:ShowContextMenu(viewMenuI);return true;
 case Keys.L:ShowContextMenu(viewMenuL);return true;

 case Keys.C:ShowContextMenu(filesMenu);return true;
 // S and Y show sizeLine unless it is the item view's own menu, in which case Menu is shown.
 case Keys.S:case Keys.Y:ShowContextMenu(sizeLine!=ii.ContextMenu?sizeLine:Menu);return true;
 case Keys.V:ShowContextMenu(itemMenu);return true;
 case Keys.H:ShowContextMenu(GetHistoryMenu());return true;

  case Keys.K:
   Color cb=UsedBaseColor,tc=cb;//texture color
   // The base-color text is passed to the picker only when a set is chosen and the used color
   // equals the configured base color.
   bool hasTexture=AppConfig.SetChosen&&Colors.Equals(cb,AppConfig.CBaseColor);
    string canUses=hasTexture?FileStrings.GetItemPart("Controls.Common","BaseColor"):null;
   //fit to base color if choosed
   tc=ColorItem.SelectColor(this,cb,canUses);
   // With that text the picked color becomes the new base color and BackColor is reapplied;
   // without it the color only goes to the clipboard.
   if(!Colors.DontUse(tc)){
    if(canUses==null)Common.SetToClipboard(tc);
    else {
     AppConfig.CBaseColor=tc;
     ApplySettings("BackColor");
   };}; return true;
  };
 };
 #endregion

 if(keyCode==Keys.Return){
  // Alt+Return is swallowed without action.
  if(!hasAlt)vl.MakeNext(true);
  return true;
 };

 #region AlterNames
 bool onTab=keyCode==Keys.Tab;
 bool onBack=keyCode==Keys.Back;
 // Codes below Space other than Tab, Back and Esc go to the base handler, for example a lone
 // ShiftKey, ControlKey or Menu press.
 if(keyCode<Keys.Space&&!onTab&&!onBack&&!onEsc)
  return base.ProcessKey(keyCode);
#endregion

 #region Shared
 // Space with any modifier opens a menu: Ctrl+Shift gives Menu, Ctrl+Alt gives mainMenuT, Ctrl
 // gives mainMenuD, Shift+Alt gives sizeLine, Shift gives mainMenuF and Alt alone gives mainMenuV.
 if(keyCode==Keys.Space&&!BaseForm.isNone){
  ShowContextMenu(hasCtrl?hasShift?Menu
   :hasAlt?mainMenuT:mainMenuD
   :hasShift?hasAlt?sizeLine
   :mainMenuF:mainMenuV);return true;
 }else
 if(keyCode==Keys.Apps){
  // Apps uses history for Alt+Ctrl, the item or current menu for Alt, listMenu for Shift, sizeLine
  // for Ctrl and nextMenu with no modifier.
  ShowContextMenu(hasAlt?(hasCtrl?GetHistoryMenu()
    :hasImage?itemMenu:Menu)
   :hasShift?listMenu:hasCtrl?sizeLine:nextMenu);return true;
 };
 bool onUp=keyCode==Keys.Up
 ,onDown=keyCode==Keys.Down
 ,onLeft=keyCode==Keys.Left
 ,onRight=keyCode==Keys.Right
 ,onDelete=keyCode==Keys.Delete;
 // On the focused list, Back and Tab become Alt navigation: Ctrl+Back acts as Alt+Down, Ctrl+Tab
 // as Alt+Right and Ctrl+Shift+Tab as Alt+Left.
 if(onList){
  if(onBack){
   if(BaseForm.isAlt)onUp=true;
   if(hasCtrl){
    onDown=true;
    hasAlt=true;hasCtrl=false;
  }}
  if(onTab)if(hasCtrl&&!hasAlt){
   if(hasShift)onLeft=true;
   else onRight=true;
   hasAlt=true;hasShift=false;hasCtrl=false;
  };
 }//transform
 //Do with FnKeys
 if(keyCode>=Keys.F1&&keyCode<=Keys.F12){
  // nextControl records whether Ctrl was held when the function-key command is issued.
  MainBase.nextControl=hasCtrl;
  switch(keyCode){
  case Keys.F1:tt="QuickHelp";break;
  case Keys.F2:tt="Options";break;
  case Keys.F3:tt="Collect";break;
  // Alt+F4 maps to Exit, and F4 alone or with other modifiers maps to Filter.
  case Keys.F4:tt=hasAlt?"Exit":"Filter";break;
  case Keys.F5:tt="SetList";break;
  case Keys.F6:tt="Group";break;
  case Keys.F7:tt="Cards";break;
  case Keys.F8:tt="Viewer";break;
  case Keys.F9:case Keys.Play:tt="Play";break;
  case Keys.F10:tt="Tables";break;
  case Keys.F11:tt="OpenNew";break;
  case Keys.F12:tt="ForDVD";break;
  };
 }else
 if(hasAlt){
  if(!hasCtrl){
   if(keyCode==Keys.OemPipe)tt=hasShift?
    "WaitsForOver":"UseOverColor";
   if(keyCode==Keys.Subtract||keyCode==Keys.OemMinus){
    il.PressClear();
    return true;
   }
   if(keyCode==Keys.Add||keyCode==Keys.Oemplus)
    if(hasShift)tt="SelectAtOnce";
    else {
     il.GroupLetters=!il.GroupLetters;
     return true;
   }
   bool onPrior=keyCode==Keys.Prior||keyCode==Keys.Home
   ,onNext=keyCode==Keys.Next||keyCode==Keys.End;
   // Alt with a navigation key on the list moves in history: Prior or Home passes 0, Next or End
   // passes 2, Up passes -1 and Down passes 1; Shift widens Up to Prior and Down to Next.
   if(onList&&(onUp||onDown||onPrior||onNext)){
    if(hasShift){
     if(onUp)onPrior=true;
     if(onDown)onNext=true;
    }
    MoveInHistory(onPrior?0:onNext?2
     :onUp?-1:1,false);
    return true;
   };
   bool noGroup=hasShift;
   string groupName=null;
    if(onLeft||onRight){
    // Alt+Left or Right steps through listNames and wraps at both ends; with ActionItems off,
    // indices 3 and 4 are skipped, so Right from 2 lands on 5.
    int c=listNames.Length-1,d=cg;
    int t=onLeft?-1:1;d+=t;
    if(!AppSettings.ActionItems)while(d==3||d==4)d+=t;
    if(d<0)d=c;if(d>c)d=0;
    // With Shift, SetItems also runs for Left in the video or movie list and for either direction
    // in the movie or FSeen list.
    noGroup=hasShift&&(onLeft&&(isVideo||isMovie)||(isMovie||isFSeen));
    groupName=listNames[d];
   }else
   if(chooseGroup!=0){
    // With ActionItems off, Alt+4 to Alt+6 all select listNames[5].
    if(!AppSettings.ActionItems&&chooseGroup>3)
     chooseGroup=6;
    groupName=listNames[chooseGroup-1];
   };
   if(groupName!=null){
    if(noGroup)
     SetItems(groupName);
    ActivateItems(groupName);
    return true;
   };
   // Alt+Shift letters either act at once or name a command or toggle in tt.
   if(hasShift)
   switch(keyCode){
  case Keys.W:tt="TurnSize";break;
  case Keys.E:AppConfig.SetFromTexture(null);
   ApplySettings("BackColor");
   return true;
  case Keys.N:AppConfig.SetFromTexture(string.Empty);
   MainBase.ShowInfoItem("ClearBack");
   return true;
  case Keys.T:SwitchLeftButtons();return true;
  case Keys.B:FilterButtons(false);return true;
  case Keys.F:ResetFileSystem(5);return true;
  case Keys.P:WindowState=FormWindowState.Minimized;return true;
  //toggles
  case Keys.D7:tt="ChameleonEdge";break;
  case Keys.D8:tt="ReleasedControl";break;
  case Keys.D9:tt="SaveItemImage";break;
  case Keys.D0:tt="VideoIn3D";break;
  case Keys.OemSemicolon:tt="VideoQuality";break;
  //toggles-stateInfo
  case Keys.L:tt="DrawLineBack";break;
  case Keys.G:tt="GradientLine";break;
  case Keys.D:tt="GrayDarkText";break;
  case Keys.H:tt="SetMiniOdd";break;
  case Keys.J:tt="SortActorByWidth";break;
  case Keys.K:tt="FromTexture";break;
  case Keys.S:tt="StatusbarTips";break;
  case Keys.I:tt="ShowAtBottom";break;
  //toggles-buttonInfo
  case Keys.Y:tt="ListItemsPlus";break;
  case Keys.O:tt="ShowVideoPlus";break;
  case Keys.U:tt="NewLegends";break;
  //toggles-image&&item
  case Keys.A:tt="AllAwardImages";break;
  case Keys.Z:tt="WithAwardItems";break;
  case Keys.X:tt="FilmTitleInVideo";break;
  case Keys.M:tt="UseLineColor";break;
  //local toggles
  case Keys.V:tt=hasCAP?"DrawTopLine":"StatusbarLine";break;
  case Keys.R:tt="RefreshBrowser";break;
  case Keys.C:tt="PlusTips";break;
  };
 }else
 //allowStar
 if(!hasShift&&AppSettings.OpenViaHotKeys){
  if((hasAlt||SetHotKey.IsValid(keyCode))){
   int nk=(int)keyCode;
   Programs mp=OpenListForm.Working;
   string[] na=mp.Names;
   for(int n=0;n<na.Length;n++)if(!Common.IsEmpty(na[n]))
    if(nk==mp.Chars[n]){
     OpenFromList(n);
     return true;
  }};
 }}else
 //focusList
 if(tt==null){
  if(BaseForm.isNone){
   if(onEsc){
    // Esc tries each step in turn, and the chain stops at the first step that returns true;
    // listMenu opens only when every step before it returns false.
    if(!HideMenu())
    if(!vl.EnsureVisible())
    if(!vl.Focus(true))
    if(!vl.SizeIsChanged())
    if(!BaseForm.CloseForm(BaseForm.GetForm("QuickHelp",this)))
    if(!vl.HideFindText())
    if(!vl.HideItemHelp(5))
    if(AppSettings.ShowAtBottom||!il.HideFreePage())ShowContextMenu(listMenu);
    return true;
   }else
   if(onDelete){
    // The single | makes both ClearItemFlags and ResetItemLists run whenever filterItems[cg] is
    // set, and the removal proceeds if either returns true.
    if(onItem&&(vl.LastCases||filterItems[cg]
    &&ClearItemFlags(forItemFlag[cg])|ResetItemLists(forItemList[cg]))){
     // keepHistory stays true while the item is removed, counts are updated and SetToHistory is
     // scheduled, and it is cleared afterwards.
     keepHistory=true;
     if(AppSettings.DeleteInHistory)
      RemoveFromHistory(ws);
     vl.RemoveItem(ws.ItemID);
     vl.CountIsChanged(true,true);
     GetHistoryMenu();//refreshName
     InTime.SetToCall(SetToHistory,0);
     keepHistory=false;
     SetItemStateInfo();
     return true;
   }};
  }else if(hasShift&&!hasCtrl){
   if(onEsc){
    ShowContextMenu(GetHistoryMenu());
    return true;
  }}else
  //hasCtrl
  if(hasCtrl){
   // With Caps Lock on and the image showing, Ctrl+Right or Ctrl+period shows the next image
   // before any other Ctrl handling.
   if(hasImage)
   if(hasCAP){
    if(onRight||keyCode==Keys.OemPeriod){
     ShowNextImage();return true;
   }};
   if(onItem)if(onDelete){
    if(hasShift)DeleteFiles();
    else DeleteItems();
    return true;
   };
   if(chooseGroup!=0){
    if(hasCAP){
    // Ctrl+digit with Caps Lock sorts by -n, except that 1 passes 0, or -1 with Shift; for
    // example, Ctrl+3 passes -3.
    vl.SortItems(chooseGroup==1?hasShift?-1:0:-chooseGroup,SortOrder.None);
    return true;}
    if(WSSelectedItem){
     // The Shift form decrements chooseGroup inside the call, so Ctrl+Shift+2 asks for flag ID 1
     // and Ctrl+2 for list ID 2.
     if(hasShift)ResetItemFlags(li.GetFlagID(chooseGroup=chooseGroup-1));
     else ResetItemLists(li.GetListID(chooseGroup));
    return true;}
   };
   if(hasImage)
    if(onLeft||onRight){
     // Ctrl+Left or Right steps the image index; adding Shift shows the view line, or switches it
     // on in the settings first.
     ii.ViewIndex=ii.ViewIndex+(onLeft?-1:1);
     if(hasShift)
      if(AppSettings.ShowViewLine)List_ShowSelectedItem(wi,false,false);
      else ii.ShowViewLine=AppSettings.ShowViewLine=true;
      return true;};
   if(onUp||onDown){
    vl.DoScrollItems(onDown);
    return true;
   };
   switch(keyCode){
   case Keys.A:
    if(hasShift){vl.CopyForColumns();}
    else{
     // Ctrl+A arms the prefix that the top of this method consumes on the next key.
     MainBase.ShowInfoItem("NextKey");
     nextKey=true;}
    return true;
   case Keys.N:tt="OpenNew";break;
   case Keys.R:tt="SetList";break;
   case Keys.P:tt="Play";break;
   case Keys.U:return true;
   case Keys.Y:tt="Language";break;

   case Keys.H:tt="SetImp";break;
   case Keys.B:tt=hasShift?"KeepBest":"BestView";break;
   case Keys.M:tt=hasShift?"SetWidth":"MinWidth";break;
   case Keys.T:tt=hasShift?"Viewer":"SetItems";break;
   case Keys.G:
    if(hasShift){
     il.ShowFreePage();
     return true;
    }
    tt="ItemsTip";break;
   case Keys.V:ViewItem(hasShift);return true;
   case Keys.K:
    if(hasShift)ShutViews();
    else ShutView();return true;
   
   case Keys.I:
    if(hasShift)SetDataOptions(0);
    else ImportItemData();
    return true;
   case Keys.E:
    if(hasShift)SetDataOptions(1);
    else ExportItemData();
    return true;
   case Keys.Q:SwitchPersonInFilm(personID);return true;
   case Keys.D:
    if(isFSeen||isMovie)SwitchIsSeen(hasShift);
    else EditCurrent(false);
    return true;
   case Keys.L:CopyItemImage(hasShift);return true;
   case Keys.O:if(hasShift)ShowOpensList();
    else ShowContextMenu(opensMenu);return true;
   case Keys.S:if(hasShift)ShowDataSites();
    else ShowContextMenu(sitesMenu);return true;
   case Keys.F:
    if(WSSelectedItem){
     if(hasShift)ShowInSiteIDs(ws,false);
     else ShowContextMenu(itemsMenu);
    }else vl.InitFindText();
    return true;
   case Keys.W:
    if(hasShift)vl.SetColumnsWidth();
    else TurnCurrentSize(false);//DefaultW
    return true;
   case Keys.Z:FilterItems("Reset",hasShift);return true;
   case Keys.X:FilterItems("Filter",hasShift);return true;
   case Keys.J:
    if(WSSelectedItem){
     // When focusing the list returns true, nothing else happens; otherwise the copy goes straight
     // to play, and with Shift only when the play menu cannot be built.
     if(vl.Focus(true))return true;
      if(!hasShift||!BuildCopyMenu(ref playsMenu))CopyToPlay();
    return true;}
    break;
   case Keys.Insert:case Keys.C:
    // Without a focused selected item, Ctrl+C and Ctrl+Insert fall through to the base handler.
    if(onItem){
     if(hasShift)
      BuildCopyMenu(ref copysMenu);
     else
     if(CurrentListIsHuman)MainBase.CopyToClipboard(ws.CopyName);
      else CopyForItems();
    return true;}
    break;
   case Keys.Add:case Keys.Oemplus:
    vl.AddToLast();return true;
   case Keys.D4:
    if(isMovie&&v!=null){
     v.Video3D=!v.Video3D;
     List_ShowCurrentItem();
    }
    return true;
   case Keys.Oemcomma:
    if(hasShift)SaveHistoryList();
    else ShowNextImage();return true;
   case Keys.OemPeriod:
    if(hasShift)PrevHistoryList();
    else vl.MakeNext(false);return true;
   case Keys.OemPipe:
    QuickFilter("SyncIn");return true;
   case Keys.D8:case Keys.Multiply:
    QuickFilter("FTypes");return true;
   case Keys.Subtract:case Keys.OemMinus:
    QuickFilter("Images");return true;
   case Keys.OemQuestion:
    QuickFilter("ToItem");return true;
   case Keys.D9:
    // Ctrl+9 opens the folder of currentFile rather than of the current item.
    v=currentFile;
    if(isVideo&&v!=null)
     QuickFolder(v.Folder);
    return true;
   };//set
 };};//tt
 #endregion

 #region preSelecton
 // Alt keys not claimed above set tp for ToggleData, except those that set tt or act at once.
 if(hasAlt&&tt==null){
  switch(keyCode){
  //option
  case Keys.D7:tp="ShowItemImage";break;
  case Keys.D8:tp="ShowWithControl";break;
  case Keys.D9:tp="CopyItemImage";break;
  case Keys.D0:tp="WithFilmsTags";break;
  case Keys.J:tp="SortRecentActors";break;
  case Keys.Y:tp="ListItemsTips";break;
  case Keys.Z:tp="CutByDelete";break;
  //toggles
  case Keys.A:tp="ActionItems";break;
  case Keys.B:tp="FilterButtons";break;
  case Keys.D:tp="ByFormColor";break;
  case Keys.G:tp="HistoryInGroup";break;
  case Keys.H:tp="SetOddColor";break;
  case Keys.S:tp="ShowStatusbar";break;
  case Keys.T:tp="ShowToolbar";break;
  case Keys.L:tp="ShowLetters";break;
  case Keys.V:tp="ShowViewer";break;
  case Keys.F:tp="ShowFilters";break;
  case Keys.N:tp="ShowViewLine";break;
  //tools&&quickAccess
  case Keys.W:tt="TurnSize";break;

  case Keys.C:tt="ItemsTip";break;
  // O, I, Q and X act immediately and skip the final processors.
  case Keys.O:CollectVideoItem();
   return true;
  case Keys.I:FilterIdentif(false);return true;
  case Keys.Q:FilterForItem(false);return true;
  case Keys.X:
   FilterImports(false);
   FilterExports(false);
   return true;
  case Keys.OemPeriod:
   // Alt+period flips OtherLetters without going through ToggleData.
   il.OtherLetters=!il.OtherLetters;
   return true;
  };
 };
 #endregion

 #region lastProcessors
 // An Alt option toggle is picked only when no command was picked earlier for the same key.
 if(tp!=null)
  ToggleData(tp);
 else if(tt!=null)
  ProcessCommand(tt);
 else return base.ProcessKey(keyCode);
 #endregion
 
 // This is reached only after ToggleData or ProcessCommand has run, so a named option or command
 // counts as handled.
 return true;
}
}
