/*
 * Draws twinkling stars as single pixels through GDI. Each Star cycles from waiting to growing
 * brightness, holding, flashing white once, then fading, with random durations. TheSky shares the
 * base class's Random among its stars and paints them all through one device context per DoPaint.
 * Reset must run before painting, because until then maxUp and maxDn are zero and the growing or
 * falling division would fail.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Color = System.Drawing.Color;
using Random = System.Random;
using Size = System.Drawing.Size;
using Thread = System.Threading.Thread;

/*****************************************************************************/

class Star
{
  /***************************************************************************/

  [DllImport("gdi32.dll")]
  public static extern void SetPixelV(IntPtr hDC, int x, int y, int clr);

  /***************************************************************************/

  enum StarState { Waiting, Growing, Stoping, Falling }

  private Random random;
  private Control control;
  private Point place;
  private DateTime dtime;
  private StarState state;
  private int stops, waits, grows, falls;
  private int maxUp, maxDn, cntUp, cntDn;
  private int red, blue, green;

  public Star(Control control, Random random)
  {
    this.random = random; this.control = control;
  }

  public void Reset()
  {
    Random r = random;
    do
    {
      red = r.Next(2);
      blue = r.Next(2);
      green = r.Next(2);
    } while (red + blue + green == 0);
    int width = control.Width;
    int dw = width / 20;
    int height = control.Height;
    int dh = height / 20;
    // Keeps stars out of a 1/20 margin; a width of 400 gives dw 20 and X in [20, 380).
    place = new Point(r.Next(dw, width - dw), r.Next(dh, height - dh));
    waits = r.Next(220, 5000);
    stops = r.Next(220, 5000);
    grows = r.Next(220, 5000);
    falls = r.Next(220, 5000);
    // Step counts run from 220/54 = 4 to 4999/54 = 92 frames.
    maxUp = grows / 54;
    maxDn = falls / 54;
    state = StarState.Waiting;
    dtime = Common.GetInTime(waits);
  }

  public void DoPaint(IntPtr hDC)
  {
    bool white = false;
    int value = 0;
    if (this.state == StarState.Waiting)
    {
      if (DateTime.Now < dtime) return;
      cntUp = 0;
      cntDn = maxDn;
      state = StarState.Growing;
    }
    if (state == StarState.Stoping)
    {
      if (DateTime.Now < dtime) return;
      // After the hold time the star paints one white frame, then starts fading.
      white = true;
      state = StarState.Falling;
    }
    else if (state == StarState.Growing)
    {
      // Brightness rises linearly; with maxUp 4 it paints 63, 127, 191, then 255 and switches to
      // holding.
      value = ++cntUp * 255 / maxUp;
      if (cntUp == maxUp)
      {
        state = StarState.Stoping;
        dtime = Common.GetInTime(stops);
      }
    }
    else if (state == StarState.Falling)
    {
      // Fading starts one step below full and ends at 0, painting a black pixel before waiting
      // again.
      value = --cntDn * 255 / maxDn;
      if (cntDn == 0)
      {
        state = StarState.Waiting;
        dtime = Common.GetInTime(waits);
      }
    }
    Color color = white ? Color.White :
      Color.FromArgb(red * value, green * value, blue * value);
    SetPixelV(hDC, this.place.X, this.place.Y, color.ToArgb());
  }

}

/*****************************************************************************/

class TheSky : RandomBase
{
  private Star[] stars;

  public TheSky(Control control) : this(control, 25)
  {
  }

  public TheSky(Control control, int count) : base(control, 54)
  {
    stars = new Star[count];
    for (int i = 0; i < count; ++i)
    {
      stars[i] = new Star(control, random);
    }
  }

  public void Reset()
  {
    Stop();
    foreach (Star star in stars)
    {
      star.Reset();
    }
    Start();
  }

  public override void DoPaint(Graphics grfx)
  {
    // The HDC must be released before the Graphics object is used again.
    IntPtr hDC = grfx.GetHdc();
    foreach (Star star in stars)
    {
      star.DoPaint(hDC);
    }
    grfx.ReleaseHdc(hDC);
  }

}

/*****************************************************************************/
