using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace PrineNex.Common.Internal
{
	/// <summary>
	/// A window or screen rectangle as the Windows API passes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public RECT(Rectangle rect)
		{
			left = rect.Left;
			top = rect.Top;
			right = rect.Right;
			bottom = rect.Bottom;
		}
	}

	/// <summary>
	/// The device capabilities read with GetDeviceCaps.
	/// </summary>
	internal enum DeviceCaps
	{
		HORZSIZE = 4,
		VERTSIZE = 6,
		HORZRES = 8,
		VERTRES = 10,
		PHYSICALOFFSETX = 112,
		PHYSICALOFFSETY = 113
	}

	/// <summary>
	/// The Windows API functions and constants the controls call.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static class UnsafeNativeMethods
	{
		public const int WM_CANCELMODE = 0x001F;
		public const int WM_NCPAINT = 0x0085;
		public const int WM_CONTEXTMENU = 0x007B;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONDBLCLK = 0x0203;
		public const int WS_BORDER = 0x00800000;
		public const int WS_EX_CLIENTEDGE = 0x00000200;
		public const int CS_DROPSHADOW = 0x00020000;
		public const int SW_SHOWNA = 8;
		public const int GWL_HWNDPARENT = -8;

		[DllImport("user32.dll")]
		public static extern bool ScrollWindow(IntPtr hWnd, int xAmount, int yAmount, ref RECT rectScrollRegion, ref RECT rectClip);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll")]
		public static extern bool SystemParametersInfo(int action, int param, ref IntPtr value, int winIni);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int command);

		[DllImport("user32.dll")]
		public static extern IntPtr SetWindowLong(HandleRef hWnd, int index, HandleRef newValue);

		[DllImport("user32.dll")]
		public static extern IntPtr GetCapture();

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern int MsgWaitForMultipleObjects(int count, int handles, bool waitAll, int milliseconds, int wakeMask);

		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(IntPtr hDC, int index);

		/// <summary>
		/// Returns the working area of the screen holding the given point.
		/// </summary>
		public static Rectangle GetWorkingArea(Point point)
		{
			return Screen.FromPoint(point).WorkingArea;
		}
	}
}
