/*
 * Base class for DevExpress user controls that sit on IQView forms. The constructor runs
 * InitializeComponent, then, with layout suspended, assigns string and image resources keyed by
 * namespace plus control name (skipped at design time), then calls Init. OnLoad then loads the
 * context menu, secures the view and binds ribbon events through virtual hooks that subclasses
 * fill in. The hosting view and the nearest business-object ancestor are looked up lazily and
 * cached. The edit-session commands are virtual, and the close variants close the hosting view. A
 * yellow information banner is built on first use and can show text with one clickable link
 * segment, for example the name of a contact who holds a lock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;

namespace PrineNex.Common.Windows.Views
{


  /// <summary>
  /// Keeps this base class out of the designer toolbox.
  /// </summary>
  [ToolboxItem(false)]
  public class IQUserControlBase : XtraUserControl
  {
    /// <summary>
    /// Disposed in Dispose only when disposing is true and the field is not null.
    /// </summary>
    protected IContainer gj = null;
    /// <summary>
    /// Cache filled by CurrentView and cleared in Dispose; protected internal so derived and
    /// same-assembly code can read or preset it.
    /// </summary>
    protected internal IQView _currentView = null;
    private string _defaultResourcePraefix = null;
    /// <summary>
    /// Holds the nearest IQBusinessObjectUserControl ancestor. While it stays null, every read of
    /// ParentBusinessObjectUserControl walks the parent chain again.
    /// </summary>
    private IQBusinessObjectUserControl parentBusinessObjectControl;

    /// <summary>
    /// Stays null until ShowInformation first reads LockedPanel, so controls that never show a
    /// message get no banner.
    /// </summary>
    private IQTableLayoutPanel _lockedPanel = null;

    /// <summary>
    /// Builds the banner once: an auto-sized icon column and a text column that takes the remaining
    /// width. SendToBack matters because WinForms docks controls from the back of the z-order
    /// first, so the banner takes the top edge above the other docked controls.
    /// </summary>
    private IQTableLayoutPanel LockedPanel
    {
      get
      {
        if (_lockedPanel == null)
        {
          try
          {
            this.SuspendLayout();
            _lockedPanel = new IQTableLayoutPanel();
            this._lockedPanel.AutoSize = true;
            this._lockedPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._lockedPanel.Dock = DockStyle.Top;
            this._lockedPanel.BackColor = System.Drawing.Color.FromArgb(252, 247, 182);
            this._lockedPanel.ColumnCount = 2;
            this._lockedPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this._lockedPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this._lockedPanel.RowCount = 2;
            this._lockedPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            var pictureBox = new IQPictureBox();
            // The icon is looked up in the image resources under the key INFORMATION.
            pictureBox.Image = ((IQResourceManager)this.ImageResourceManager).GetImage("INFORMATION");
            pictureBox.Size = new System.Drawing.Size(24, 24);
            pictureBox.MinimumSize = new System.Drawing.Size(24, 24);
            pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            // Setting Anchor after Dock clears the docking, so the 24x24 icon is centered in its
            // cell instead of stretched.
            pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));

            var textPanel = new IQFlowLayoutPanel();
            textPanel.AutoSize = true;
            textPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            textPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            textPanel.BackColor = System.Drawing.Color.Transparent;
            textPanel.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);

            // ShowInformation later finds the text panel by its type, not by its cell, so there
            // must be only one IQFlowLayoutPanel inside the banner.
            this._lockedPanel.Controls.Add(pictureBox, 0, 0);
            this._lockedPanel.Controls.Add(textPanel, 1, 0);
            
            this.Controls.Add(_lockedPanel);
            _lockedPanel.SendToBack();
          }
          finally
          {
            // Runs in finally so layout resumes even if building the banner throws.
            this.ResumeLayout(true);
          }
        }

        return _lockedPanel;
      }
    }


    /// <summary>
    /// Gets the view (form) hosting this control
    /// </summary>
    /// <value>The current view.</value>
    [Browsable(false)]
    public IQView CurrentView
    {
      get
      {
        // A null result is not cached, so the form is searched again on the next read, for example
        // after the control is added to a form.
        if (_currentView == null)
        {
          _currentView = this.FindForm() as IQView;
        }

        return _currentView;
      }
      
    }

    /// <summary>
    /// Gets the parent bussinessobject user control.
    /// </summary>
    /// <value>The parent business object user control.</value>
    [Browsable(false)]
    public IQBusinessObjectUserControl ParentBusinessObjectUserControl
    {
      get
      {
        if (parentBusinessObjectControl == null)
        {
          FindParentBusinessObjectControl();
        }
        return parentBusinessObjectControl;
      }
    }



    /// <summary>
    /// Gets the resource manager.
    /// </summary>
    /// <value>The resource manager.</value>
    protected IQResourceManager ResourceManager
    {
      get { return IQResourceManager.StringResources; }
    }

    protected IQEmbeddedResourceManager ImageResourceManager
    {
      get { return IQResourceManager.ImagesResources; }
    }

    /// <summary>
    /// Uses the namespace of the runtime type, so each derived control builds its keys from its own
    /// namespace.
    /// </summary>
    private string DefaultResourcePraefix
    {
      get
      {
        if (_defaultResourcePraefix == null)
          _defaultResourcePraefix = GetType().Namespace;

        return _defaultResourcePraefix;
      }
    }

    protected IQUserControlBase()
    {
      // InitializeComponent is virtual and called from the base constructor, so a derived override
      // runs before the derived constructor body has set any fields.
      InitializeComponent();
      DoubleBuffered = true;
      try
      {
        SuspendLayout();
        // DesignMode is not yet reliable inside a constructor because no site is set, so the
        // license usage mode is checked instead.
        if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
          AssignControlResourceData();
        Init();
      }
      finally
      {
        ResumeLayout(true);
      }
    }

  
    protected virtual void Init()
    {}

    protected virtual void InitializeComponent()
    {}

    /// <summary>
    /// Runs after the control is created and placed, so CurrentView and the parent chain can be
    /// resolved by the hooks called here.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      this.LoadContextMenu();

      SecureView();

      BindRibbonEvents();
    }

   
    /// <summary>
    /// Recursive security functionality for this view along with security functionality
    /// for all ribbon elements of this view occurs here.
    /// </summary>
    public void SecureView()
    {
      // The control itself is secured first, then its ribbon menu.
      this.SecureUserControl();
      this.SecureRibbonMenu();
    }

    /// <summary>
    /// Bind ribbon event handlers
    /// </summary>
    protected virtual void BindRibbonEvents()
    {
    }

    /// <summary>
    /// Secures the ribbon menus.
    /// </summary>
    protected virtual void SecureRibbonMenu()
    {
    }

    /// <summary>
    /// Secures this user control.
    /// </summary>
    protected virtual void SecureUserControl()
    {
    }
    

    /// <summary>
    /// Loads the context menu.
    /// </summary>
    protected virtual void LoadContextMenu()
    {}

    /// <summary>
    /// Assigns the control resource data.
    /// </summary>
    protected virtual void AssignControlResourceData()
    {
      if (DesignMode)
        return;

      // Two passes with the same key, first for strings and then for images. With namespace A.B
      // and Name customerPanel, the key is A.B.customerPanel.
      var resourceAssigner1 = new ResourceAssigner(ResourceManager);
      resourceAssigner1.AssignControlResourceData(this, DefaultResourcePraefix + "." + this.Name, false);

      var resourceAssigner2 = new ResourceAssigner(ImageResourceManager);
      resourceAssigner2.AssignControlResourceData(this, DefaultResourcePraefix + "." + this.Name, false);
    }

    /// <summary>
    /// Calls to this method are removed from builds where DEBUG is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    protected virtual void AddMissingResourcesEntriesToResourceFile()
    {
      if (this.DesignMode)
        return;

      var resourceAssigner1 = new ResourceAssigner(ResourceManager);
      string textOutputFile = ResourceManager.ResourceDirectory + @"\_" + Name + ".xml";

      var resourceAssigner2 = new ResourceAssigner(ImageResourceManager);
      string imageOutputFile = AppConfig.ApplicationPath + @"\Resources\" + Name + ".resources";
    }

    /// <summary>
    /// Finds the parent business object control.
    /// </summary>
    private void FindParentBusinessObjectControl()
    {
      // Starts at the direct parent and stops at the first match, so the nearest matching ancestor
      // wins.
      Control parent = this.Parent;
      while (parent != null)
      {
        if (parent is IQBusinessObjectUserControl)
        {
          parentBusinessObjectControl = parent as IQBusinessObjectUserControl;

          break;
        }

        parent = parent.Parent;
      }
    }
    
    /// <summary>
    /// Abort all changes in the current edit session and close the edit window
    /// </summary>
    public virtual void AbortAndClose()
    {}

    /// <summary>
    /// Buffer all changes in the current edit session
    /// </summary>
    public virtual void Buffer()
    {}

    /// <summary>
    /// Buffer all changes in the current edit session and close the edit window
    /// </summary>
    public virtual void BufferAndClose()
    {
      // In the base class only the hosting view is closed; Buffer is not called here.
      CurrentView.Close();
    }

    /// <summary>
    /// Handles delete events.
    /// </summary>
    public virtual void Delete()
    {}

    /// <summary>
    /// Handles delete events and closes the edit window.
    /// </summary>
    public virtual void DeleteAndClose()
    {
      CurrentView.Close();
    }

    /// <summary>
    /// Saves the changes in the current edit session
    /// </summary>
    public virtual void Save()
    {}

    /// <summary>
    /// Saves the changes in the current edit session and then closes the edit window
    /// </summary>
    public virtual void SaveAndClose()
    {
      CurrentView.Close();
    }

    protected override void Dispose(Boolean disposing)
    {
      // Cleared before base disposal, so the check further down sees null.
      ContextMenuStrip = null;

      if (disposing && (gj != null))
      {
        gj.Dispose();
      }
      base.Dispose(disposing);

      if (ContextMenu != null)
        ContextMenu.Dispose();

      ContextMenu = null;

      if (ContextMenuStrip != null && !ContextMenuStrip.IsDisposed)
        ContextMenuStrip.Dispose();

      // Drops the cached form reference.
      _currentView = null;
    }


    /// <summary>
    /// Formats the LOCKED_EDITOR resource with the editor's display name and passes that name as
    /// the link text. Nothing is wired when no link is made, which happens when the name is empty
    /// or does not appear in the formatted text.
    /// </summary>
    protected void ShowLockedInformation(IOutlookContact editor)
    {
      var editorName = editor.DisplayName;
      var label = string.Format(ResourceManager.GetString("LOCKED_EDITOR"), editorName);

      LinkLabel linkLabel = ShowInformation(label, editorName);
      if (linkLabel == null)
        return;

      linkLabel.Click += delegate
      {
        var businessObject = editor as PrineNex.Common.Data.BusinessObjects.BusinessObject;
        // For a business object, the details window opens only while IsCreated is false.
        if (businessObject != null && businessObject.IsCreated) 
          return;

        // The parent form's window handle is passed as the owner of the details window.
        MapiSession.OpenRecipientDetails(editor, this.ParentForm.Handle);
      };
    }

    protected LinkLabel ShowInformation(string text)
    {
      return ShowInformation(text, null);
    }

    protected LinkLabel ShowInformation(string text, string linkText)
    {
      try
      {
        LockedPanel.SuspendLayout();
        LockedPanel.Visible = true;

        var textPanel = LockedPanel.FindChildControl<IQFlowLayoutPanel>();

        // Removes the labels of the previous message, so only one message is shown at a time.
        textPanel.Controls.Clear();
        
        LinkLabel linkLabel = null;

        // Only the first occurrence of linkText is used. For example, text "Locked by Ann Lee."
        // with linkText "Ann Lee" gives pos 10, then labels "Locked by ", link "Ann Lee" and ".".
        var pos = string.IsNullOrEmpty(linkText) ? -1 : text.IndexOf(linkText);
        if (pos != -1)
        {
          var label1 = new Label();
          label1.Dock = System.Windows.Forms.DockStyle.Left;
          label1.TextAlign = ContentAlignment.MiddleLeft;
          label1.AutoSize = true;
          label1.Text = text.Substring(0, pos);
          label1.Margin = new System.Windows.Forms.Padding(0);
          label1.Padding = new System.Windows.Forms.Padding(0);
          label1.AutoEllipsis = true;

          var label2 = linkLabel = new LinkLabel();
          label2.Dock = System.Windows.Forms.DockStyle.Left;
          label2.TextAlign = ContentAlignment.MiddleLeft;
          label2.AutoSize = true;
          label2.Text = text.Substring(pos, linkText.Length);
          label2.Margin = new System.Windows.Forms.Padding(0);
          label2.Padding = new System.Windows.Forms.Padding(0);
          label2.AutoEllipsis = true;

          var label3 = new Label();
          label3.Dock = System.Windows.Forms.DockStyle.Left;
          label3.TextAlign = ContentAlignment.MiddleLeft;
          label3.AutoSize = true;
          label3.Text = text.Substring(pos + linkText.Length);
          label3.Margin = new System.Windows.Forms.Padding(0);
          label3.Padding = new System.Windows.Forms.Padding(0);
          label3.AutoEllipsis = true;

          textPanel.Controls.Add(label1);
          textPanel.Controls.Add(label2);
          textPanel.Controls.Add(label3);

        }
        else
        {
          var label1 = new Label();
          label1.Dock = System.Windows.Forms.DockStyle.Left;
          label1.TextAlign = ContentAlignment.MiddleLeft;
          label1.AutoSize = true;
          label1.Text = text;
          label1.Margin = new System.Windows.Forms.Padding(0);
          label1.Padding = new System.Windows.Forms.Padding(0);
          label1.AutoEllipsis = true;

          textPanel.Controls.Add(label1);

        }

        // Null when no link segment was created, so callers must check before attaching handlers.
        return linkLabel;
      }
      finally
      {
        // Resumes layout even if a label throws while being built.
        LockedPanel.ResumeLayout(true);
      }
    }

    protected void HideInformation()
    {
      // Checks the field rather than the property, so hiding never builds a banner that was never
      // shown.
      if (_lockedPanel == null)
        return;

      LockedPanel.Visible = false;
    }

    /// <summary>
    /// Forwards to the hosting view and does nothing when the control is not on an IQView.
    /// </summary>
    public void SetErrorProvider(Control control, string message)
    {
      if (CurrentView != null)
      {
        CurrentView.SetErrorProvider(control, message);
      }
    }

    /// <summary>
    /// Like SetErrorProvider, this is a no-op without a hosting IQView.
    /// </summary>
    public void RemoveErrorProvider(Control control)
    {
      if (CurrentView != null)
      {
        CurrentView.RemoveErrorProvider(control);
      }
    }

  }
}
