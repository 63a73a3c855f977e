/*
 * Adds a remembered layout and an optional collapse button to a split container. Orientation,
 * panel visibility and splitter position are read from a per-user registry key when the control is
 * created and loaded, and written back when it is disposed. The value names are prefixed with a
 * dotted name built from the view or form and the control. When ShowCollapsedButton is set, a thin
 * button in Panel1 appears whenever only Panel1 is shown: dragging the splitter to 10 or less
 * hides the second panel, and clicking the button shows both again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
  public class IQSplitContainer : SplitContainerControl, IIQControl
  {
    #region Fields

    private IQView _currentView;

    private string _fqn;

    private SaveLayoutElements _saveLayoutElement;

    private IQFlatButton _collapseButton;


    private const int BUTTON_VISIBLE_MIN_POSITION = 10;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Built lazily on first read. An image resource keyed by FQN plus "_CollapseButtonImage" wins
    /// over a text resource keyed by FQN plus "_CollapseButtonText", and without either the button
    /// has no content. Its size is fixed at 20 pixels across the split: docked right when
    /// Horizontal, otherwise docked bottom.
    /// </summary>
    public IQFlatButton CollapseButton
    {
      get
      {
        if (_collapseButton == null)
        {
          _collapseButton = new IQFlatButton();

          if (IQResourceManager.ImagesResources != null
              &&
              IQResourceManager.ImagesResources.Contains(FQN + "_CollapseButtonImage"))
          {
            _collapseButton.Image = IQResourceManager.ImagesResources.GetImage(FQN + "_CollapseButtonImage");
            _collapseButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
          }
          else if (IQResourceManager.StringResources != null
                   &&
                   IQResourceManager.StringResources.Contains(FQN + "_CollapseButtonText"))
          {
            String caption = IQResourceManager.StringResources.GetString(FQN + "_CollapseButtonText");
            // The field is already assigned here, so the CollapseButton read inside
            // SetCollapseButtonCaption returns this same button instead of building another.
            SetCollapseButtonCaption(caption);
          }

          if (Horizontal)
          {
            _collapseButton.Dock = System.Windows.Forms.DockStyle.Right;
            _collapseButton.Size = new System.Drawing.Size(20, 0);
            _collapseButton.MinimumSize = new System.Drawing.Size(20, 0);
            _collapseButton.MaximumSize = new System.Drawing.Size(20, 0);
            _collapseButton.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            _collapseButton.Visible = PanelVisibility == SplitPanelVisibility.Panel1; 
          }
          else
          {
            _collapseButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            _collapseButton.Size = new System.Drawing.Size(0, 20);
            _collapseButton.MinimumSize = new System.Drawing.Size(0, 20);
            _collapseButton.MaximumSize = new System.Drawing.Size(0, 20);
            _collapseButton.Visible = PanelVisibility == SplitPanelVisibility.Panel1; 
          }
        }
        return _collapseButton;
      }
    }

    /// <summary>
    /// Holds the splitter position from just before the control was first created, before any saved
    /// layout was applied; ExpandSidePanel falls back to it.
    /// </summary>
    protected Int32 InitialSplitterPosition { get; private set; }

    public override SplitPanelVisibility PanelVisibility
    {
      get { return base.PanelVisibility; }
      set
      {
        if (base.PanelVisibility != value)
        {
          base.PanelVisibility = value;
        }
        // Button visibility is synced even when the value did not change, so a repeated assignment
        // still keeps the button in step.
        if (ShowCollapsedButton)
        {
          CollapseButton.Visible = value == SplitPanelVisibility.Panel1;
        }
      }

    }

    [DefaultValue(SaveLayoutElements.All)]
    [Browsable(true)]
    public SaveLayoutElements SaveLayoutElement
    {
      get { return _saveLayoutElement; }
      set { _saveLayoutElement = value; }
    }

    [DefaultValue(false)]
    [Browsable(true)]
    public Boolean ShowCollapsedButton { get; set; }

    /// <summary>
    /// Cached after the first non-empty result. For example, a control named "split1" on a form
    /// "MainForm" in namespace "App.Ui" yields "App.Ui.MainForm.split1", giving value names such as
    /// "App.Ui.MainForm.split1_SplitterPosition"; it stays null while the control has no form.
    /// </summary>
    private String FQN
    {
      get
      {
        if (String.IsNullOrEmpty(_fqn))
        {
          if (CurrentView != null)
          {
            _fqn = CurrentView.GetType().Namespace + "." + CurrentView.Name + "." + Name;
          }
          else
          {
            var frm = FindForm();
            if (frm != null)
            {
              _fqn = frm.GetType().Namespace + "." + frm.Name + "." + Name;
            }
          }
        }
        return _fqn;
      }
    }

    private Boolean SaveSplitterPosition
    {
      // Default enables every part; otherwise a part is saved only when its flag bit is set in
      // SaveLayoutElement.
      get { return SaveLayoutElement == SaveLayoutElements.Default || (SaveLayoutElement & SaveLayoutElements.SplitterPosition) == SaveLayoutElements.SplitterPosition; }
    }

    private Boolean SaveOrientation
    {
      get { return SaveLayoutElement == SaveLayoutElements.Default || (SaveLayoutElement & SaveLayoutElements.Orientation) == SaveLayoutElements.Orientation; }
    }

    private Boolean SavePanelVisibility
    {
      get { return SaveLayoutElement == SaveLayoutElements.Default || (SaveLayoutElement & SaveLayoutElements.PanelVisibility) == SaveLayoutElements.PanelVisibility; }
    }

    #endregion Properties

    #region Constructors

    private void SetCollapseButtonCaption(String caption)
    {
      if (Horizontal)
      {
        String horizontalCaption = String.Empty;
        String separator = String.Empty;
        // For a horizontal split the button is a narrow vertical strip, so the letters are stacked
        // one per line; "Menu" becomes "M\r\ne\r\nn\r\nu".
        foreach (Char character in caption)
        {
          horizontalCaption += separator + character.ToString();
          separator = "\r\n";
        }

        caption = horizontalCaption;
      }
      CollapseButton.Text = caption;
    }

    public IQSplitContainer()
    {
    }

    #endregion Constructors

    #region Protected Methods

    protected override void OnLoaded()
    {
      LoadLayout();

      base.OnLoaded();
    }

    protected override void OnCreateControl()
    {
      // Captured before base.OnCreateControl and LoadLayout so it holds the designed position, not
      // a restored one.
      InitialSplitterPosition = SplitterPosition;
      base.OnCreateControl();

      LoadLayout();
      DisplayCollapseButton();
    }

    /// <summary>
    /// The layout is saved before the base dispose, while the properties and the form lookup behind
    /// FQN can still be read.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
      SaveLayout();
      base.Dispose(disposing);
      _currentView = null;
    }

    #endregion Protected Methods

    #region Private Methods

    private void LoadLayout()
    {
      if (String.IsNullOrEmpty(FQN))
      {
        return;
      }

      RegistryKey rkControl = GetRKControls();

      if (SaveOrientation)
      {
        // Orientation is written as a Boolean, which the registry holds as the text "True" or
        // "False". When the value is missing, the Boolean default is not a string, so oValue is
        // null and the orientation stays unchanged.
        var oValue = rkControl.GetValue(FQN + "_Horizontal", Horizontal) as String;
        Boolean horizontal = Horizontal;
        if (oValue != null && Boolean.TryParse(oValue, out horizontal))
        {
            Horizontal = horizontal;
        }
      }

      if (SavePanelVisibility)
      {
        Object oValue = rkControl.GetValue(FQN + "_PanelVisibility", (Int32)PanelVisibility);
        if (oValue is Int32)
        {
          PanelVisibility = (SplitPanelVisibility)oValue;
        }
      }

      if (SaveSplitterPosition)
      {
        Int32 defaultValue = SplitterPosition;
        Object oValue = rkControl.GetValue(FQN + "_SplitterPosition", defaultValue);

        if (oValue is Int32)
        {
          SplitterPosition = (Int32)oValue;
          // If the base control did not keep the stored position, the value is written straight
          // into the base class's private splitterPosition field through reflection.
          if (SplitterPosition != ((Int32)oValue))
          {
            typeof(SplitContainerControl).GetField("splitterPosition", BusinessObjectBindingFlags.InstanceFields).SetValue(this, (Int32)oValue);
          }
        }
      }
    }

    private void SaveLayout()
    {
      if (String.IsNullOrEmpty(FQN))
      {
        return;
      }

      RegistryKey rkControl = GetRKControls();

      // The position is recorded only while both panels are shown, so a collapsed state does not
      // overwrite the last real split.
      if (SaveSplitterPosition && PanelVisibility == SplitPanelVisibility.Both)
      {
        rkControl.SetValue(FQN + "_SplitterPosition", SplitterPosition);
      }

      if (SaveOrientation)
      {
        rkControl.SetValue(FQN + "_Horizontal", Horizontal);
      }

      if (SavePanelVisibility)
      {
        rkControl.SetValue(FQN + "_PanelVisibility", (Int32)PanelVisibility);
      }
    }


    private RegistryKey GetRKControls()
    {
      try
      {
        // Opens HKEY_CURRENT_USER\Software for writing and creates the settings subkey if it is
        // missing; failures propagate to the caller.
        return Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
      }
      catch (Exception exc)
      {

        throw exc;
      }
    }


    private void DisplayCollapseButton()
    {
      if (ShowCollapsedButton)
      {
        Panel1.Controls.Add(CollapseButton);
        // WinForms docks controls from the back of the z-order first, so sending the button back
        // lets it claim its edge before the panel's other docked controls.
        CollapseButton.SendToBack();
        CollapseButton.Click += CollapseButton_Click;
        SplitterPositionChanged += IQSplitContainer_SplitterPositionChanged;
      }
    }

    private void CollapseButton_Click(object sender, EventArgs e)
    {
      ExpandSidePanel();
    }

    private void IQSplitContainer_SplitterPositionChanged(object sender, EventArgs e)
    {
      // Example: dragging the splitter to 8 collapses to Panel1 only and shows the button; at 200
      // both panels stay and the button is hidden.
      if (SplitterPosition <= BUTTON_VISIBLE_MIN_POSITION)
      {
        PanelVisibility = SplitPanelVisibility.Panel1;
      }
      CollapseButton.Visible = PanelVisibility == SplitPanelVisibility.Panel1;
    }

    internal void ExpandSidePanel()
    {
      try
      {
        Parent.SuspendDrawing();
        this.SuspendDrawing();
        this.PanelVisibility = SplitPanelVisibility.Both;
        // A splitter left under 10 after the collapse is reset to the position captured in
        // OnCreateControl.
        if (SplitterPosition < BUTTON_VISIBLE_MIN_POSITION)
        {
          SplitterPosition = InitialSplitterPosition;
        }
      }
      finally
      {
        this.ResumeDrawing();
        Parent.ResumeDrawing();
      }
    }

    public void CollapseSidePanel()
    {
      try
      {
        this.SuspendDrawing();
        SuspendLayout();
        this.SuspendChildLayout();
        PanelVisibility = SplitPanelVisibility.Panel1;
      }
      finally
      {
        // Layout and drawing are resumed in reverse order of suspension, and this happens even if
        // setting the visibility throws.
        this.ResumeChildLayout(true);
        ResumeLayout();
        this.ResumeDrawing();
      }
    }

    #endregion Private Methods

    #region Current View

    [Bindable(false)]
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
    }

    public void Unlock()
    {
    }

    #endregion Lock
  }
}
