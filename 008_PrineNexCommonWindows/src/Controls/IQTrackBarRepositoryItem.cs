/*
 * Repository item, view info and painter that register and draw the snapshot track bar under the
 * editor type name IQSnapshotTrackBar. The static constructor adds an EditorClassInfo that ties
 * this name to IQTrackBar, this repository item, IQTrackBarViewInfo and one shared
 * IQTrackBarPainter instance. The view info turns off the focus rectangle and supplies a custom
 * track painter. DrawContent in the painter then uses it to draw the track across the whole
 * content bounds.
 */
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Windows.Controls
{
	using System.Reflection;

	/// <summary>
	/// To use editorTypeName in the xml file.
	/// </summary>
	internal class IQRepositoryItemTrackBar : RepositoryItemTrackBar
	{
		/// <summary>
		/// Registers the trackbar, with editorTypeName as unique identifier to be used in the xml layout.
		/// </summary>
		internal const string _editorTypeName = "IQSnapshotTrackBar";

		static IQRepositoryItemTrackBar()
		{
			EditorRegistrationInfo.Default.Editors.Add(
				new EditorClassInfo(_editorTypeName,
					typeof(IQTrackBar),
					typeof(IQRepositoryItemTrackBar),
					typeof(IQTrackBarViewInfo),
					new IQTrackBarPainter(),
					true,
					null));
		}

		public override string EditorTypeName
		{
			get
			{
				return _editorTypeName;
			}
		}

		protected internal new BaseEditViewInfo CreateViewInfo()
		{
			return new IQTrackBarViewInfo(this);
		}

	}

	public class IQTrackBarViewInfo : TrackBarViewInfo
	{
		IQTrackBarObjectPainter _trackPainter;

		public IQTrackBarViewInfo(RepositoryItem item)
			: base(item)
		{
		}

		public override bool DrawFocusRect
		{
			get
			{
				return false;
			}
		}

		internal new IQTrackBarObjectPainter TrackPainter
		{
			get
			{
				if (this._trackPainter == null)
				{
					// Reads the base track painter's private provider field through reflection to
					// reuse its skin provider; the custom painter is built once and cached.
					ISkinProvider p = base.TrackPainter.GetType().GetField("provider", BusinessObjectBindingFlags.InstanceFields).GetValue(base.TrackPainter) as ISkinProvider;
					this._trackPainter = new IQTrackBarObjectPainter(p);
				}
				return this._trackPainter;
			}
		}
	}

	internal class IQTrackBarPainter : TrackBarPainter
	{
		protected override void DrawContent(ControlGraphicsInfoArgs info)
		{
			// info.ViewInfo must be an IQTrackBarViewInfo. The track gets the full content bounds
			// and the view's current state before it is drawn.
			IQTrackBarViewInfo vi = info.ViewInfo as IQTrackBarViewInfo;
			vi.TrackInfo.Bounds = info.Bounds;
			vi.TrackInfo.State = vi.TrackInfo.ViewInfo.State;
			DevExpress.Utils.Drawing.ObjectPainter.DrawObject(info.Cache, vi.TrackPainter, vi.TrackInfo);
		}

		/// <summary>
		/// Returning true draws the border after the content.
		/// </summary>
		protected override bool IsDrawBorderLast(ControlGraphicsInfoArgs info)
		{
			return true;
		}
	}
}
