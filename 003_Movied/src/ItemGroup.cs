using System;
using System.Windows.Forms;

/// <summary>
/// Видимый группирующий элемент.
/// </summary>

internal class ItemGroup: GroupBox
{
  /// <summary>
  /// The name doubles as the caption test in FoursPage.SetInGroup: an empty name gets a smaller top
  /// offset.
  /// </summary>
  public ItemGroup(System.String name)
  {
    Name = name;
  }
}
