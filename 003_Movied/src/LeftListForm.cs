using System;

/// <summary>
/// Form with ListView in left and data in right zones
/// </summary>
abstract class LeftListForm : ListDataForm {

  #region Object constructor

  protected LeftListForm(String name) : base(name) {
    // The right data zone is drawn in the light style.
    lightRight = true;
  } // constructor

  #endregion

  #region BaseForm overrides

  protected override void LayoutControls() {
    // The left zone must be set from the list width before the base layout, which reads it.
    LeftZoneWidth = listView.Width + baseSize;
    base.LayoutControls(); //it uses LeftZoneWidth
  } // LayoutControls

  #endregion
} // LeftListForm
