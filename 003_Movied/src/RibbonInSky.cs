/*
 * Animation on a black control, where Ribbon draws 19 coloured line segments whose two endpoints
 * bounce inside the control. RandomBase owns a timer that, while the control is visible, paints a
 * new frame through CreateGraphics. Ribbon.Reset, called from OnResize, recentres all points and
 * is where the timer is started.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public class RibbonInSky: Control
{
	private Ribbon ribbon;

	public RibbonInSky()
	{
		ribbon = new Ribbon(this);
		this.BackColor = Color.Black;
	}

	protected override void OnResize(EventArgs ea)
	{
		Invalidate();
		ribbon.Reset();
	}

	protected override void OnPaint(PaintEventArgs ea)
	{
		ribbon.DoPaint(ea.Graphics);
	}
}

internal abstract class RandomBase: IDisposable
{
	protected Timer timer;
	protected Random random;
	protected Control control;

	public abstract void DoPaint(Graphics grfx);
	private static Random common = new Random();

	public RandomBase(Control control, int msecs)
	{
		this.control = control;
		timer = new Timer();
		timer.Interval = msecs;
		timer.Tick += new EventHandler(Timer_Tick);
		// Each instance gets its own generator; the seed multiplies the current millisecond by 1
		// to 7 from a shared generator, so instances made in the same millisecond usually differ.
		random = new Random(DateTime.Now.Millisecond * common.Next(1, 8));
	}

	private void Timer_Tick(object sender, EventArgs ea)
	{
		if (Common.IsVisible(control))
		{
			Graphics grfx = control.CreateGraphics();
			DoPaint(grfx);
			grfx.Dispose();
		}
	}

	public void Stop()
	{
		timer.Stop();
	}

	public void Start()
	{
		timer.Start();
	}

	public void Dispose()
	{
		timer.Dispose();
	}
}

internal class Ribbon: RandomBase
{
	private const int lines = 19;
	private int maxX;
	private int maxY;
	private Size delta1;
	private Size delta2;

	/// <summary>
	/// Index 0 holds the newest endpoints; each move shifts older ones toward the end, so the
	/// arrays trail the last 19 segments.
	/// </summary>
	protected Point[] points1 = new Point[lines];
	protected Point[] points2 = new Point[lines];

	/// <summary>
	/// One colour per trail index; the last is black like the background, so redrawing the oldest
	/// segment in black erases it.
	/// </summary>
	protected Color[] colors = new Color[]
	{
		Color.FromArgb(0xff, 0x00, 0x00),
		Color.FromArgb(0xff, 0xff, 0x00),
		Color.FromArgb(0x00, 0xff, 0x00),
		Color.FromArgb(0x00, 0xff, 0xff),
		Color.FromArgb(0x00, 0x00, 0xff),
		Color.FromArgb(0xff, 0x00, 0xff),
		Color.FromArgb(0xc0, 0x00, 0x00),
		Color.FromArgb(0xc0, 0xc0, 0x00),
		Color.FromArgb(0x00, 0xc0, 0x00),
		Color.FromArgb(0x00, 0xc0, 0xc0),
		Color.FromArgb(0x00, 0x00, 0xc0),
		Color.FromArgb(0xc0, 0x00, 0xc0),
		Color.FromArgb(0x80, 0x00, 0x00),
		Color.FromArgb(0x80, 0x80, 0x00),
		Color.FromArgb(0x00, 0x80, 0x00),
		Color.FromArgb(0x00, 0x80, 0x80),
		Color.FromArgb(0x00, 0x00, 0x80),
		Color.FromArgb(0x80, 0x00, 0x80),
		Color.Black
	};

	/// <summary>
	/// Starts at -1 so the first NextMove picks a direction at once.
	/// </summary>
	private int moves = -1;

	public Ribbon(Control control): base(control, 55)
	{
	}

	public void Reset()
	{
		Stop();
		maxX = control.Width;
		maxY = control.Height;
		Point point = new Point(maxX / 2, maxY / 2);
		for (int i = 0; i < lines; i++)
		{
			points1[i] = point;
			points2[i] = point;
		}
		Start();
	}

	public override void DoPaint(Graphics grfx)
	{
		NextMove();
		Pen pen = new Pen(Color.Black);
		// Drawn from oldest to newest, so newer segments end up on top.
		for (int i = lines - 1; i >= 0; i--)
		{
			pen.Color = colors[i];
			grfx.DrawLine(pen, points1[i], points2[i]);
		}
		pen.Dispose();
	}

	private void NextMove()
	{
		// Direction changes on the first call and then every eighth call: moves counts up to 8 and
		// ChangeMove resets it to 0.
		if ((++moves == 0) || (moves > 7))
		{
			ChangeMove();
		}

		Point[] points1 = this.points1;
		Point[] points2 = this.points2;
		Point point1 = points1[0] + delta1;
		Point point2 = points2[0] + delta2;

		point1 = TestMinMax(point1, ref delta1);
		point2 = TestMinMax(point2, ref delta2);

		for (int i = lines - 1; i > 0; i--)
		{
			points1[i] = points1[i - 1];
			points2[i] = points2[i - 1];
		}
		points1[0] = point1;
		points2[0] = point2;
	}

	private void ChangeMove()
	{
		moves = 0;

		Random rnd = random;
		// Each velocity component changes by -1, 0 or +1.
		delta1 += new Size(rnd.Next(3) - 1, rnd.Next(3) - 1);
		delta2 += new Size(rnd.Next(3) - 1, rnd.Next(3) - 1);
		delta1 = TestMinMax(delta1);
		delta2 = TestMinMax(delta2);
	}

	/// <summary>
	/// Reflects a point that left 0..maxX or 0..maxY back inside and reverses that velocity
	/// component; with maxX 100, X 102 becomes 98 and Width is negated.
	/// </summary>
	private Point TestMinMax(Point point, ref Size size)
	{
		if (point.X < 0)
		{
			point.X = -point.X;
			size.Width = -size.Width;
		}
		if (point.Y < 0)
		{
			point.Y = -point.Y;
			size.Height = -size.Height;
		}
		if (point.X > maxX)
		{
			point.X = maxX - (point.X - maxX);
			size.Width = -size.Width;
		}
		if (point.Y > maxY)
		{
			point.Y = maxY - (point.Y - maxY);
			size.Height = -size.Height;
		}
		return point;
	}

	/// <summary>
	/// Keeps each component within -2..2 and turns 0 into 2, so both endpoints always move on both
	/// axes.
	/// </summary>
	private Size TestMinMax(Size size)
	{
		if (size.Width < -2)
		{
			size.Width = -2;
		}
		else if (size.Width == 0 || size.Width > 2)
		{
			size.Width = 2;
		}
		if (size.Height < -2)
		{
			size.Height = -2;
		}
		else if (size.Height == 0 || size.Height > 2)
		{
			size.Height = 2;
		}
		return size;
	}
}
