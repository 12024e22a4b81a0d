/*
 * Resizes its own window to preset widths, preset aspect ratios, typed sizes or keyboard steps,
 * measuring either the client area or the outer window, optionally keeping a fixed aspect and
 * showing through a transparency key. The constructor lays out two button columns, two up/down
 * boxes, an opacity track bar and three check boxes inside a scrollable container. Handlers are
 * attached only when the form first becomes visible, after OnLoad has applied WindSize.ini. Sizes
 * flow through UsedSize; each resize runs OnSizeChanged, which refreshes the boxes and title and
 * flags an aspect correction that Application_Idle applies through SetAspect. The static flags
 * inSetSize and setAspect stop these paths from re-entering one another.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

class MainForm : Form
{
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainForm());
    }

    public MainForm()
    {
        DoubleBuffered = true;

        Button button = null;
        // The locals alias the static fields so that static methods such as SaveValues and
        // SetButtons can reach the same controls; Main creates a single form.
        Label label = MainForm.label = new Label();
        TrackBar opacity = MainForm.opacity = new TrackBar();

        Control container = MainForm.container = new Control();
        transp = new CheckBox();
        client = new CheckBox();
        aspect = new CheckBox();
        container.Parent = this;

        int left = 28, top = 10;

        var items = new StringCollection();
        // Width names come first and ratio names second, so the loop fills the left column before
        // it switches to the right one.
        items.AddRange(buttons);
        items.AddRange(aspects);

        var enumerator = items.GetEnumerator();

        while (enumerator.MoveNext())
        {
            string s = enumerator.Current;
            button = new Button();
            button.Name = s;
            button.Text = s.Replace(":", " : ");

            if (s.Contains(":"))
            {
                // The first ratio name starts the second column, one button width plus 40 to the
                // right, back at the top; later ratio names keep that left edge.
                if (left == 28)
                {
                    left = button.Width + 40;
                    top = 10;
                }
            }
            else
            {
                // Width buttons get a digit label in the 28-pixel gutter that matches their
                // keyboard shortcut in ProcessDialogKey.
                Label l = new Label();
                l.Height = button.Height;
                l.Parent = container;
                l.Width = 28;
                l.Top = top;
                l.TextAlign = ContentAlignment.MiddleCenter;
                // Index 0 to 8 shows 1 to 9 and index 9 shows 0, so the ten labels read 1…9, 0
                // like the number row.
                l.Text = ((Array.IndexOf(buttons, s) + 1) % 10).ToString();
            }

            button.Click += Button_Click;
            button.Left = left;
            button.Top = top;
            button.FlatStyle = FlatStyle.System;
            // Rows are spaced by the button height plus a gap of 7 with fonts taller than 13
            // pixels, or 8 otherwise.
            top += button.Height + (DefaultFont.Height > 13 ? 7 : 8);
            button.Parent = container;
        }

        // After the loop, button is the last ratio button, so the up/down boxes sit 8 pixels right
        // of the second column.
        int right = button.Right + 8;
        int height = button.Height;
        udSizeX = AddUpDown("X", 11, right, 68, height);
        udSizeY = AddUpDown("Y", height + 19, right, 68, height);

        opacity.TabStop = false;
        opacity.AutoSize = false;
        opacity.TickStyle = TickStyle.None;
        opacity.Orientation = Orientation.Vertical;
        // The track bar starts below the two up/down rows and stretches down to where the button
        // columns end.
        opacity.Top = label.Top = height * 2 + 25;
        opacity.Height = top - opacity.Top - 3;
        opacity.Left = button.Right + 20;
        opacity.Width = 20;
        opacity.SetRange(20, 100);

        label.Left = opacity.Right + 10;
        label.Height = height;
        label.Width = 30;
        label.TextAlign = ContentAlignment.MiddleLeft;

        // Using the check box height as its width leaves a square box with no caption; tooltips
        // name each box instead.
        int width = client.Height;
        transp.Parent = client.Parent = aspect.Parent = label.Parent = opacity.Parent = container;
        transp.Left = client.Left = aspect.Left = label.Left;
        transp.Width = client.Width = aspect.Width = width;
        // The boxes stack upward from the bottom of the track bar: aspect lowest, then client,
        // then transp.
        aspect.Top = opacity.Bottom - width - 2;
        client.Top = aspect.Top - width;
        transp.Top = client.Top - width;

        var tooltip = new ToolTip();
        tooltip.SetToolTip(transp, "Transparent");
        tooltip.SetToolTip(aspect, "Keep Aspect");
        tooltip.SetToolTip(client, "Client");
        // transp stays hidden until client mode is turned on in CheckBox_CheckChanged.
        transp.Visible = false;

        // Loads the icon from the embedded resource named Project.ico, looked up relative to this
        // type.
        Icon = new Icon(GetType(), "Project.ico");

        container.Size = new Size(label.Right, opacity.Bottom);
        StartPosition = FormStartPosition.CenterScreen;
        MinimumSize = new Size(300, 125);
        // The height is just enough for the button columns; a smaller window scrolls the container
        // or lets it be dragged.
        ClientSize = new Size(720 - SystemInformation.VerticalResizeBorderThickness * 2, top + 2);

        container.MouseMove += Control_MouseMove;
        container.MouseDown += Control_MouseDown;
        container.MouseUp += Control_MouseUp;

        // No ValueChanged handler is attached yet, so the form opacity is applied later by
        // OnVisibleChanged, possibly after LoadValues has changed the value.
        opacity.Value = 85;
    }

    /// <summary>
    /// Replaces button captions from one comma list, either widths or ratios. Buttons are visited
    /// in the order they were added, and a button is skipped without using up an item when its
    /// colon-ness differs from the item's. A width list therefore fills the left column and stops
    /// after its last item, while a ratio list passes over the width buttons. Empty or unchanged
    /// items keep the old button but still count. For "3:2", aspects[i] becomes "3:2" and
    /// inSizes[i] becomes 1.5. A parse failure throws to the caller.
    /// </summary>
    static void SetButtons(string items)
    {
        var split = items.Split(',');
        int i = 0;

        var enumerator = container.Controls.GetEnumerator();

        while (enumerator.MoveNext())
        {
            var control = (Control)enumerator.Current;

            if (control is Button)
            {
                string oldItem = control.Name;
                string newItem = split[i].Replace(" ", "");
                bool colon = oldItem.Contains(":");

                if (colon == newItem.Contains(":"))
                {
                    if (newItem != "" && newItem != oldItem)
                    {
                        if (colon)
                        {
                            control.Name = aspects[i] = newItem;
                            control.Text = newItem.Replace(":", " : ");
                            string[] split2 = newItem.Split(':');
                            inSizes[i] = double.Parse(split2[0]) / double.Parse(split2[1]);
                        }
                        else
                        {
                            control.Name = control.Text = buttons[i] = newItem;
                        }
                    }

                    // Ends once every item is used, so a shorter list leaves the remaining buttons
                    // as they are.
                    if (++i == split.Length)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a one-letter label and an up/down box at left, vertically centred in a row of the
    /// given height. The X box allows up to 1920 and any other name allows up to 1080.
    /// </summary>
    NumericUpDown AddUpDown(string name, int top, int left, int width, int height)
    {
        var numericUpDown = new NumericUpDown();
        var label = new Label();
        label.Width = 10;
        label.Left = left;
        label.Text = name;
        label.Height = numericUpDown.Height;
        label.TextAlign = ContentAlignment.MiddleLeft;
        numericUpDown.TextAlign = HorizontalAlignment.Center;
        numericUpDown.Maximum = name == "X" ? 1920 : 1080;
        numericUpDown.Left = label.Right + 4;
        numericUpDown.Width = width - label.Width - 4;
        numericUpDown.Parent = label.Parent = container;
        numericUpDown.Top = label.Top = top + (height - label.Height) / 2;
        numericUpDown.ValueChanged += NumericUpDown_ValueChanged;
        return numericUpDown;
    }

    /// <summary>
    /// The size being controlled, either ClientSize or the outer size. In window mode it passes
    /// through InBounds so that the reported and applied sizes leave out the border that InBounds
    /// adds on newer Windows versions.
    /// </summary>
    Size UsedSize
    {
        get { return client.Checked ? ClientSize : InBounds(true, Size.Empty).Size; }
        set
        {
            if (client.Checked)
            {
                ClientSize = value;
            }
            else
            {
                Size = InBounds(true, value).Size;
            }
        }
    }

    /// <summary>
    /// Handles all three check boxes; a null sender is the one-time initialisation that applies
    /// every setting at once.
    /// </summary>
    void CheckBox_CheckChanged(object sender, EventArgs ea)
    {
        bool aspectWasClicked = sender == aspect;
        bool clientWasClicked = sender == client;
        bool isInitialize = sender == null;

        if (isInitialize || aspectWasClicked)
        {
            // Ticking aspect records the current size as the ratio that SetAspect keeps from then
            // on.
            GetAspect(UsedSize);
        }

        if (isInitialize || !aspectWasClicked)
        {
            bool visible = transp.Visible = client.Checked;

            if (visible && transp.Checked)
            {
                // Transparency uses the same colour for the background and the key, so bare form
                // areas become see-through; it is only allowed in client mode.
                BackColor = Color.DimGray;
                TransparencyKey = Color.DimGray;
            }
            else
            {
                BackColor = SystemColors.Control;
                TransparencyKey = Color.Empty;
            }

            if (clientWasClicked || isInitialize)
            {
                // Scrolling is turned off in client mode, where the client area itself is what
                // gets sized.
                AutoScroll = !visible;
            }

            if (clientWasClicked)
            {
                // Keeps the number the user sees: switching to client mode makes the client area
                // as big as the window was, and switching back makes the window as big as the
                // client area was.
                UsedSize = visible ? InBounds(true, Size.Empty).Size : ClientSize;
            }
        }

        // Moves focus to the track bar so that the clicked check box does not keep it.
        opacity.Select();
    }

    void Button_Click(object sender, EventArgs ea)
    {
        ButtonClicked(((Button)sender).Name);
    }

    /// <summary>
    /// A ratio name keeps the width and derives the height: 1280 with "16:9" gives 1280 / 1.777… =
    /// 720. That size also becomes the new reference for aspect keeping. A width name changes only
    /// the width; with aspect keeping on, the idle pass in SetAspect then fixes the height.
    /// </summary>
    void ButtonClicked(string name)
    {
        Size s = UsedSize;

        if (name.Contains(":"))
        {
            s.Height = Convert.ToInt32(s.Width / inSizes[Array.IndexOf(aspects, name)]);
            GetAspect(s);
        }
        else
        {
            s.Width = int.Parse(name);
        }

        UsedSize = s;
        opacity.Select();
    }

    void TrackBar_ValueChanged(object sender, EventArgs ea)
    {
        int percent = opacity.Value;
        label.Text = percent.ToString();
        Opacity = percent / 100.0;
    }

    /// <summary>
    /// True while OnSizeChanged writes the up/down boxes, so their ValueChanged events do not
    /// resize the form again.
    /// </summary>
    static bool inSetSize;

    void NumericUpDown_ValueChanged(object sender, EventArgs ea)
    {
        if (!inSetSize)
        {
            // With aspect keeping on, SetAspect works out which box changed and derives the other
            // side from it.
            Size s = new Size(Convert.ToInt32(udSizeX.Value), Convert.ToInt32(udSizeY.Value));

            if (UseAspect)
            {
                SetAspect(s);
            }
            else
            {
                UsedSize = s;
            }
        }
    }

    /// <summary>
    /// Gives the form's rectangle (form true) or the working area (form false). On OS versions with
    /// major 6 or higher and minor 2 or higher it corrects by the non-client width less 2. A
    /// requested size or the working area grows by that amount in width, by half of it in height,
    /// and moves half of it left. Reading the current Bounds applies the same correction negated.
    /// Example with Width 736 and client width 720: extraX is 14, so 720×400 becomes 734×407, and a
    /// current 736-wide form reads 722 wide.
    /// </summary>
    Rectangle InBounds(bool form, Size size)
    {
        bool sized = !size.IsEmpty;

        Rectangle bounds = form ?
            sized ? new Rectangle(Point.Empty, size) : Bounds :
            SystemInformation.WorkingArea;

        Version version = Environment.OSVersion.Version;

        if (version.Major >= 6 && version.Minor >= 2)
        {
            // Y is never shifted; only X, the width and the height change.
            int extraX = Width - ClientSize.Width - 2;

            if (form && !sized)
            {
                extraX = -extraX;
            }

            bounds.Width += extraX;
            extraX /= 2;
            bounds.Height += extraX;
            bounds.X -= extraX;
        }

        return bounds;
    }

    /// <summary>
    /// Mirrors the new size into the boxes and the title, then defers aspect correction to the next
    /// idle pass.
    /// </summary>
    protected override void OnSizeChanged(EventArgs ea)
    {
        base.OnSizeChanged(ea);

        if (!initiated || inSetSize)
        {
            return;
        }

        inSetSize = true;
        int width, height;

        Size size = UsedSize;
        // A size past the X and Y caps shows the cap in the box.
        udSizeX.Value = Math.Min(width = size.Width, udSizeX.Maximum);
        udSizeY.Value = Math.Min(height = size.Height, udSizeY.Maximum);

        // The title names the mode, the size and the closest preset ratio, for example "Window :
        // 1280 x 720 (16 : 9)".
        Text = String.Format((client.Checked ? "Client" : "Window") +
           " : {0} x {1} ({2})", width, height, aspects[GetRatio(width, height, inSizes)].Replace(":", " : "));

        // Correcting here would resize the form again inside its own resize, so it is only flagged
        // for Application_Idle.
        setAspect = UseAspect;
        inSetSize = false;
        // Remembers the rectangle for saving, but only while the window is in the normal state.
        SetBounds();
    }

    protected override void OnVisibleChanged(EventArgs ea)
    {
        base.OnVisibleChanged(ea);

        // Runs once. OnLoad has already applied the ini file by now, and the handlers were
        // detached at that point, so attaching them here and then calling each handler with nulls
        // applies every loaded setting in one pass.
        if (!initiated && Visible)
        {
            Application.Idle += Application_Idle;
            opacity.ValueChanged += TrackBar_ValueChanged;
            aspect.CheckedChanged += CheckBox_CheckChanged;
            client.CheckedChanged += CheckBox_CheckChanged;
            transp.CheckedChanged += CheckBox_CheckChanged;
            CheckBox_CheckChanged(null, null);
            TrackBar_ValueChanged(null, null);
            initiated = true;
            // Called after initiated is set, so the boxes and title are filled for the first time.
            OnSizeChanged(null);
        }
    }

    protected override void OnLoad(EventArgs ea)
    {
        base.OnLoad(ea);
        LoadValues();
    }

    protected override void OnMove(EventArgs ea)
    {
        if (initiated)
        {
            SetBounds();
        }
    }

    protected override void OnActivated(EventArgs ea)
    {
        opacity.Select();
    }

    protected override void OnClosing(CancelEventArgs ea)
    {
        base.OnClosing(ea);

        if (initiated)
        {
            SaveValues();
        }
    }

    /// <summary>
    /// Keyboard commands. Ctrl or Shift plus a digit clicks the matching preset (Shift picks
    /// ratios), with 1 to 9 mapped to indexes 0 to 8 and 0 mapped to 9. Plain Ctrl opens shortcuts,
    /// and every Alt combination is consumed here. Keys without modifiers fall through to the
    /// focused control.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        var keyCode = keyData & Keys.KeyCode;
        var modkeys = keyData & Keys.Modifiers;
        bool none = modkeys == Keys.None;
        bool shift = modkeys == Keys.Shift;
        bool ctrl = modkeys == Keys.Control;
        // alt, shft and cntl test for a single modifier among others, while shift and ctrl require
        // that modifier alone.
        bool alt = (modkeys & Keys.Alt) != 0;
        bool shft = (modkeys & Keys.Shift) != 0;
        bool cntl = (modkeys & Keys.Control) != 0;

        int n = keyCode >= Keys.D0 && keyCode <= Keys.D9 ? keyCode - Keys.D0 :
         keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9 ? keyCode - Keys.NumPad0 : -1;

        if (keyCode == Keys.Escape)
        {
            // Plain Escape reloads the saved settings and Shift+Escape exits; either way
            // processing continues below.
            if (none) LoadValues();
            if (shift) Application.Exit();
        }

        if (!none && !alt && n != -1)
        {
            // Ctrl+3 gives index 2 and clicks "704", while Shift+0 gives index 9 and clicks
            // "16:6".
            n = n == 0 ? 9 : n - 1;
            ButtonClicked(shft ? aspects[n] : buttons[n]);
            return true;
        }

        if (ctrl)
        {
            switch (keyCode)
            {
                case Keys.L:
                    LoadValues();
                    break;
                case Keys.O:
                     opacity.Select();
                   break;
                case Keys.S:
                    SaveValues();
                    break;
                case Keys.X:
                    udSizeX.Select();
                    break;
                case Keys.Y:
                    udSizeY.Select();
                   break;
            }

            // Every Ctrl-only key is consumed, including ones not listed.
            return true;
        }

        if (alt)
        {
            // Left, Up, Right and Down are adjacent in Keys, so this range covers just the four
            // arrows.
            if (keyCode >= Keys.Left && keyCode <= Keys.Down)
            {
                bool down = keyCode == Keys.Down;
                bool up = keyCode == Keys.Up;
                bool left = keyCode == Keys.Left;
                bool right = keyCode == Keys.Right;

                if (cntl)
                {
                    // Ctrl+Alt+arrow moves the window against that edge of the working area; the
                    // border correction in InBounds widens the area so the window can reach it.
                    Rectangle r = InBounds(false, Size.Empty);
                    int x = left ? r.Left : right ? r.Right - Width : Left;
                    int y = up ? r.Top : down ? r.Bottom - Height : Top;
                    Location = new Point(x, y);
                }
                else
                {
                    int x = left ? -1 : right ? 1 : 0;
                    int y = up ? -1 : down ? 1 : 0;

                    if (shft)
                    {
                        // Alt+arrow changes the size by 1 pixel, and Alt+Shift+arrow by 8.
                        y *= 8;
                        x *= 8;
                    }

                    UsedSize += new Size(x, y);
                }
            }

            switch (keyCode)
            {
                case Keys.T:
                    transp.Checked = !transp.Checked;
                    break;
                case Keys.C:
                    client.Checked = !client.Checked;
                    break;
                case Keys.A:
                    aspect.Checked = !aspect.Checked;
                    break;
                case Keys.O:
                    opacity.Select();
                    break;
                case Keys.X:
                    udSizeX.Select();
                    break;
                case Keys.Y:
                    udSizeY.Select();
                    break;
                case Keys.D5:
                case Keys.H:
                case Keys.NumPad5:
                    CenterToScreen();
                    break;
                case Keys.F4:
                    // Alt+F4 exits and Alt+Shift+F4 restarts the application.
                    if (shft) Application.Restart(); else Application.Exit();
                    break;
            }

            return true;
        }

        return base.ProcessDialogKey(keyData);
    }

    protected override void WndProc(ref Message msg)
    {
        // After default handling, a 0x84 message answered with 1 is changed to 2 when its point
        // lies over no child control.
        base.WndProc(ref msg);

        if (msg.Msg == 0x84)
        {
            var result = msg.Result;

            if (result.ToInt32() == 1)
            {
                int value = msg.LParam.ToInt32();
                // LParam carries the screen point with x in the low 16 bits and y in the high
                // bits; it is turned into client coordinates for the child test.
                Point point = PointToClient(new Point(value & 0xFFFF, value >> 16));

                if (GetChildAtPoint(point) == null)
                {
                    msg.Result = new IntPtr(2);
                }
            }
        }
    }

    void Application_Idle(object obj, EventArgs ea)
    {
        // Clearing the flag first stops the resize made by SetAspect from looping: its own
        // OnSizeChanged sets the flag again, but the next pass finds the sides already matching.
        if (setAspect)
        {
            setAspect = false;
            SetAspect(UsedSize);
        }
    }

    void Control_MouseDown(object sender, MouseEventArgs ea)
    {
        // Dragging only starts when the container is taller than the client area, so there is
        // something to scroll.
        if (ea.Button == MouseButtons.Left && container.Height - ClientSize.Height > 0)
        {
            pointM = container.PointToScreen(ea.Location);
            pointC = AutoScrollPosition;
        }
    }

    void Control_MouseMove(object sender, MouseEventArgs ea)
    {
        if (ea.Button == MouseButtons.Left && !pointM.IsEmpty)
        {
            Point pointD = container.PointToScreen(ea.Location);
            // AutoScrollPosition reads negative but is set with positive offsets. Dragging down by
            // 10 pixels lowers the vertical offset by 10, so the content follows the mouse; the
            // horizontal offset stays where it was.
            AutoScrollPosition = new Point(-pointC.X, -(pointC.Y + pointD.Y - pointM.Y));
        }
    }

    void Control_MouseUp(object sender, MouseEventArgs ea)
    {
        // An empty pointM means no drag is active.
        pointM = Point.Empty;
    }

    /// <summary>
    /// The saved bounds stay the restore rectangle, because they are never updated while the window
    /// is maximised or minimised.
    /// </summary>
    void SetBounds()
    {
        if (WindowState == FormWindowState.Normal)
        {
            bounds = Bounds;
        }
    }

    bool UseAspect
    {
        get { return aspect.Checked && WindowState == FormWindowState.Normal; }
    }

    /// <summary>
    /// setSideX and setSideY hold the reference ratio, while theSideX and theSideY hold the last
    /// size applied; comparing a new size with the latter shows which side the user changed.
    /// </summary>
    static bool setAspect;
    static int setSideX, theSideX;
    static int setSideY, theSideY;

    void GetAspect(Size size)
    {
        if (UseAspect)
        {
            setSideX = theSideX = size.Width;
            setSideY = theSideY = size.Height;
        }
    }

    /// <summary>
    /// Restores the reference ratio from whichever side changed. With a reference of 1600×900, a
    /// new width of 1280 gives a height of 1280·900/1600 = 720. If only the height changed, the
    /// width is derived instead. The result becomes the new last size.
    /// </summary>
    void SetAspect(Size size)
    {
        if (UseAspect)
        {
            int sizeX = size.Width;
            int sizeY = size.Height;

            if ((double)sizeX / sizeY != (double)setSideX / setSideY)
            {
                if (sizeX != theSideX)
                {
                    sizeY = Convert.ToInt32((double)sizeX * setSideY / setSideX);
                }
                else if (sizeY != theSideY)
                {
                    sizeX = Convert.ToInt32((double)sizeY * setSideX / setSideY);
                }

                UsedSize = new Size(theSideX = sizeX, theSideY = sizeY);
            }
        }
    }

    /// <summary>
    /// Returns the index of the ratio closest to width/height. A gap of 10 or more from every
    /// ratio, including the infinite ratio when the height is 0, returns index 0. For example,
    /// 1280×720 gives 1.777…, so the result is index 5.
    /// </summary>
    static int GetRatio(int width, int height, double[] sides)
    {
        double ratio = (double)width / height;
        int foundIndex = 0;
        double foundRatio = 10;

        for (int i = 0; i < sides.Length; i++)
        {
            double ratio2 = Math.Abs(ratio - sides[i]);

            if (ratio2 < foundRatio)
            {
                foundIndex = i;
                foundRatio = ratio2;
            }
        }

        return foundIndex;
    }

    /// <summary>
    /// Reads WindSize.ini from the current directory, but only when its first line is "v 1.4".
    /// Non-blank lines in order give the opacity, client, transp, aspect, the bounds, then the
    /// width list and the ratio list. Any exception, such as an opacity outside 20–100, stops
    /// loading silently and keeps whatever was already applied.
    /// </summary>
    void LoadValues()
    {
        if (File.Exists("WindSize.ini"))
        {
            StreamReader reader = null;
            var converter = new RectangleConverter();

            try
            {
                reader = new StreamReader("WindSize.ini");

                if (reader.ReadLine() == "v 1.4")
                {
                    string line;
                    int i = 0;

                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();

                        if (line != "")
                        {
                            switch (i)
                            {
                                case 0: opacity.Value = int.Parse(line); break;
                                case 1: client.Checked = bool.Parse(line); break;
                                case 2: transp.Checked = bool.Parse(line); break;
                                case 3: aspect.Checked = bool.Parse(line); break;
                                case 4:
                                    var rect = (Rectangle)converter.ConvertFromInvariantString(line);

                                    // Saved bounds at or below 303×101 are ignored, and the
                                    // current position and size stay as they are.
                                    if (rect.Width > 303 && rect.Height > 101)
                                    {
                                        // Mono centers a CenterScreen form after OnLoad unless the start is Manual.
                                        StartPosition = FormStartPosition.Manual;
                                        Bounds = rect;
                                    }

                                    break;
                                case 5: case 6: SetButtons(line); break;
                            }

                            i++;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// Writes the layout LoadValues expects; the blank line after the version is skipped on
    /// reading. Any write failure is ignored.
    /// </summary>
    static void SaveValues()
    {
        StreamWriter writer = null;
        var converter = new RectangleConverter();

        try
        {
            writer = new StreamWriter("WindSize.ini");
            writer.WriteLine("v 1.4");
            writer.WriteLine();
            writer.WriteLine(opacity.Value.ToString());
            writer.WriteLine(client.Checked.ToString());
            writer.WriteLine(transp.Checked.ToString());
            writer.WriteLine(aspect.Checked.ToString());
            writer.WriteLine(converter.ConvertToInvariantString(bounds));
            writer.WriteLine(String.Join(",", buttons));
            writer.WriteLine(String.Join(",", aspects));
        }
        catch
        {
        }
        finally
        {
            if (writer != null)
            {
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Set once the form has first been shown; before that, size, move and closing events change
    /// nothing.
    /// </summary>
    static bool initiated;

    static string[] buttons = { "640", "688", "704", "720", "960", "1024", "1280", "1366", "1440", "1600" };
    static string[] aspects = { "1:1", "5:4", "4:3", "16:11", "16:10", "16:9", "16:8", "16:7", "21:9", "16:6" };

    /// <summary>
    /// Parallel to aspects: inSizes[i] is the width/height value of aspects[i], and SetButtons
    /// keeps both in step.
    /// </summary>
    static double[] inSizes = new double[]
    {
        1.0 / 1.0, 5.0 / 4.0, 4.0 / 3.0, 16.0 / 11.0, 16.0 / 10.0, 16.0 / 9.0, 16.0 / 8.0, 16.0 / 7.0, 21.0 / 9.0, 16.0 / 6.0
    };

    static NumericUpDown udSizeY;
    static NumericUpDown udSizeX;
    static Control container;
    static TrackBar opacity;
    static Label label;

    static CheckBox transp;
    static CheckBox client;
    static CheckBox aspect;

    static Point pointM;
    static Point pointC;

    static Rectangle bounds;
}
