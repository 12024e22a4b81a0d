using System;
using System.Windows.Forms;

/// <summary>Sets the specified digit key.</summary>
public class SetHotKey: RangedBox {
  /// <summary>Is valid key code.</summary>
  public static bool IsValid(Keys keyCode) {
    // 48 to 90 spans the key codes of the digits 0-9 and the letters A-Z.
    return (int)keyCode >= 48 && (int)keyCode <= 90;
    }

  /// <summary>Initializes a new instance of the SetHotKey class.</summary>
  public SetHotKey(): base(1) {
    InEnglish      = true;
    CharacterCasing = CharacterCasing.Upper;
    }

  /// <summary>The value.</summary>
  public int Item {
    get {return Convert.ToInt32(Value); }
    // An int is turned into the char with that code, so 65 gives 'A'.
    set {Value = Convert.ToChar(value); }
    }

  /// <summary>The value.</summary>
  public char Value {
    get {
      char val = Common.From(Text);
      // Text outside the range reads as Char.MinValue, meaning no key.
      return !InRange(val) ? Char.MinValue : val;
      }
    set {
      // Out-of-range input keeps the current value instead of being stored.
      Text = Common.GetString(InRange(value = Char.ToUpper(value)) ? value :
        Value);
      }
    }

  protected override bool InRange(char chr) {
    chr = Char.ToUpper(chr);
    return Char.IsDigit(chr) || chr >= 'A' && chr <= 'Z' || chr == Char.MinValue;
    }

  protected override void OnKeyPress(KeyPressEventArgs ea) {
    char chr = Char.ToUpper(ea.KeyChar);
    // A space turns into backspace, so space clears the key.
    ea.KeyChar = chr == ' ' ? '\b' : chr;
    base.OnKeyPress(ea);
    }

  /// <summary>Raises the TextChanged event.</summary>
  /// <param name="ea">An EventArgs that contains the event data.</param>
  protected override void OnTextChanged(EventArgs ea) {
    // Tag guards against reentry, as setting Value changes Text and raises this event again.
    if (Tag == null) {
      Tag = "";
      Value = Value;
      base.OnTextChanged(ea);
      Tag = null;
      }
    }
  }
