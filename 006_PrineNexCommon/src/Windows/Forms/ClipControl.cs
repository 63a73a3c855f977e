using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;
using System.Security.Permissions;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Strip that hosts the editor's child controls; when the editor is disabled or read-only it
  /// fills its own client area with the control colour before the base painting runs.
  /// </summary>
  internal class ClipControl : ContainerControl
  {
    GenericValueEditor _editor;

    internal ClipControl(GenericValueEditor editor)
    {
      _editor = editor;
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      if (!_editor.Enabled || _editor.ReadOnly)
      {
        // Paint the background of the clipping region
        pe.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
      }

      //
      // Custom Painting
      //      
      // GenericValueEditor paints in the client area and inside the dropdown
      // To help with having an idea of where this control is, we
      // add a focus rect around the control.
      if (_editor.PaintValueOnly &&
          _editor.PaintValueBox.Visible &&
          _editor.ContainsFocus)
      {
        // Add a small offset.
        Rectangle focusRect = _editor.PaintValueBox.Bounds;
        // Grow the box by one pixel on each side so the focus rectangle sits just outside the
        // painted value instead of over its edge.
        focusRect.Inflate(1, 1);

        // Paint the focus rect.
        ControlPaint.DrawFocusRectangle(pe.Graphics, focusRect, _editor.ForeColor, _editor.BackColor);
      }

      base.OnPaint(pe);
    }
  }

  /// <summary>
  /// Pair of spin buttons stacked vertically; raises UpButtonClick and DownButtonClick rather than
  /// Click so each half reports separately.
  /// </summary>
  internal class UpDownButton : Control
  {
    Button _upButton;
    Button _downButton;

    // We define our own events since we are already using the
    // painting routines from "Button".
    //
    public event EventHandler UpButtonClick;
    public event EventHandler DownButtonClick;

    internal UpDownButton()
    {
      // Not selectable and no tab stop, so focus stays on the editor that hosts the buttons.
      SetStyle(ControlStyles.Selectable, false);

      _upButton = new InternalButton(true);
      _upButton.Click += new EventHandler(UpButtonClicked);
      _downButton = new InternalButton(false);
      _downButton.Click += new EventHandler(DownButtonClicked);

      SuspendLayout();
      Controls.AddRange(new Control[] { _upButton, _downButton });

      // Laid out once here with the initial client size; SetBoundsCore and OnHandleCreated repeat
      // this whenever the size becomes final.
      LayoutSubControls();

      ResumeLayout(true);

      // We don't want a tab stop
      TabStop = false;
    }

    private void UpButtonClicked(object sender, EventArgs e)
    {
      OnUpButtonClick();
    }

    private void DownButtonClicked(object sender, EventArgs e)
    {
      OnDownButtonClick();
    }

    private void OnUpButtonClick()
    {
      if (UpButtonClick != null)
      {
        UpButtonClick(this, EventArgs.Empty);
      }
    }

    private void OnDownButtonClick()
    {
      if (DownButtonClick != null)
      {
        DownButtonClick(this, EventArgs.Empty);
      }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      LayoutSubControls();
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      base.SetBoundsCore(x, y, width, height, specified);
      LayoutSubControls();
    }

    private void LayoutSubControls()
    {
      Rectangle r = ClientRectangle;
      _upButton.SetBounds(r.X, r.Y, r.Width, r.Height / 2);
      // The lower half takes the remainder so odd heights leave no gap: a height of 21 gives 10
      // for the upper button and 11 for the lower one.
      _downButton.SetBounds(r.X, r.Y + r.Height / 2, r.Width, r.Height - r.Height / 2);
    }

    // We create this button overriding the OnClick to support
    // keyboard and mouse.
    private class InternalButton : Button
    {
      /// <summary>
      /// Button that repeats its click while the left mouse button is held, speeding up on every
      /// repeat.
      /// </summary>
      private bool _up;
      private bool _hot;
      private bool _pressed;
      private System.Windows.Forms.Timer _timer;
      private int _timerInterval = 500;

      internal InternalButton(bool up)
      {
        SetStyle(ControlStyles.Selectable, false);
        SetStyle(ControlStyles.UserPaint |
                 ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.DoubleBuffer, true);

        BackColor = SystemColors.Control;
        ForeColor = SystemColors.ControlText;

        TabStop = false;
        IsDefault = false;

        _up = up;
      }

      private void StopTimer()
      {
        if (_timer != null)
        {
          _timer.Stop();
          _timer.Dispose();
          _timer = null;
        }
      }

      private void StartTimer()
      {
        if (_timer == null)
        {
          _timer = new System.Windows.Forms.Timer();
          _timer.Tick += new EventHandler(TimerHandler);
        }

        // Each press restarts from the same initial delay, so speed-up from an earlier press does
        // not carry over.
        _timerInterval = 500;
        _timer.Interval = _timerInterval;
        _timer.Start();
      }

      /// <summary>
      /// Fires only while the button is still pressed; a tick after release just disposes the
      /// timer.
      /// </summary>
      private void TimerHandler(object sender, EventArgs e)
      {
        if (!_pressed)
        {
          StopTimer();
        }
        else
        {
          OnClick(EventArgs.Empty);

          // Each repeat shortens the delay to 70 percent, in integer maths: 500, 350, 245, 171,
          // 119 ms and so on, never below 1 ms.
          _timerInterval *= 7;
          _timerInterval /= 10;
          if (_timerInterval < 1)
          {
            _timerInterval = 1;
          }
          _timer.Interval = _timerInterval;
        }
      }

      protected override void OnMouseLeave(EventArgs arg)
      {
        base.OnMouseLeave(arg);
        _hot = false;
        Invalidate();
      }

      protected override void OnMouseEnter(EventArgs arg)
      {
        base.OnMouseEnter(arg);
        _hot = true;
        Invalidate();
      }

      protected override void OnMouseDown(MouseEventArgs arg)
      {
        base.OnMouseDown(arg);
        if (arg.Button == MouseButtons.Left)
        {
          _pressed = true;
          Invalidate();
          StartTimer();
        }
      }

      protected override void OnMouseUp(MouseEventArgs arg)
      {
        base.OnMouseUp(arg);
        if (arg.Button == MouseButtons.Left)
        {
          // The timer is stopped before _pressed is cleared, so no pending tick can fire another
          // click after release.
          StopTimer();
          _pressed = false;
          Invalidate();
        }
      }

      protected override void OnPaint(PaintEventArgs pe)
      {
        // Picks the spin element from direction, then enabled state, then pressed over hot over
        // normal.
        VisualStyleElement state = (_up) ?
            ((Enabled) ?
              (_pressed ? VisualStyleElement.Spin.Up.Pressed :
                (_hot ? VisualStyleElement.Spin.Up.Hot :
                  VisualStyleElement.Spin.Up.Normal)) :
              VisualStyleElement.Spin.Up.Disabled) :
            ((Enabled) ?
              (_pressed ? VisualStyleElement.Spin.Down.Pressed :
                (_hot ? VisualStyleElement.Spin.Down.Hot :
                  VisualStyleElement.Spin.Down.Normal)) :
              VisualStyleElement.Spin.Down.Disabled);

        // Falls back to a classic scroll button when visual styles are off or the theme lacks this
        // element.
        if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(state))
        {
          VisualStyleRenderer renderer = new VisualStyleRenderer(state);

          renderer.DrawBackground(pe.Graphics, ClientRectangle);
        }
        else
        {
          // Simulate the native look
          ControlPaint.DrawScrollButton(pe.Graphics, ClientRectangle,
              _up ? ScrollButton.Up : ScrollButton.Down,
              Enabled ?
                  (_pressed ? ButtonState.Pushed : ButtonState.Normal) :
                  ButtonState.Inactive);
        }
      }
    }
  }

  // GenericValueEditor GUI control for just painting a value
  internal class PaintValueBox : Button
  {
    private GenericValueEditor _editor;

    /// <summary>
    /// Non-selectable button that shows only the editor's painted value, with an optional frame.
    /// </summary>
    internal PaintValueBox(GenericValueEditor editor)
    {
      SetStyle(ControlStyles.Selectable, false);
      _editor = editor;
    }

    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    protected override void OnPaint(PaintEventArgs pe)
    {
      Rectangle rect = ClientRectangle;
      using (Brush brush = new SolidBrush(_editor.BackColor))
      {
        pe.Graphics.FillRectangle(brush, rect);
      }
      // Painting is delegated to the editor's UI type editor with the current value, drawn over
      // the filled background.
      _editor.Editor.PaintValue(_editor.Value, pe.Graphics, rect);

      if (_editor.PaintValueFrame)
      {
        // Width and height are reduced by one because DrawRectangle draws one pixel past the given
        // size.
        pe.Graphics.DrawRectangle(SystemPens.WindowText, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
      }
    }
  }

  // GenericValueEditor GUI control clicked to show dropdown UI
  internal class DropDownButton : Button
  {
    // True if we are displaying a dialog button instead of a
    // dropdown button.
    bool dialog;
    bool hot;
    bool pressed;

    GenericValueEditor _editor;

    /// <summary>
    /// Button that opens the editor's drop-down, or its dialog when IsDialog is set.
    /// </summary>
    public DropDownButton(GenericValueEditor editor)
    {
      _editor = editor;
      SetStyle(ControlStyles.Selectable, false);

      BackColor = SystemColors.Control;
      ForeColor = SystemColors.ControlText;

      // Sometimes, GenericValueEditors are embedded in other UI
      // controls that may want to handle certain keyboard actions
      // (such as Enter).  Since a GenericValueEditor is embedded
      // into the control, if we have a dialog button and we get
      // focus, the parent UI control will never see the Enter key.
      // Therefore, to avoid this problem, we never allow the dialog
      // button to be a tab stop.  This is the same behavior we follow
      // in framework for other UI child controls embedded.
      TabStop = false;
      IsDefault = false;
    }

    // False to make the button look like a combo box dropdown button
    // True to make the button look like a "Pressed" button
    // We don't need bold, since we don't want a default button.
    public bool IsDialog
    {
      get { return dialog; }
      set { dialog = value; Invalidate(); }
    }

    protected override void OnMouseEnter(EventArgs arg)
    {
      base.OnMouseEnter(arg);
      hot = true;
      Invalidate();
    }

    protected override void OnMouseLeave(EventArgs arg)
    {
      base.OnMouseLeave(arg);
      hot = false;
      Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs arg)
    {
      if (arg.Button == MouseButtons.Left)
      {
        pressed = true;
        Invalidate();
      }

      base.OnMouseDown(arg);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      // Invalidates the whole editor including children, so a focus rectangle drawn by the editor
      // follows the button's focus.
      _editor.Invalidate(true);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      _editor.Invalidate(true);
    }

    protected override void OnMouseUp(MouseEventArgs arg)
    {
      base.OnMouseUp(arg);
      if (arg.Button == MouseButtons.Left)
      {
        pressed = false;
        Invalidate();
      }
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      base.SetBoundsCore(x, y, width, height, specified);
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      Graphics g = pe.Graphics;
      Rectangle cr = ClientRectangle;

      // Dialog mode uses push-button elements, otherwise combo-box drop-down button elements; the
      // state order is the same as in the spin buttons.
      VisualStyleElement state = (dialog) ?
          ((Enabled) ?
            (pressed ? VisualStyleElement.Button.PushButton.Pressed :
              (hot ? VisualStyleElement.Button.PushButton.Hot :
                VisualStyleElement.Button.PushButton.Normal)) :
            VisualStyleElement.Button.PushButton.Disabled) :
          ((Enabled) ?
            (pressed ? VisualStyleElement.ComboBox.DropDownButton.Pressed :
              (hot ? VisualStyleElement.ComboBox.DropDownButton.Hot :
                VisualStyleElement.ComboBox.DropDownButton.Normal)) :
            VisualStyleElement.ComboBox.DropDownButton.Disabled);

      if (Application.RenderWithVisualStyles && VisualStyleRenderer.IsElementDefined(state))
      {
        VisualStyleRenderer renderer = new VisualStyleRenderer(state);

        // The parent background is drawn first so transparent corners of themed elements show the
        // editor behind them.
        renderer.DrawParentBackground(g, cr, this);
        renderer.DrawBackground(g, cr);

        if (dialog)
        {
          // Paint the three dots of the dialog button ourselves.
          // get the bounds
          int x = cr.X + cr.Width / 2 - 5;
          int y = cr.Bottom - 5;
          using (Brush brush = new SolidBrush(Enabled ? SystemColors.ControlText : SystemColors.GrayText))
          {
            g.FillRectangle(brush, x, y, 2, 2);
            g.FillRectangle(brush, x + 4, y, 2, 2);
            g.FillRectangle(brush, x + 8, y, 2, 2);
          }
        }
      }
      else if (dialog)
      {
        base.OnPaint(pe);
        // get the bounds
        int x = cr.X + cr.Width / 2 - 5;
        int y = cr.Bottom - 5;
        using (Brush brush = new SolidBrush(Enabled ? SystemColors.ControlText : SystemColors.GrayText))
        {
          g.FillRectangle(brush, x, y, 2, 2);
          g.FillRectangle(brush, x + 4, y, 2, 2);
          g.FillRectangle(brush, x + 8, y, 2, 2);
        }
      }
      else
      {

        // Simulate the native dropdown button appearance

        ControlPaint.DrawComboButton(g, ClientRectangle,
            Enabled ?
                (pressed ? ButtonState.Pushed : ButtonState.Normal) :
                ButtonState.Inactive);
      }
    }
  }

  /// <summary>
  /// Owner-drawn list used inside the drop-down; borders come from the drop-down host, so the
  /// window's own border styles are removed.
  /// </summary>
  internal class DropListBox : ListBox
  {
    private const int WS_BORDER = 0x00800000;
    private const int WS_EX_CLIENTEDGE = 0x00000200;

    GenericValueEditor _editor;

    public DropListBox(GenericValueEditor control)
    {
      IntegralHeight = false;
      _editor = control;
      DrawMode = DrawMode.OwnerDrawVariable;
    }

    // Draw our list items
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      e.DrawBackground();
      // The background is still drawn for an invalid index, such as an empty list with focus, so
      // the area never keeps stale pixels.
      if (e.Index < 0 || e.Index >= Items.Count)
      {
        return;
      }

      bool rtl = (RightToLeft == RightToLeft.Yes);

      object val = Items[e.Index];
      Rectangle itemRect = e.Bounds;

      // Paint the values if we have that support
      if (_editor._paintValueSupported)
      {
        Pen pen = new Pen(ForeColor);
        try
        {
          Rectangle paintRect = e.Bounds;
          paintRect.Height -= 1;
          if (_editor.PaintValueOnly)
          {
            // Paint in the whole item bounds
            paintRect.X += 2;
            paintRect.Width -= 5;
          }
          else
          {
            // If we aren't PaintValueOnly, we need to draw strings in the
            // dropped down list ok item.
            paintRect.Width = 20;


            if (rtl == false)
            {
              paintRect.X += 2;
              itemRect.X += 22;
              itemRect.Width -= 22;
            }
            else
            {
              paintRect.X = itemRect.Width - 2 - paintRect.Width;
              itemRect.Width -= 22;
            }
          }

          // Paint the item
          _editor.Editor.PaintValue(val, e.Graphics, paintRect);

          // Draw the border of the item
          if (_editor.PaintValueFrame)
          {
            e.Graphics.DrawRectangle(pen, paintRect);
          }
        }
        finally
        {
          pen.Dispose();
        }
      }

      // If it's PaintValueOnly and supports painting values, we don't
      // need to draw the text values.
      if (!_editor.PaintValueOnly || !_editor._paintValueSupported)
      {
        TextFormatFlags flags;
        if (rtl)
        {
          flags = TextFormatFlags.Right | TextFormatFlags.RightToLeft;
        }
        else
        {
          flags = TextFormatFlags.Default;
        }
        TextRenderer.DrawText
          (e.Graphics, _editor.GetValueAsText(val), Font, itemRect, e.ForeColor, flags);
      }
    }

    // We need to make the item height just a touch bigger to look pretty
    protected override void OnMeasureItem(MeasureItemEventArgs e)
    {
      // One extra pixel leaves room for the value frame, drawn one pixel outside the paint
      // rectangle that was reduced by one.
      e.ItemHeight += 1;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        cp.Style &= ~WS_BORDER;
        cp.ExStyle &= ~WS_EX_CLIENTEDGE;
        return cp;
      }
    }
  }

  /// <summary>
  /// Designer for GenericValueEditor that takes away left-edge sizing when AutoSize is on.
  /// </summary>
  internal class GenericValueEditorDesigner : System.Windows.Forms.Design.ControlDesigner
  {
    // Do not allow sizing from the left if we auto-size
    //
    public override System.Windows.Forms.Design.SelectionRules SelectionRules
    {
      get
      {
        if (((GenericValueEditor)Control).AutoSize)
        {
          return base.SelectionRules & ~System.Windows.Forms.Design.SelectionRules.LeftSizeable;
        }

        return base.SelectionRules;
      }
    }
  }
}
