/*
 * Tooltip controller that builds one super tooltip from titles and items, in the order they are
 * added, and attaches it to controls. The SuperToolTip is created on first use, so every AddItem,
 * AddTitle and SetSuperTip call on one controller works on that same object.
 */
using DevExpress.Utils;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
	using System.ComponentModel;
	using System.Drawing;

	[ToolboxBitmap(typeof(IQToolTipController))]
	public class IQToolTipController : ToolTipController
	{

		#region Fields

		private SuperToolTip _superToolTip;

		private IContainer components;

		protected SuperToolTip SuperToolTip
		{
			get
			{
				if (_superToolTip == null)
				{
					_superToolTip = new SuperToolTip();
				}
				return _superToolTip;
			}
		}

		#endregion

		#region Constructor

		public IQToolTipController()
		{
			InitializeComponent();
		}

		#endregion

		#region public Methods

		public void AddItem(string text)
		{
			ToolTipItem tti = new ToolTipItem();
			tti.Appearance.Options.UseImage = true;
			tti.LeftIndent = 6;
			tti.Text = text;
			SuperToolTip.Items.Add(tti);
		}

		public void AddTitle(string text)
		{
			ToolTipTitleItem ttti = new ToolTipTitleItem();
			ttti.Text = text;
			SuperToolTip.Items.Add(ttti);
		}

		public void SetSuperTip(Control control)
		{
			SetSuperTip(control, SuperToolTip);
		}
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The 500 ms initial delay and the SuperTip type apply to every tip shown by this
		/// controller.
		/// </summary>
		private void InitializeComponent()
		{
			InitialDelay = 500;
			ToolTipType = ToolTipType.SuperTip;
		}
		#endregion
	}
}
