using System;

/// <summary>
/// Parallel lists of copied files; one index gives a file's source, target, volume and time.
/// </summary>
public class CopiedFiles : StuffList
{
    public string[] Sources;
    public string[] Targets;
    public string[] Volumes;
    public DateTime[] InDates;

    public CopiedFiles() : base(256)
    {
        // Config version of the saved list.
        configVersion = 49;
        Sources = SetString();
        Targets = SetString();
        Volumes = SetString();
        InDates = SetDates();
        EmptyArrays();
    }

    protected override bool TestPaths(bool load)
    {
        Correct(Sources, load);
        Correct(Targets, load);
        return true;
    }

    public int AddToList(string source, string target, string name)
    {
        DateTime now = Common.ShortNow(false);
        // Only the first entry with this source is checked for a repeat.
        int index = Array.IndexOf(Sources, source);

        // The same copy again within five minutes just renews the time instead of adding a row.
        if ((index >= 0) && (Targets[index] == target) && (Volumes[index] == name) &&
            (now - InDates[index] < TimeSpan.FromMinutes(5)))
        {
            InDates[index] = now;
            return index;
        }
        return AddToLists(source, target, name, now);
    }
}
