using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Time grid are use to display a grid on a time control.
	/// This grid is painted behind the bars and the lines.
	/// </summary>
	[
	TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340"),
	DesignTimeVisible(false),
	ToolboxItem(false)
	]
	public abstract class TimeGrid : Component 
	{
		private bool _visible = true;
		private TimeControl _timeControl;
		private bool _showOnTop = false;
		private object _dataContext;
		/// <summary>
		/// Off by default; only grids that take account of DataContext use it.
		/// </summary>
		private bool _useDataContext;
		/// <summary>
		/// Paints the grid using data in the time control.
		/// </summary>
		/// <param name="g">graphics object in which draws.</param>
		/// <param name="rect">rectangle area to be painted.</param>
		protected internal abstract void Paint ( Graphics g, RectangleF rect );

        /// <summary>
        /// Occurs when the grid changes.
        /// </summary>
        [Description("Occurs when the grid changes.")]
        public event EventHandler TimeGridChanged;
		/// <summary>
		/// Indicating whether the grid should be paint using its data context.
		/// </summary>
		[Category("Appearance"),Description("Indicating whether the grid should be painted using its data context."),DefaultValue(false)]
		public bool UseDataContext
		{
			get
			{
				return _useDataContext;
			}
			set
			{
				if ( value != _useDataContext )
				{
					_useDataContext = value;
					OnTimeGridChanged( EventArgs.Empty );
				}
			}
		}
		/// <summary>
		/// Gets the user data context in which the grid is used to be painted.
		/// </summary>
		[Browsable(false)]
		public object DataContext
		{
			get
			{
				return _dataContext;
			}
		}
		/// <summary>
		/// Changing the data context raises no change event and does not repaint.
		/// </summary>
		internal virtual void SetDataContext( object dataContext )
		{
			_dataContext = dataContext;
		}
		/// <summary>
		/// Gets the time control that paint this grid.
		/// </summary>
		[Browsable(false)]
		public TimeControl TimeControl
		{
			get
			{
				return _timeControl;
			}
		}
		/// <summary>
		/// Set by the owning time control; the grid is not told to repaint here.
		/// </summary>
		internal void SetTimeControl( TimeControl control )
		{
			_timeControl = control;
		}
		/// <summary>
		/// Indicating whether the grid should be paint.
		/// </summary>
		[Category("Appearance"),Description("Indicating whether the grid should be painted."),DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				if ( value != _visible )
				{
					_visible = value;
					OnTimeGridChanged( EventArgs.Empty );
				}
			}
		}
		/// <summary>
		/// Indicating whether the grid should be a front grid.
		/// </summary>
		[Category("Appearance"),Description("Indicating whether the grid should be a front grid."),DefaultValue(false)]
		public bool ShowOnTop
		{
			get
			{
				return _showOnTop;
			}
			set
			{
				if ( value != _showOnTop )
				{
					_showOnTop = value;
					OnTimeGridChanged( EventArgs.Empty );
				}
			}
		}
		/// <summary>
		/// Returns true if the reference time control is drawing in right to left culture info.
		/// </summary>
		protected bool RightToLeft
		{
			get
			{
				if ( _timeControl == null )
				{
					return false;
				}
				// With no owning control, layout defaults to left to right.
				return _timeControl.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
			}
		}
		/// <summary>
		/// Converts a <see cref="DateTime"/> instance to pixel offset measured from the left edge (in left-aligned cultures) or from the right edge (in right-aligned cultures).
		/// </summary>
		/// <param name="time">The time to convert.</param>
		/// <returns>The time as a horizontal location (in screen coordinates).</returns>
		internal double GetLocation( DateTime time )
		{
			if ( _timeControl == null )
			{
				// -1 stands for "no location" when the grid is not attached to a time control.
				return -1;
			}
			return _timeControl.GetLocation( time );
		}

        /// <summary>
        /// Raises the <see cref="TimeGridChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
        protected virtual void OnTimeGridChanged(EventArgs e)
        {
            // The owning control is notified before the public event fires.
            if (this.TimeControl != null)
            {
                this.TimeControl.TimeGridChanged(this);
            }
            if (TimeGridChanged != null)
            {
                TimeGridChanged(this, e);
            }
        }
    }
}
