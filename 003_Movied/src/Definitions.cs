/*
 * Holds shared style settings for common controls, a helper that applies them through a control
 * tree, and an exception whose message is looked up by name. The style fields are public and
 * mutable, so changes made before ApplyStyles affect what it sets.
 */
using System;
using System.Collections;
using System.Windows.Forms;

/*****************************************************************************/

public static class CommonStyles
{
  public static FlatStyle CheckStyle = FlatStyle.Flat;
  public static FlatStyle GroupStyle = FlatStyle.Popup;
  public static FlatStyle ComboStyle = FlatStyle.Popup;
  public static FlatStyle ButtonStyle = FlatStyle.Popup;
  public static BorderStyle UpDownStyle = BorderStyle.FixedSingle;
  public static BorderStyle ListBoxStyle = BorderStyle.FixedSingle;
  public static BorderStyle TextBoxStyle = BorderStyle.FixedSingle;

  /// <summary>
  /// Each of the six handled control types gets its style and is not descended into. Any other
  /// control has its children styled recursively, and a group box then gets GroupStyle.
  /// </summary>
  public static void ApplyStyles(Control control)
  {
    Button button = control as Button;
    if (button != null)
    {
      button.FlatStyle = ButtonStyle;
    }
    else
    {
      CheckBox check = control as CheckBox;
      if (check != null)
      {
        check.FlatStyle = CheckStyle;
      }
      else
      {
        ComboBox combo = control as ComboBox;
        if (combo != null) combo.FlatStyle = ComboStyle;
        else
        {
          UpDownBase updown = control as UpDownBase;
          if (updown != null) updown.BorderStyle = UpDownStyle;
          else
          {
            ListBox list = control as ListBox;
            if (list != null) list.BorderStyle = ListBoxStyle;
            else
            {
              TextBox text = control as TextBox;
              if (text != null) text.BorderStyle = TextBoxStyle;
              else
              {
                IEnumerator e = control.Controls.GetEnumerator();
                while (e.MoveNext()) ApplyStyles((Control)e.Current);
                GroupBox group = control as GroupBox;
                if (group != null) group.FlatStyle = GroupStyle;
              }
            }
          }
        }
      }
    }
  }

}

/*****************************************************************************/

public class NamedException : Exception
{
  /// <summary>
  /// The message text comes from Strings.GetMessage for the given key.
  /// </summary>
  public NamedException(string name) : base(Strings.GetMessage(name)) {}
}

/*****************************************************************************/
