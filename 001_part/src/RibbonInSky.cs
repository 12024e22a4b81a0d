/*
 * Draws an animated ribbon of colored line segments on a black control. RandomBase owns a timer
 * that paints a frame directly through CreateGraphics on each tick while the control is visible,
 * and gives each instance its own random source. Ribbon keeps 19 segments whose newest ends move
 * by small random steps and bounce off the control edges. RibbonInSky restarts both of its
 * animations whenever it is resized and repaints them on Paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal	abstract class RandomBase : IDisposable
{
	static Random common = new Random();

	protected Timer timer;
	protected Random random;
	protected Control control;

	public RandomBase(Control control, int milliseconds)
	{
		this.control = control;
		timer = new Timer();
		timer.Interval = milliseconds;
		timer.Tick += new EventHandler(Timer_Tick);
		random = new Random(DateTime.Now.Millisecond * common.Next(1, 8));
	}

	void Timer_Tick(object sender, EventArgs ea)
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

	public abstract	void	DoPaint(Graphics grfx);

	public void Dispose()
	{
		timer.Dispose();
	}
}

internal	class Ribbon : RandomBase
{
	/// <summary>
	/// Number of trail segments; points1, points2 and colors all depend on it.
	/// </summary>
	const	int lines = 19;
	int maxX, maxY;
	Size delta1, delta2;

	protected Point[] points1	= new Point[lines];
	protected Point[] points2	= new Point[lines];
	/// <summary>
	/// Because segments are drawn from index 18 down, the oldest one is painted black, the
	/// control's back color, erasing the line drawn there one step earlier.
	/// </summary>
	protected Color[] colors	= new Color[]{Color.FromArgb(255,0,0), Color.FromArgb(255,255,0), Color.FromArgb(0,255,0), Color.FromArgb(0,255,255), Color.FromArgb(0,0,255), Color.FromArgb(255,0,255), Color.FromArgb(192,0,0), Color.FromArgb(192,192,0), Color.FromArgb(0,192,0), Color.FromArgb(0,192,192), Color.FromArgb(0,0,192), Color.FromArgb(192,0,192), Color.FromArgb(128,0,0), Color.FromArgb(128,128,0), Color.FromArgb(0,128,0), Color.FromArgb(0,128,128), Color.FromArgb(0,0,128), Color.FromArgb(128,0,128), Color.Black};

	int moves = -1;

	public Ribbon(Control control) : base(control, 55)
	{
	}

	public void Reset()
	{
		Stop();
		// Bounce limits come from the control size at reset time; the points collapse to the
		// center and the timer restarts.
		maxX = control.Width;
		maxY = control.Height;

		Point center = new Point(maxX / 2, maxY / 2);
		for (int i = 0; i < lines; i++)
		{
			points1[i] = center;
			points2[i] = center;
		}
		Start();
	}
	
	public override void DoPaint(Graphics grfx)
	{
		NextMove();
		Pen pen = new Pen(Color.Black);

		for (int i = lines - 1; i >= 0; i--)
		{
			pen.Color = colors[i];
			grfx.DrawLine(pen, points1[i], points2[i]);
		}

		pen.Dispose();
	}
	
	private	void NextMove()
	{
		// moves starts at -1, so the first frame picks a direction; after that the direction
		// changes every eighth frame.
		if ((++moves == 0) || (moves > 7))
		{
			ChangeMove();
		}

		Point[] p1 = points1;
		Point[] p2 = points2;
		Point pt1 = p1[0] + delta1;
		Point pt2 = p2[0] + delta2;

		pt1 = TestMinMax(pt1, ref delta1);
		pt2 = TestMinMax(pt2, ref delta2);

		// Shifts the trail by one so index 0 always holds the newest segment.
		for (int i = lines - 1; i > 0; i--)
		{
			p1[i] = p1[i - 1];
			p2[i] = p2[i - 1];
		}

		p1[0] = pt1;
		p2[0] = pt2;
	}

	private void ChangeMove()
	{
		moves = 0;
		Random random = this.random;
		// Each axis changes by -1, 0 or +1 before clamping.
		delta1 += new Size(random.Next(3) - 1, random.Next(3) - 1);
		delta2 += new Size(random.Next(3) - 1, random.Next(3) - 1);
		delta1 = TestMinMax(delta1);
		delta2 = TestMinMax(delta2);
	}

	private	Point TestMinMax(Point point, ref Size size)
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
			// Reflects past the edge: with maxX 100, x = 103 becomes 97 and the horizontal step
			// reverses.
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
	
	private	Size TestMinMax(Size size)
	{
		// Clamps each component to the range -2 to 2 and turns 0 into 2, so a step is never zero;
		// for example, 1 + (-1) = 0 becomes 2.
		if (size.Width < -2)
		{
			size.Width = -2;
		}
		else if ((size.Width == 0) || (size.Width > 2))
		{
			size.Width = 2;
		}

		if (size.Height < -2)
		{
			size.Height = -2;
		}
		else if ((size.Height == 0) || (size.Height > 2))
		{
			size.Height = 2;
		}
		
		return size;
	}
}

public class RibbonInSky : Control
{
	private	TheSky	theSky;
	private Ribbon	ribbon;

	public RibbonInSky()
	{
		theSky	= new TheSky(this);
		ribbon = new Ribbon(this);
		BackColor = Color.Black;
	}

	protected override void OnResize(EventArgs ea)
	{
		// Repaints the background before both animations restart from the new size.
		Invalidate();
		theSky.Reset();
		ribbon.Reset();
	}

	protected override void OnPaint(PaintEventArgs ea)
	{
		theSky.DoPaint(ea.Graphics);
		ribbon.DoPaint(ea.Graphics);
	}
}
