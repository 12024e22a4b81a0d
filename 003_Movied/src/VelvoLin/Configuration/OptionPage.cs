/*
 * Base for option pages, with check-box load and save helpers, black-mode switching and folder
 * validation. It also keeps a static queue of setting names shared by all pages, which ForSettings
 * either applies to the main form or discards, clearing it in both cases.
 */
using System;
using System.Collections.Specialized;


#region OptionPage

internal abstract class OptionPage : FoursPage
{
    protected bool blackMode;

    /// <summary>
    /// AddSettings keeps the names unique, so each setting is applied at most once per ForSettings
    /// call.
    /// </summary>
    protected static StringCollection items = new StringCollection();

    public abstract bool GetOptions();

    /// <summary>
    /// checks, values and bools are parallel arrays. bools keeps the loaded values so that
    /// GetChecks writes back only the checks that changed.
    /// </summary>
    protected void SetChecks(string[] checks, string[] values, bool[] bools)
    {
        for (int index = 0; index < checks.Length; index++)
            Common.SetControlCheck(this, checks[index],
                bools[index] = AppConfig.GetBoolean(values[index]));
    }

    protected void GetChecks(string[] checks, string[] values, bool[] bools)
    {
        for (int index = 0; index < checks.Length; index++)
        {
            bool check = Common.GetControlCheck(this, checks[index]);
            if (check != bools[index])
                AppConfig.SetBoolean(values[index], check);
        }
    }

    /// <summary>
    /// The order matters: save under the old mode, toggle, then load the new mode's values.
    /// </summary>
    protected void BlackMode()
    {
        IsChanged = true;
        GetInVisible();

        AppConfig.ToggleData("BlackMode");

        SetInVisible();
    }

    /// <summary>
    /// An empty path is accepted and stored as empty. A non-empty, edited path that fails
    /// Paths.IsValidPath returns false and leaves folderPath unchanged. Otherwise folderPath gets
    /// the result of Paths.TestForFolder.
    /// </summary>
    public static bool TestForFolder(FolderItem item, ref string folderPath)
    {
        string itemPath = item.ItemPath;
        bool okay = Common.IsEmpty(itemPath);

        if (!okay && item.IsChanged &&
            !Paths.IsValidPath(itemPath, true)) return false;

        folderPath = okay ? itemPath : Paths.TestForFolder(itemPath);
        return true;
    }


    #region Methods

    public OptionPage(string name)
        : base(name)
    {
    }

    protected static void AddSettings(string name)
    {
        if (!items.Contains(name)) items.Add(name);
    }

    public static void ForSettings(bool apply)
    {
        if (apply)
        {
            // LockShowData stays true for the whole loop.
            MainForm.LockShowData = true;
            foreach (string name in items)
                MainBase.TheForm.ApplySettings(name);
            MainForm.LockShowData = false;
        }

        items.Clear();
    }

    #endregion
}

#endregion
