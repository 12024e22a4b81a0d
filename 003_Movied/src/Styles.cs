/*
 * Applies the flat and border styles held in the static fields to a control tree. Controls of the
 * listed input types get their style and are not descended into. Any other control has its
 * children styled recursively, and a GroupBox also gets GroupStyle after its children. Changing
 * the fields before a call changes the styles it applies.
 */
using System.Collections;
using System.Windows.Forms;

public static class Styles
{
	public static FlatStyle CheckStyle = FlatStyle.Flat;
	public static FlatStyle GroupStyle = FlatStyle.Popup;
	public static FlatStyle ComboStyle = FlatStyle.Popup;
	public static FlatStyle ButtonStyle = FlatStyle.Popup;

	public static BorderStyle UpDownStyle = BorderStyle.FixedSingle;
	public static BorderStyle ListBoxStyle = BorderStyle.FixedSingle;
	public static BorderStyle TextBoxStyle = BorderStyle.FixedSingle;

	public static void ApplyStyles(Control control)
	{
		// Button is tested first, so its style is applied before any later check is reached.
		Button button = control as Button;
		if(button != null)
		{
			button.FlatStyle= ButtonStyle;
			return;
		}

		CheckBox check = control as CheckBox;
		if(check != null)
		{
			check.FlatStyle = CheckStyle;
			return;
		}

		ComboBox combo = control as ComboBox;
		if(combo != null)
		{
			combo.FlatStyle = Styles.ComboStyle;
			return;
		}

		// UpDownBase covers both NumericUpDown and DomainUpDown.
		UpDownBase upDown = control as UpDownBase;
		if(upDown != null)
		{
			upDown.BorderStyle = Styles.UpDownStyle;
			return;
		}

		ListBox listBox = control as ListBox;
		if(listBox != null)
		{
			listBox.BorderStyle = Styles.ListBoxStyle;
			return;
		}

		TextBox text = control as TextBox;
		if(text != null)
		{
			text.BorderStyle = Styles.TextBoxStyle;
			return;
		}

		IEnumerator enumerator = control.Controls.GetEnumerator();
		while(enumerator.MoveNext())
		{
			Styles.ApplyStyles((Control)enumerator.Current);
		}

		GroupBox group = control as GroupBox;
		if(group != null)
		{
			group.FlatStyle = Styles.GroupStyle;
		}
	}
}
