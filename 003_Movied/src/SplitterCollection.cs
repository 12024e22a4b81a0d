using System.Windows.Forms;
using System.Collections;

/// <summary>
/// Keeps a group of splitters at one shared position.
/// </summary>
class SplitterCollection
{
    private int splitPosition;
    /// <summary>
    /// True while moving the others, so their moved events don't send the position round again.
    /// </summary>
    private bool setPosition;
    private ArrayList splitters = new ArrayList();

    public void Add(Splitter splitter)
    {
        if (!splitters.Contains(splitter))
        {
            splitters.Add(splitter);
            SetSplitterPosition(splitter);
            splitter.SplitterMoved += Splitter_SplitterMoved;
        }
    }

    public int GetSplitterPosition()
    {
        return splitPosition;
    }

    public void SetSplitterPosition(Splitter sender, int value)
    {
        // A zero position is ignored, as zero here means no position known yet.
        if (value == 0)
        {
            return;
        }
        setPosition = true;
        splitPosition = value;

        foreach (Splitter splitter in splitters)
        {
            // The splitter that moved already has the new position.
            if (splitter != sender)
            {
                SetSplitterPosition(splitter);
            }
        }
        setPosition = false;
    }

    #region Splitter position

    public void SetSplitterPosition(Splitter splitter)
    {
        // The first splitter added sets the shared position; later ones are made to match it.
        if (splitPosition == 0)
        {
            splitPosition = splitter.SplitPosition;
        }
        else
        {
            if (splitter.SplitPosition != splitPosition)
            {
                splitter.SplitPosition = splitPosition;
            }
        }
    }
    #endregion

    #region Event handlers

    private void Splitter_SplitterMoved(object sender, SplitterEventArgs ea)
    {
        if (!setPosition)
        {
            Splitter s = (Splitter)sender;
            SetSplitterPosition(s, s.SplitPosition);
        }
    }
    #endregion
}
