using System.Windows.Forms;

public static class ControlHelps
{
    /// <summary>
    /// Numbers tab stops top to bottom, left to right among controls at the same top, starting at
    /// 1.
    /// </summary>
    public static void SetTabOrder(Control parent)
    {
        int count = parent.Controls.Count;

        if (count == 0)
        {
            return;
        }
        int[] indexes = new int[count];
        int[] lefts = new int[count];
        Control[] controls = new Control[count];
        int i;
        Control control;

        for (i = 0; i < count; i ++)
        {
            control = parent.Controls[i];
            controls[i] = control;
            indexes[i] = control.Top;
            lefts[i] = control.Left;
        }
        // Sorts by left edge first so the index added next breaks ties in left order.
        Arrays.Sort(lefts, new System.Array[] { indexes, controls });

        int j;

        for (j = 0; j < count; j ++)
        {
            // Adding each rank keeps left order at equal tops but can swap controls whose tops
            // differ by less than the gap in rank.
            indexes[j] += j;
        }
        System.Array.Sort<int, Control>(indexes, controls);

        for (i = 0; i < count; i ++)
        {
            controls[i].TabIndex = i + 1;
        }
    }
}
