/*
 * Lets the user replace the interface text and help text of one menu item or control. EditItemText
 * collects the old and new strings for the item from Strings and fills a shared dialog instance.
 * After RequestValues, it writes the accepted text back to the menu item or control and refreshes
 * the interface. ProceedOK decides what FileStrings stores as the new legend, and Check_Changed
 * switches the shown prefix between the full and the shortened name.
 */
using System;
using System.Windows.Forms;

class EditLabelForm : OKCancelForm
{
    /// <summary>
    /// The old values are ConstItem lines; the new text and help are editable text items.
    /// </summary>
    private InputItem prevItem, itemName,
                      prevText, nextText, prevHelp, nextHelp;
    /// <summary>
    /// The full prefix is kept so Check_Changed can restore it after shortening PrevName.
    /// </summary>
    public  string FullPrev;

    public string ItemName { set { itemName.Text = value; } }
    public string PrevName { set { prevItem.Text = value; } }
    /// <summary>
    /// Hides the PrevPrev check box, which stays visible only for a control that has its own text.
    /// </summary>
    public bool   HidePrev { set { nextCheck.Visible = !value; } }

    public string PrevText { get { return prevText.Text; } set { prevText.Text = value; } }
    public string PrevHelp { get { return prevHelp.Text; } set { prevHelp.Text = value; } }
    public string NextText { get { return nextText.Text; } set { nextText.Text = value; } }
    public string NextHelp { get { return nextHelp.Text; } set { nextHelp.Text = value; } }
    
    public EditLabelForm() : base("EditMode", Common.GetArray("NewTexts", "PrevPrev"))
    {
    }
    
    /// <summary>
    /// Returns false when the item has no name, or when it has no text and either its old or its
    /// new tooltip is empty. Otherwise it returns true, including when an already open dialog is
    /// just activated.
    /// </summary>
    public static bool EditItemText(MenuItemEx menuItem, Control control)
    {
        EditLabelForm editForm;
        string itemName, text, help, nextText, nextHelp, prevName;
        bool notNameless = menuItem != null;
        Form form;

        if (menuItem != null)
        {
            form = MenuItemEx.GetForm(menuItem);
            itemName = menuItem.Name;
        }
        else
        {
            itemName = control.Name;
            form = control.FindForm();
        }
        if (!Common.NotEmpty(itemName))
        {
            return false;
        }
        // The dialog is owned by the item's form unless that form is itself an EditMode form, such
        // as this dialog.
        editForm = (EditLabelForm)BaseForm.GetForm("EditLabelForm",
                                          form.Name == "EditMode" ? null : form);
        if (Common.IsVisible(editForm))
        {
            editForm.Activate();
            return true;
        }
        if (menuItem != null)
        {
            // The true and false calls fetch the old and the new text and help.
            Strings.GetMenuItem(itemName, out text, out help, true);
            Strings.GetMenuItem(itemName, out nextText, out nextHelp, false);
            prevName = BaseStrings.PrevName(itemName);
            itemName = BaseStrings.LastName(itemName);
        }
        else
        {
            string fullName = Strings.GetFullParentName(control);
            Strings.GetControlItems(control, fullName, out text, out help, true);
            Strings.GetControlItems(control, fullName, out nextText, out nextHelp, false);

            // Repeated name parts are dropped: a part already contained in the names collected so
            // far is skipped, and when the result holds several names joined by ", " it is
            // enclosed.
            if (BaseStrings.HasNameParts(fullName))
            {
                string[] parts = Common.Split(fullName, '.');
                fullName = null;

                foreach (string part in parts)
                {
                    if (!Common.HasInString(fullName, part))
                    {
                        fullName = Common.AddNext(fullName, part);
                    }
                }
                if (Common.HasInString(fullName, ", "))
                {
                    fullName = Common.EncloseName(fullName);
                }
            }
            prevName = BaseStrings.WholeName("Controls", fullName);
        }
        // An item without text is edited through its tooltips instead, under the ToolTips prefix,
        // and both the old and the new tooltip must be present.
        if (Common.IsEmpty(text))
        {
            help = Strings.GetToolTip(itemName, true);
            nextHelp = Strings.GetToolTip(itemName, false);

            if (Common.HaveEmpty(help, nextHelp))
            {
                return false;
            }
            prevName = "ToolTips";
            notNameless = true;
        }
        editForm.HidePrev = notNameless;
        editForm.FullPrev =
        editForm.PrevName = prevName;
        editForm.ItemName = itemName;
        editForm.PrevText = text;
        editForm.PrevHelp = help;
        editForm.NextText = nextText;
        editForm.NextHelp = nextHelp;
        editForm.IsChecked = AppConfig.NewLegends;

        bool changed = editForm.RequestValues();

        if (changed)
        {
            if (menuItem != null)
            {
                menuItem.Text = editForm.NextText;
                menuItem.HelpText = editForm.NextHelp;
            }
            else
            {
                control.Text = editForm.NextText;
                Strings.SetToolTipText(control, editForm.NextHelp);
            }
        }
        // The check box state is saved as NewLegends even when the dialog was cancelled, and a
        // change to it also refreshes the interface.
        if (AppConfig.NewLegends != editForm.IsChecked)
        {
            AppConfig.NewLegends = editForm.IsChecked;
            changed = true;
        }
        if (changed)
        {
            BaseForm.SetInterface();
        }
        return true;
    }
    
    protected override void CreateControls()
    {
        checkKey = Keys.U;
        checkNew = Keys.P;
        SetLineLayout(100, 20, false);
        AddButton("OldTexts", Keys.R);
        AddLineItem(prevItem = new ConstItem("PrevName"));
        AddLineItem(itemName = new ConstItem("ItemName"));
        AddLineItem(prevText = new ConstItem("PrevText"));
        nextText = AddTextItem("NextText");
        AddLineItem(prevHelp = new ConstItem("PrevHelp"));
        nextHelp = AddTextItem("NextHelp");
        SetClientSize(Program.LargeFonts ? 718 : 680);
        // nextCheck is the PrevPrev check box of the button strip, used by HidePrev and
        // Check_Changed.
        nextCheck = buttons.GetCheck("PrevPrev");
    }
    
    /// <summary>
    /// A new field is read-only when its old counterpart is empty. Focus goes to the new text, or
    /// to the new help when the text is read-only, and the input language follows the focused text.
    /// </summary>
    protected override void InitializeData()
    {
        InputItem textItem = nextText;
        InputItem helpItem = nextHelp;
        
        helpItem.ReadOnly = prevHelp.IsEmpty;
        textItem.ReadOnly = prevText.IsEmpty;
        focused = textItem.ReadOnly ? helpItem : textItem;
        nextCheck.Checked = false;
        base.InitializeData();
        InputLanguages.SetFromContent(focused.Text);
    }
    
    /// <summary>
    /// OldTexts copies the old values into the new fields and keeps the dialog open; with Shift it
    /// first clears all stored new items. An empty new text or help is refilled from its old value
    /// and focused, and the dialog then closes through base.ProceedOK.
    /// </summary>
    protected override bool ProceedOK()
    {
        string prevText = this.PrevText, prevHelp = this.PrevHelp,
               nextText = this.NextText, nextHelp = this.NextHelp;
        
        if (clickedButton == "OldTexts")
        {
            if (BaseForm.isShift)
            {
                FileStrings.ClearNewItems();
                BaseForm.SetInterface();
            }
            this.NextText = prevText;
            this.NextHelp = prevHelp;
            return false;
        }
        if (Common.IsEmpty(nextText) && !Common.IsEmpty(prevText))
        {
            this.NextText = prevText;
            control = this.nextText;
        }
        else if (Common.IsEmpty(nextHelp) && !Common.IsEmpty(prevHelp))
        {
            this.NextHelp = prevHelp;
            control = this.nextHelp;
        }
        else
        {
            // Shift with OK opens the stored new items and keeps the dialog open.
            if (BaseForm.isShift)
            {
                FileStrings.OpenNewItems();
                return false;
            }
            // Stored value: null when text and help are both unchanged; only the help when the
            // text is read-only; text joined with help when the help changed; otherwise the text.
            // For example, a changed text with the same help stores nextText.
            bool notSame = prevHelp != nextHelp;
            FileStrings.SetNewLegend(prevItem.Text, itemName.Text,
                                     !notSame && prevText == nextText ? null
                                   : this.nextText.ReadOnly ? nextHelp
                                   : notSame ? BaseStrings.AddNextHelp(nextText, nextHelp) : nextText);
        }
        return base.ProceedOK();
    }

    /// <summary>
    /// Unchecked shows the full prefix. Checked shows the shortened prefix unless the full name has
    /// a bracketed part and neither CapsLock nor Shift is on; in that case the bracketed part, cut
    /// at its last comma and enclosed again, is added to the shortened prefix.
    /// </summary>
    protected override void Check_Changed(string name)
    {
        if (name == "PrevPrev")
        {
            string fullName = FullPrev;
            string prevName = BaseStrings.PrevName(fullName);
            int start = 0, stop = 0;
            string inBrackets = fullName.GetInBrackets(ref start, ref stop, true);
            
            PrevName = !GetChecked(name) ? fullName
                     : inBrackets == null || Console.CapsLock || Common.IsShift ? prevName
                     : BaseStrings.WholeName(prevName, Common.EncloseName(
                             Common.Substring(inBrackets, inBrackets.LastIndexOf(','))));
        }
    }
}
