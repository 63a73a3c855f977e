using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Internal.Drawing
{
	/// <summary>
	/// Paints a scroll bar onto any graphics (an image or a printed page): arrow buttons, track
	/// and a thumb placed from the value of the scroll bar.
	/// </summary>
	internal sealed class ScrollBarWrapper : IDisposable
	{
		private ScrollBar _scrollBar;

		public ScrollBarWrapper(ScrollBar scrollBar)
		{
			_scrollBar = scrollBar;
		}

		/// <summary>
		/// Paints the scroll bar with its top-left corner at the given location.
		/// </summary>
		public void Paint(Graphics g, Point location)
		{
			bool vertical = _scrollBar is VScrollBar;
			Rectangle bounds = new Rectangle(location, _scrollBar.Size);
			if (bounds.Width <= 0 || bounds.Height <= 0)
				return;
			int length = vertical ? bounds.Height : bounds.Width;
			int thickness = vertical ? bounds.Width : bounds.Height;
			int arrow = Math.Min(thickness, length / 2);

			using (Brush track = new SolidBrush(SystemColors.ScrollBar))
				g.FillRectangle(track, bounds);

			ButtonState state = _scrollBar.Enabled ? ButtonState.Normal : ButtonState.Inactive;
			Rectangle first = vertical ? new Rectangle(bounds.X, bounds.Y, thickness, arrow) : new Rectangle(bounds.X, bounds.Y, arrow, thickness);
			Rectangle last = vertical ? new Rectangle(bounds.X, bounds.Bottom - arrow, thickness, arrow) : new Rectangle(bounds.Right - arrow, bounds.Y, arrow, thickness);
			if (arrow > 0)
			{
				ControlPaint.DrawScrollButton(g, first, vertical ? ScrollButton.Up : ScrollButton.Left, state);
				ControlPaint.DrawScrollButton(g, last, vertical ? ScrollButton.Down : ScrollButton.Right, state);
			}

			int trackLength = length - 2 * arrow;
			int range = _scrollBar.Maximum - _scrollBar.Minimum + 1;
			if (!_scrollBar.Enabled || trackLength <= 0 || range <= 0)
				return;
			int thumbLength = Math.Max(Math.Min(thickness, trackLength), (int)((long)trackLength * Math.Min(_scrollBar.LargeChange, range) / range));
			int scrollable = range - _scrollBar.LargeChange;
			int offset = scrollable <= 0 ? 0 : (int)((long)(trackLength - thumbLength) * (_scrollBar.Value - _scrollBar.Minimum) / scrollable);
			Rectangle thumb = vertical
				? new Rectangle(bounds.X, bounds.Y + arrow + offset, thickness, thumbLength)
				: new Rectangle(bounds.X + arrow + offset, bounds.Y, thumbLength, thickness);
			ControlPaint.DrawButton(g, thumb, ButtonState.Normal);
		}

		/// <summary>
		/// Returns which part of the scroll bar is at the given point (relative to the scroll
		/// bar): an arrow button (small change), the track before or after the thumb (large
		/// change), or the thumb (ThumbTrack).
		/// </summary>
		public ScrollEventType HitTest(Point pt)
		{
			bool vertical = _scrollBar is VScrollBar;
			int length = vertical ? _scrollBar.Height : _scrollBar.Width;
			int thickness = vertical ? _scrollBar.Width : _scrollBar.Height;
			int arrow = Math.Min(thickness, length / 2);
			int position = vertical ? pt.Y : pt.X;
			if (position < arrow)
				return ScrollEventType.SmallDecrement;
			if (position >= length - arrow)
				return ScrollEventType.SmallIncrement;
			int trackLength = length - 2 * arrow;
			int range = _scrollBar.Maximum - _scrollBar.Minimum + 1;
			if (trackLength <= 0 || range <= 0)
				return ScrollEventType.ThumbTrack;
			int thumbLength = Math.Max(Math.Min(thickness, trackLength), (int)((long)trackLength * Math.Min(_scrollBar.LargeChange, range) / range));
			int scrollable = range - _scrollBar.LargeChange;
			int offset = scrollable <= 0 ? 0 : (int)((long)(trackLength - thumbLength) * (_scrollBar.Value - _scrollBar.Minimum) / scrollable);
			int thumbStart = arrow + offset;
			if (position < thumbStart)
				return ScrollEventType.LargeDecrement;
			if (position >= thumbStart + thumbLength)
				return ScrollEventType.LargeIncrement;
			return ScrollEventType.ThumbTrack;
		}

		/// <summary>
		/// Performs a click at the given point (relative to the scroll bar): the value moves by a
		/// small or large change toward the point, within the scrollable range. A click on the
		/// thumb does nothing.
		/// </summary>
		public void OnClick(Point pt)
		{
			int value = _scrollBar.Value;
			switch (HitTest(pt))
			{
				case ScrollEventType.SmallDecrement:
					value -= _scrollBar.SmallChange;
					break;
				case ScrollEventType.SmallIncrement:
					value += _scrollBar.SmallChange;
					break;
				case ScrollEventType.LargeDecrement:
					value -= _scrollBar.LargeChange;
					break;
				case ScrollEventType.LargeIncrement:
					value += _scrollBar.LargeChange;
					break;
				default:
					return;
			}
			int max = Math.Max(_scrollBar.Minimum, _scrollBar.Maximum - _scrollBar.LargeChange + 1);
			_scrollBar.Value = Math.Max(_scrollBar.Minimum, Math.Min(max, value));
		}

		public void Dispose()
		{
			_scrollBar = null;
		}
	}
}
