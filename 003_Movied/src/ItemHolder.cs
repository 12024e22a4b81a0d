using System;
using System.Windows.Forms;

/// <summary>
/// Невидимый группирующий элемент (Не_GroupBox).
/// </summary>

internal class ItemHolder: UserControl
{
  /// <summary>
  /// Unlike ItemGroup this holder has no frame, so FoursPage places its items with zero inner
  /// margins.
  /// </summary>
  public ItemHolder(System.String name)
  {
    Name = name;
  }
}
