using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
	using System.Reflection;

	/// <summary>
	/// IQTractBar is a DevExpress TrackBar that provides basic IQ-Skinning to turn into a trackbar with snapshot
	/// labels. Data of type BusinessObject could be used to bind a list of snapshots to the trackbar.
	/// Click events of the snapshot labels are provided.
	/// </summary>
	internal class IQTrackBar : TrackBarControl
	{
		#region Registration

		/// <summary>
		/// Registers the trackbar, with editorTypeName as unique identifier to be used in the xml layout.
		/// </summary>
		internal const string _editorTypeName = "IQSnapshotTrackBar";

		/// <summary>
		/// Registers the editor type name with DevExpress so XML layouts can create this trackbar.
		/// The repository item registers under the same name.
		/// </summary>
		static IQTrackBar()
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
		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Sets handler delegates.
		/// </summary>
		public IQTrackBar()
			: base()
		{
			// Any change to the label collection drops the cached buttons so they are rebuilt.
			this.Properties.Labels.CollectionChanged +=
				new CollectionChangeEventHandler(Labels_CollectionChanged);

			this.ValueChanged += IQTrackBar_ValueChanged;

			this.Properties.ShowValueToolTip = true;
			this.BeforeShowValueToolTip += IQTrackBar_BeforeShowValueToolTip;

		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_currentView = null;
		}
		#endregion

		#region Events

		internal delegate void SnapshotButtonHanlder(object sender, BusinessObject snapshot);

		internal event SnapshotButtonHanlder SnapshotButtonHovered;

		internal event SnapshotButtonHanlder SnapshotButtonLeave;

		internal event SnapshotButtonHanlder SnapshotButtonClick;

		internal delegate void SnapshotSelectedHanlder(object sender, BusinessObject snapshot);

		internal event SnapshotSelectedHanlder SnapshotSelected;
		#endregion

		#region Fields

		private List<IQFlatButton> _labels;
		#endregion

		#region Properties

		/// <summary>
		/// Returns/changes the businessObject, relating to the selected TrackBar value.
		/// </summary>
		public object SelectedValue
		{
			get
			{
				// Value indexes into DataSource. The maximum position equals Count, which lies
				// past the list and stands for "Current", so it yields null.
				if (Value > -1)
				{
					IList source = this.DataSource as IList;
					if (source != null && Value > -1 && source.Count > Value)
					{
						return source[Value];
					}
				}
				return null;
			}
			set
			{
				// Null selects the maximum ("Current"). An object that is not in the list leaves
				// Value unchanged.
				if (value == null)
				{
					this.Value = this.Properties.Maximum;
				}
				else
				{
					IList source = this.DataSource as IList;
					if (source != null && source.Contains(value))
					{
						this.Value = source.IndexOf(value);
					}
				}
			}
		}

		/// <summary>
		/// Member used to query a tooltip of a snapshot BusinessObject.
		/// </summary>
		public string ToolTipMember { get; set; }

		[Category("Data")]
		public object DataSource { get; set; }

		/// <summary>
		/// Editorname of the trackbar.
		/// </summary>
		public override string EditorTypeName
		{
			get { return _editorTypeName; }
		}

		/// <summary>
		/// Dynamic labels for the snapshots.
		/// </summary>
		internal List<IQFlatButton> Labels
		{
			// Buttons are built lazily from the label collection. When Maximum is 0, the single
			// label at position 0 is skipped.
			get
			{
				if (_labels == null)
				{
					_labels = new List<IQFlatButton>();
					foreach (TrackBarLabel tbl in this.Properties.Labels)
					{
						if (this.Properties.Maximum == 0 && tbl.Value == this.Properties.Maximum)
						{
							continue;
						}
						var btn = new IQFlatButton();

						// associat tracklabel
						btn.Tag = tbl;
						btn.Text = tbl.Label;
						btn.Size = btn.CalcBestSize();

						btn.Click += labelButton_Click;
						btn.MouseHover += labelButton_MouseHover;
						btn.MouseLeave += labelButton_MouseLeave;
						btn.Click += labelButton_Click;

						_labels.Add(btn);
					}
				}
				return _labels;
			}
		}
		#endregion

		#region Public
		/// <summary>
		/// Turns the attached IQView current view into a trackbar view if not already done.
		/// Binds businessObjects to trackbar.
		/// </summary>
		/// <param name="businessObjects">List of snapshot businessobjects.</param>
		/// <param name="labelMember">BusinessObject property member for label.</param>
		public void DataBind<T>(BusinessObjectList<T> businessObjects, string labelMember) where T : BusinessObject
		{
			// An empty labelMember leaves the trackbar untouched.
			if (String.IsNullOrEmpty(labelMember))
			{
				return;
			}

			this.Properties.Labels.Clear();

			// Set trackbar range
			this.Properties.Minimum = 0;
			// Maximum is Count, one past the last list index, and is reserved for the "Current"
			// label. Selection starts there.
			this.Properties.Maximum = businessObjects.Count;
			// The value change raised here still sees the previous DataSource, because DataSource
			// is only assigned at the end.
			this.Value = businessObjects.Count;

			// Determine search label property
			PropertyInfo labelProperty =
				typeof(T).GetProperty(labelMember, BusinessObjectBindingFlags.InstanceProperties);
		
			// Loop through all mails and dynamically create labels
			for (int cnt = 0; cnt < businessObjects.Count; cnt++)
			{
				// Each label value must be a non-null string. Labels longer than 60 characters are
				// cut and get "...", e.g. 75 characters become 63.
				string label = labelProperty.GetValue(businessObjects[cnt],null) as string;

				label = (label.Length > 60 ? label.Substring(0, 60) + "..." : label);
				
				TrackBarLabel tgLabel = new TrackBarLabel(label, cnt, true);
				this.Properties.Labels.Add(tgLabel);
			}

			// Add 'Current' label = trackbar maximum
			TrackBarLabel tgCurr = new TrackBarLabel(this.CurrentView.ResourceManager.GetString("SNAPSHOT_CURRENT"), businessObjects.Count, true);
			this.Properties.Labels.Add(tgCurr);

			this.DataSource = businessObjects;
		}
		#endregion

		#region Mouse Position Handler

		private void Labels_CollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			// Clears the cached buttons and removes the child controls.
			_labels = null;
			this.Controls.Clear();
		}

		private void labelButton_MouseLeave(object sender, EventArgs e) 
		{
			if (SnapshotButtonLeave != null)
			{
				BusinessObject snapshot = GetSnapshotFromButton(sender);
				if (snapshot != null)
				{
					SnapshotButtonLeave(sender, snapshot);
				}
			}
		}

		private void labelButton_MouseHover(object sender, EventArgs e)
		{
			if (SnapshotButtonHovered != null)
			{
				BusinessObject snapshot = GetSnapshotFromButton(sender);
				if (snapshot != null)
				{
					SnapshotButtonHovered(sender, snapshot);
				}
			}
		}

		private void labelButton_Click(object sender, EventArgs e)
		{
			BusinessObject snapshot = GetSnapshotFromButton(sender);
			SetSelectedBusinessObject(snapshot);
		}

		/// <summary>
		/// The button's TrackBarLabel value is the list index. The "Current" label, at index Count,
		/// maps to null.
		/// </summary>
		private BusinessObject GetSnapshotFromButton(object sender)
		{
			IQFlatButton btn = sender as IQFlatButton;
			TrackBarLabel tg = btn != null ? btn.Tag as TrackBarLabel : null;
			var val = tg != null ? tg.Value : -1;
			if (val > -1)
			{
				IList source = this.DataSource as IList;
				if (source != null && source.Count > val)
				{
					return source[val] as BusinessObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Button positions match list indexes because each label's value is its list index.
		/// </summary>
		private IQFlatButton GetButtonFromSnapshot(BusinessObject snapshot)
		{
			IList source = this.DataSource as IList;
			if (source != null && source.Contains(snapshot))
			{
				var index = source.IndexOf(snapshot);
				if (index > -1 && Labels.Count > index)
				{
					return Labels[index];
				}
			}
			return null;
		}

		/// <summary>
		/// The trackbar value has changed, i.e. selected snapshot was changed.
		/// </summary>
		private void IQTrackBar_ValueChanged(object sender, EventArgs e)
		{
			if (SnapshotSelected != null)
			{
				BusinessObject snapshot = this.SelectedValue as BusinessObject;
				SnapshotSelected(sender, snapshot);
			}
		}

		/// <summary>
		/// Handles the settong of the tooltip for the trackbar 
		/// (= the value of the ToolTipMemberProperty in the selected businessobject).
		/// </summary>
		private void IQTrackBar_BeforeShowValueToolTip(object sender, DevExpress.XtraEditors.TrackBarValueToolTipEventArgs e)
		{
			if (String.IsNullOrEmpty(ToolTipMember))
			{
				return;
			}

			// If the current selected businessobject contains the ToolTipMember property, the tooltip for this property is return
			// The return value here overrides the default tooltip = snapshot-lable
			// If the businessobject is null or does not contain ToolTipMember, a basic tooltip-box will be displayed
			// The following cancel code disables the snapshot-label display.
			var sbo = this.SelectedValue;
			if (sbo != null)
			{
				var pi = sbo.GetType().GetProperty(ToolTipMember);
				if (pi != null)
				{
					var val = pi.GetValue(sbo, null);
					if (val != null)
					{
						e.ShowArgs.Title = e.ShowArgs.ToolTip;
						e.ShowArgs.ToolTip = val.ToString();
						return;
					}
				}
			}
			e.Cancel = true;
		}

		internal void SetSelectedBusinessObject(BusinessObject businessObject)
		{
			SelectedValue = businessObject;
		}

		internal void HighlightButton(BusinessObject snapshot)
		{
			IQFlatButton button = GetButtonFromSnapshot(snapshot);
		}

		#endregion
		
		[Bindable(false)]
		[Browsable(false)]
		public IQView CurrentView
		{
			get
			{
				if (this._currentView == null)
				{
					if (this.FindForm() is IQView form)
					{
						this._currentView = form.CurrentView;
					}
				}
				return this._currentView;
			}
		}

		/// <summary>
		/// Locking disables the whole control, including the label buttons.
		/// </summary>
		public void Lock()
		{
			Enabled = false;
		}

		public void Unlock()
		{
			Enabled = true;
		}

		private IQView _currentView;
		
	}
}
