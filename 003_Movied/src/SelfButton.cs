/*
 * Base for owner-drawn button controls: subclasses draw through PaintContent, while this class
 * keeps hover and left-button press in mouseOver and mouseDown for that drawing to use. Each state
 * change happens only while Enabled and is followed by an immediate repaint. The constructor turns
 * on user painting, double buffering and transparent back colors, shows a hand cursor and keeps
 * the control out of the tab order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


// Processus

abstract class SelfButton : UserControl
{
    // Fields

    protected bool mouseDown ;
    protected bool mouseOver ;
    
    // Constructors

    public SelfButton ()
    {
        TabStop = false ;
        Cursor = Cursors.Hand ;
        SetStyle (ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                  | ControlStyles.SupportsTransparentBackColor
                  | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
                  true) ;
    }
    
    // Events

    protected override void OnMouseEnter (EventArgs ea)
    {
        // A disabled button ignores hover, so it keeps its last drawn state.
        if (Enabled)
        {
            mouseOver = true ;
            InvalidateRefresh () ;
        }

        base.OnMouseEnter (ea) ;
    }

    protected override void OnMouseLeave (EventArgs ea)
    {
        if (Enabled)
        {
            mouseOver = false ;
            InvalidateRefresh () ;
        }

        base.OnMouseLeave (ea) ;
    }

    protected override void OnMouseDown (MouseEventArgs ea)
    {
        // Only the left button sets the pressed state; other buttons still reach the base handler.
        if (Enabled && ea.Button == MouseButtons.Left)
        {
            mouseDown = true ;
            InvalidateRefresh () ;
        }

        base.OnMouseDown (ea) ;
    }

    protected override void OnMouseUp (MouseEventArgs ea)
    {
        if (Enabled && ea.Button == MouseButtons.Left)
        {
            mouseDown = false ;
            InvalidateRefresh () ;
        }

        base.OnMouseUp (ea) ;
    }

    protected override void OnPaint (PaintEventArgs pea)
    {
        // Make sure !
        OnPaintBackground (pea) ;

        PaintAll (pea.Graphics) ;
    }

    // InvalidateRefresh

    protected void InvalidateRefresh ()
    {
        Invalidate () ;
        // Refresh redraws at once, so the new state shows before the mouse handler returns.
        Refresh () ;
    }

    // PaintContent

    protected abstract void PaintContent (Graphics grfx) ;

    protected void PaintAll (Graphics grfx)
    {
        PaintContent (grfx) ;
    }
} 
