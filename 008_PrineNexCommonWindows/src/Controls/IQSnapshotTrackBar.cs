/*
 * Wraps a snapshot track bar and a name box with a camera button into one control. Events from the
 * inner track bar are passed on through this control's own events with the original sender, so
 * forms subscribe here only. Typing a name enables the button, and a click or the Return key
 * raises SnapshotCreated with the typed name and then empties the box. DataBind fills the track
 * bar and caps the name length from the label column's metadata, while Lock and Unlock only toggle
 * the name box.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Windows.Views;

#endregion

namespace PrineNex.Common.Windows.Controls
{
  public class IQSnapshotTrackBar : UserControl
  {
    #region Delegates

    public delegate void SnapshotCreatedHandler(object sender, string snapshotName);

    public delegate void SnapshotActionHandler(object sender, BusinessObject snapshot);

    #endregion Delegates

    #region Public Events

    public event SnapshotCreatedHandler SnapshotCreated;

    public event SnapshotActionHandler SnapshotButtonHovered;

    public event SnapshotActionHandler SnapshotButtonLeave;

    public event SnapshotActionHandler SnapshotButtonClick;

    public event SnapshotActionHandler SnapshotSelected;

    #endregion Public Events

    #region Fields

    private IQView _currentView;

    private IContainer components;

    private IQTrackBar tbSnapshots;

    private IQTableLayoutPanel tableLayoutPanel1;

    private IQTableLayoutPanel tableLayoutPanel2;

    private IQButton btnSnapshot;

    private IQTextBox txtSnapshotName;

    private IQPanel panel1;

    #endregion Fields

    #region Constructors

    public IQSnapshotTrackBar()
    {
      InitializeComponent();
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Name of the business object property shown as each track bar label; DataBind also looks up
    /// this property's column size to limit the name box.
    /// </summary>
    [Category("Data")]
    public string LabelMember { get; set; }

    /// <summary>
    /// Handed to the track bar only in OnLoad, so a value set after the control has loaded does not
    /// reach it.
    /// </summary>
    [Category("Data")]
    public string ToolTipMember { get; set; }

    #endregion Public Properties

    #region Protected Methods

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // The inner handlers are attached here on load rather than in the constructor, and the
      // button starts disabled until TextChanged sees real text.
      tbSnapshots.Properties.ShowLabels = true;
      btnSnapshot.Enabled = false;
      tbSnapshots.SnapshotButtonHovered += tbSnapshots_SnapshotButtonHovered;
      tbSnapshots.SnapshotButtonLeave += tbSnapshots_SnapshotButtonLeave;
      tbSnapshots.SnapshotButtonClick += tbSnapshots_SnapshotButtonClick;
      tbSnapshots.SnapshotSelected += tbSnapshots_SnapshotSelected;
      tbSnapshots.ToolTipMember = ToolTipMember;

      // CurrentView is null when the hosting form is not an IQView, and then the hint text is left
      // unset.
      if (CurrentView != null)
      {
        txtSnapshotName.HintText = CurrentView.ResourceManager.GetString("SNAPSHOT_DEFAULT_NAME");
      }
    }

    #endregion Protected Methods

    #region Public Methods

    public void DataBind<T>(BusinessObjectList<T> businessObjects)
      where T : BusinessObject
    {
      // LabelMember must be set before this call, since it selects both the label property and the
      // metadata looked up below.
      tbSnapshots.DataBind(businessObjects, LabelMember);

      // When T has no property with that name, or its ColumnInfo size is zero or less, MaxLength
      // keeps its previous value (0 from the designer). For example, a label column with Size 40
      // limits new snapshot names to 40 characters.
      var propertyInfo = new BusinessObjectMetaData(typeof(T)).PropertyInfos.Find(x => x.Name == LabelMember);
      if (propertyInfo != null)
      {
        var columnInfoAttribute = Attribute.GetCustomAttribute(propertyInfo, typeof(ColumnInfoAttribute)) as ColumnInfoAttribute;
        if (columnInfoAttribute != null && columnInfoAttribute.Size > 0)
        {
          txtSnapshotName.MaxLength = columnInfoAttribute.Size;
        }
      }
    }

    #endregion Public Methods

    #region Private Methods

    private void btnSnapshot_Click(object sender, EventArgs e)
    {
      OnCreateSnapshot(sender);
    }

    private void tbSnapshots_SnapshotButtonClick(object sender, BusinessObject snapshot)
    {
      OnSnapshotButtonClick(sender, snapshot);
    }

    private void tbSnapshots_SnapshotButtonLeave(object sender, BusinessObject snapshot)
    {
      OnSnapshotButtonLeave(sender, snapshot);
    }

    private void tbSnapshots_SnapshotButtonHovered(object sender, BusinessObject snapshot)
    {
      OnSnapshotButtonHovered(sender, snapshot);
    }

    private void OnSnapshotButtonClick(object sender, BusinessObject snapshot)
    {
      if (SnapshotButtonClick != null)
      {
        SnapshotButtonClick(sender, snapshot);
      }
    }

    protected virtual void OnSnapshotButtonLeave(object sender, BusinessObject snapshot)
    {
      if (SnapshotButtonLeave != null)
      {
        SnapshotButtonLeave(sender, snapshot);
      }
    }

    protected virtual void OnSnapshotButtonHovered(object sender, BusinessObject snapshot)
    {
      if (SnapshotButtonHovered != null)
      {
        SnapshotButtonHovered(sender, snapshot);
      }
    }

    /// <summary>
    /// Clearing the text afterwards fires TextChanged, which disables the button again until a new
    /// name is typed.
    /// </summary>
    protected virtual void OnCreateSnapshot(object sender)
    {
      if (SnapshotCreated != null)
      {
        SnapshotCreated(sender, txtSnapshotName.Text);
      }
      txtSnapshotName.Text = string.Empty;
    }

    private void txtSnapshotName_TextChanged(object sender, EventArgs e)
    {
      // In hint mode the box shows the hint text, so it counts as empty and the button is enabled
      // only for text the user typed.
      btnSnapshot.Enabled = !string.IsNullOrEmpty(txtSnapshotName.Text) && !txtSnapshotName.HintMode;
    }

    private void txtSnapshotName_KeyDown(object sender, KeyEventArgs e)
    {
      // KeyData includes modifiers, so only a plain Return matches, not Shift+Return; passing the
      // button as sender gives subscribers the same sender as a real click.
      if (e.KeyData == Keys.Return && btnSnapshot.Enabled)
      {
        OnCreateSnapshot(btnSnapshot);
      }
    }


    private void tbSnapshots_SnapshotSelected(object sender, BusinessObject snapshot)
    {
      if (SnapshotSelected != null)
      {
        SnapshotSelected(sender, snapshot);
      }
    }

    #endregion Private Methods

    #region Public Methods

    public void SetSelectedBusinessObject(BusinessObject businessObject)
    {
      tbSnapshots.SetSelectedBusinessObject(businessObject);
    }

    /// <summary>
    /// Highlights the button with the business object.
    /// </summary>
    /// <param name="snapshot">The snapshot.</param>
    public void HighlightSnapshot(BusinessObject snapshot)
    {
      tbSnapshots.HighlightButton(snapshot);
    }

    #endregion Public Methods

    #region Current View

    /// <summary>
    /// Resolved lazily from the hosting form and cached once found; while no IQView form is found
    /// it returns null and the lookup is repeated on the next read.
    /// </summary>
    [Bindable(false)]
    [Browsable(false)]
    public IQView CurrentView
    {
      get
      {
        if (_currentView == null)
        {
          var view = FindForm() as IQView;
          if (view != null)
          {
            _currentView = view.CurrentView;
          }
        }

        return _currentView;
      }
    }

    #endregion Current View
    #region Lock

    public void Lock()
    {
      txtSnapshotName.Enabled = false;
    }

    public void Unlock()
    {
      txtSnapshotName.Enabled = true;
    }

    #endregion Lock

    #region Disposable Implementation

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
      _currentView = null;
    }

    #endregion Disposable Implementation

    #region Component Designer generated code

    /// <summary>
    /// Puts the track bar in the wide middle column (90 percent, with 5 percent on each side) and,
    /// beside it, a column of three rows whose middle row holds the name box filling the space next
    /// to a camera button fixed at 28 by 20 and docked right.
    /// </summary>
    private void InitializeComponent()
    {
      tableLayoutPanel1 = new IQTableLayoutPanel();
      tbSnapshots = new IQTrackBar();
      tableLayoutPanel2 = new IQTableLayoutPanel();
      panel1 = new IQPanel();
      txtSnapshotName = new IQTextBox();
      btnSnapshot = new IQButton();
      tableLayoutPanel1.SuspendLayout();
      ((ISupportInitialize)tbSnapshots).BeginInit();
      ((ISupportInitialize)tbSnapshots.Properties).BeginInit();
      tableLayoutPanel2.SuspendLayout();
      panel1.SuspendLayout();
      ((ISupportInitialize)txtSnapshotName.Properties).BeginInit();
      SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      tableLayoutPanel1.AutoSize = true;
      tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanel1.ColumnCount = 4;
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 5F));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90F));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 5F));
      tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
      tableLayoutPanel1.Controls.Add(tbSnapshots, 1, 0);
      tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
      tableLayoutPanel1.Dock = DockStyle.Fill;
      tableLayoutPanel1.Location = new Point(0, 0);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 1;
      tableLayoutPanel1.RowStyles.Add(new RowStyle());
      tableLayoutPanel1.Size = new Size(744, 52);
      tableLayoutPanel1.TabIndex = 1;
      // 
      // tbSnapshots
      // 
      tbSnapshots.DataSource = null;
      tbSnapshots.Dock = DockStyle.Fill;
      tbSnapshots.EditValue = null;
      tbSnapshots.Location = new Point(59, 3);
      tbSnapshots.Margin = new Padding(30, 3, 30, 3);
      tbSnapshots.Name = "tbSnapshots";
      tbSnapshots.Properties.LabelAppearance.Options.UseTextOptions = true;
      tbSnapshots.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      tbSnapshots.SelectedValue = null;
      tbSnapshots.Size = new Size(474, 46);
      tbSnapshots.TabIndex = 0;
      tbSnapshots.ToolTipMember = null;
      // 
      // tableLayoutPanel2
      // 
      tableLayoutPanel2.AutoSize = true;
      tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      tableLayoutPanel2.ColumnCount = 1;
      tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      tableLayoutPanel2.Controls.Add(panel1, 0, 1);
      tableLayoutPanel2.Dock = DockStyle.Fill;
      tableLayoutPanel2.Location = new Point(563, 0);
      tableLayoutPanel2.Margin = new Padding(0);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      tableLayoutPanel2.RowCount = 3;
      tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 19F));
      tableLayoutPanel2.RowStyles.Add(new RowStyle());
      tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
      tableLayoutPanel2.Size = new Size(150, 52);
      tableLayoutPanel2.TabIndex = 3;
      // 
      // panel1
      // 
      panel1.AutoSize = true;
      panel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      panel1.Controls.Add(txtSnapshotName);
      panel1.Controls.Add(btnSnapshot);
      panel1.Dock = DockStyle.Fill;
      panel1.Location = new Point(0, 19);
      panel1.Margin = new Padding(0);
      panel1.MinimumSize = new Size(150, 21);
      panel1.Name = "panel1";
      panel1.Size = new Size(150, 21);
      panel1.TabIndex = 4;
      // 
      // txtSnapshotName
      // 
      txtSnapshotName.Dock = DockStyle.Fill;
      txtSnapshotName.Location = new Point(0, 0);
      txtSnapshotName.Margin = new Padding(0);
      txtSnapshotName.MaxLength = 0;
      txtSnapshotName.Name = "txtSnapshotName";
      txtSnapshotName.Properties.Appearance.BackColor = SystemColors.Window;
      txtSnapshotName.Properties.Appearance.Options.UseBackColor = true;
      txtSnapshotName.ReadOnly = false;
      txtSnapshotName.Size = new Size(116, 20);
      txtSnapshotName.TabIndex = 2;
      txtSnapshotName.TextChanged += txtSnapshotName_TextChanged;
      txtSnapshotName.KeyDown += txtSnapshotName_KeyDown;
      // 
      // btnSnapshot
      // 
      btnSnapshot.AllowFocus = false;
      btnSnapshot.Dock = DockStyle.Right;
      btnSnapshot.Image = Properties.Resources.Camera;
      btnSnapshot.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      btnSnapshot.Location = new Point(116, 0);
      btnSnapshot.Margin = new Padding(0);
      btnSnapshot.Size = new Size(34, 21);
      btnSnapshot.Name = "btnSnapshot";
      btnSnapshot.MaximumSize = new Size(28, 20);
      btnSnapshot.MinimumSize = new Size(28, 20);
      btnSnapshot.TabIndex = 1;
      btnSnapshot.Click += btnSnapshot_Click;
      // 
      // IQSnapshotTrackBar
      // 
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(tableLayoutPanel1);
      Name = "IQSnapshotTrackBar";
      Size = new Size(744, 52);
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      ((ISupportInitialize)tbSnapshots.Properties).EndInit();
      ((ISupportInitialize)tbSnapshots).EndInit();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      panel1.ResumeLayout(false);
      ((ISupportInitialize)txtSnapshotName.Properties).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion Component Designer generated code
  }
}
