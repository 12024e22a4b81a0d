 /*
  * Draws twinkling points. Each Star waits a random time at a random spot, then brightens one step
  * per paint up to a peak. It holds there, dims one step per paint back to dark, and waits again.
  * TheSky gives every star the one Random of its base and lends them a single device context on
  * each paint. Reset fills every field that DoPaint reads, so it must run before painting.
  */
 using System;
 using System.Drawing;
 using System.Runtime.InteropServices;
 using System.Windows.Forms;


 class Star
 {
  private int x, y, hue;
  private Random random = null;
  private Control control = null;
  private DateTime dtime;
  private State state;
  private int times, count, stops, waits;

  enum State { Waiting, Growing, Stoping, Falling }

  [DllImport("gdi32.dll")]
  public static extern void SetPixelV(IntPtr hDC, int x, int y, int clr);

  public Star(Control control, Random random)
  {
   this.control = control;
   this.random = random;
  }

  public void Reset()
  {
   int w = control.Width, wx = w/20, h = control.Height, hy = h/20;

   // count is the number of paint steps in each direction. With integer division it ranges from 3
   // (180/54) to 92 (4999/54).
   count = random.Next(180, 5000)/54;
   times = 0;
   waits = random.Next(180, 5000);
   stops = random.Next(180, 2000);

   x = random.Next(wx, w-wx);
   y = random.Next(hy, h-hy);

   dtime = Common.GetInTime(waits);
   state = State.Waiting;

   hue = random.Next(240);
  }

  public void DoPaint(IntPtr hDC)
  {
   int lum = 0;

   if( state == State.Waiting )
    {
     if( DateTime.Now < dtime ) return;
     state = State.Growing;
    }

   else if( state == State.Stoping )
    {
     if( DateTime.Now < dtime ) return;
     lum = 0xDE;
     state = State.Falling;
    }

   else if( state == State.Growing )
    {
     // Lightness climbs linearly to 0xDE. With count 4 the steps give 55, 111, 166 and then 222.
     lum = (++times) * 0xDE / count;
     if( times == count )
      {
       state = State.Stoping;
       dtime = Common.GetInTime(stops);
      }
    }

   else if( state == State.Falling )
    {
     lum = (--times) * 0xDE / count;
     if( times == 0 )
      {
       state = State.Waiting;
       dtime = Common.GetInTime(waits);
      }
    }

   SetPixelV(hDC, x, y, Colors.ColorHLSToRGB((short)hue, (short)lum, 0xF0));
  }
 }

 class TheSky : RandomBase
 {
  private Star[] stars = null;

  public TheSky(Control control) : this(control, 16)
  {
  }

  public TheSky(Control control, int count) : base(control, 54)
  {
   stars = new Star[count];

   for( int index = 0; index < count; ++index ) stars[index] = new Star(control, random);
  }

  public void Reset()
  {
   Stop();

   foreach( Star star in stars ) star.Reset();

   Start();
  }

  public override void DoPaint(Graphics grfx)
  {
   // GetHdc locks the Graphics, so every star draws through this one handle, and the handle is
   // released before anything else draws.
   IntPtr hDC = grfx.GetHdc();

   foreach( Star star in stars ) star.DoPaint(hDC);

   grfx.ReleaseHdc(hDC);
  }
 }
