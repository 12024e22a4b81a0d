    #region Item Kinds

    // Index of the auto-complete lists of VideoDatabase.GetAutoItems
    internal static class ACT { public const int BirthPlace = 0; }

    // Groups of the card pages, named as in CreateControls
    internal static class Pager { public const int MainInfo = 0, InfoPlus = 1; }

    // Lists of the card pages by their group index in MainForm.listNames
    internal static class ListViewMenu { public const int Flags = 4; }

    // Slots of Config.LastItems, in the order of MainForm.listNames
    internal enum ItemKind { Films, Videos, Items }

    // Indexes in VideoDatabase.ColumnNames
    internal enum ExistKind { FilmCast = 1, FilmMake = 3 }

    #endregion
