using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Resources;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Threading;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Properties;
using Microsoft.Win32;

namespace PrineNex.Common.Windows.Views
{
    /// <summary>
    /// This Class is the base for all PrineNex Forms
    /// </summary>
    public class IQView : DevExpress.XtraBars.Ribbon.RibbonForm, IIQControl, IResource
    {
        #region Events

        public delegate void IsValidEventHandler(object sender, ViewIsValidEventArgs e);

        public event IsValidEventHandler ViewIsValid;

        #endregion

        #region Instance Members

        /// <summary>
        /// These caches are shared by every view and are created lazily on first validation. They
        /// map a control Type to its OnValidating or OnValidated MethodInfo.
        /// </summary>
        private static Hashtable _validatingCache;
        private static Hashtable _validatedCache;

        private bool _isValidating;
        private DialogMode _mode;
        private bool _isRibbonForm;

        /// <summary>
        /// ContainerComponent Object for the Designer
        /// </summary>
        protected System.ComponentModel.IContainer components;

        #endregion

        /// <summary>
        /// The customer specific FQN of Resource Files (*.xml and *.resources) starting with the NameSpace
        /// </summary>
        private string _defaultResourcePräfix;

        private IQErrorProvider _currentErrorProvider;
        private Dictionary<string, string> _customResourceTextDictionary;

        private DateTime _initializeTimeStamp;

        #region ContinuousResize

        private bool _continuousResize;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Bindable(false)]
        protected bool ContinuousResize
        {
            get
            {
                return _continuousResize;
            }
            set
            {
                _continuousResize = value;
            }
        }

        #region Events

        protected override void OnResizeBegin(EventArgs e)
        {
            // SuspendLayout here and ResumeLayout in OnResizeEnd must stay paired. Changing
            // ContinuousResize while a resize is under way would leave them unbalanced.
            if (!ContinuousResize)
            {
                SuspendLayout();
                this.SuspendChildLayout();
            }
            base.OnResizeBegin(e);
        }

        #endregion

        #region Events

        protected override void OnResizeEnd(EventArgs e)
        {
            // The base handler runs first, and the child layout is resumed before the form's own
            // layout, the reverse order of OnResizeBegin.
            base.OnResizeEnd(e);
            if (!ContinuousResize)
            {
                this.ResumeChildLayout();
                ResumeLayout();
            }
        }

        #endregion

        #endregion

        #region Properties

        public bool IsValidating
        {
            get { return _isValidating; }
        }

        private Hashtable ValidatedCache
        {
            get
            {
                if (_validatedCache == null)
                {
                    _validatedCache = new Hashtable();
                }

                return _validatedCache;
            }
        }

        private Hashtable ValidatingCache
        {
            get
            {
                if (_validatingCache == null)
                {
                    _validatingCache = new Hashtable();
                }
                return _validatingCache;
            }
        }

        #region RibbonFormStyle

        protected override DevExpress.XtraBars.Ribbon.RibbonFormStyle RibbonFormStyle
        {
            get
            {
                if (IsRibbonForm)
                {
                    return DevExpress.XtraBars.Ribbon.RibbonFormStyle.Ribbon;
                }
                return DevExpress.XtraBars.Ribbon.RibbonFormStyle.Standard;
            }
        }

        #endregion

        [DefaultValue(false)]
        public bool IsRibbonForm
        {
            get { return _isRibbonForm; }
            set { _isRibbonForm = value; }
        }

        #region Mode

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public DialogMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        #endregion

        #region CurrentView

        /// <summary>
        /// Gets the current view.
        /// </summary>
        public IQView CurrentView
        {
            get { return this; }
        }

        #endregion

        #region CurrentErrorProvider

        /// <summary>
        /// Gets the current error provider.
        /// </summary>
        public IQErrorProvider CurrentErrorProvider
        {
            get
            {
                if (_currentErrorProvider == null)
                {
                    _currentErrorProvider = new IQErrorProvider();
                }

                return _currentErrorProvider;
            }
        }
        #endregion

        #region CustomResourceTextDictionary

        public Dictionary<string, string> CustomResourceTextDictionary
        {
            get
            {
                if (_customResourceTextDictionary == null)
                {
                    _customResourceTextDictionary = new Dictionary<string, string>();
                }

                return _customResourceTextDictionary;
            }
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IQView"/> class
        /// </summary>
        protected IQView()
        {
            // Live layout during resizing is on by default. A derived view has to set
            // ContinuousResize to false to get the suspended behaviour.
            _continuousResize = true;

            _initializeTimeStamp = DateTime.Now;

            if (DesignMode == false)
            {
                // Default ist 5 Pixel rund herum
                Padding = new Padding(5);
            }

            // The skin is applied before InitializeComponent, so the designer-built controls are
            // created under the chosen look and feel.
            SetLookAndFeel();

            // InitializeComponent is virtual and is called from this constructor, so an override
            // runs before the constructor body of the derived class.
            InitializeComponent();

            DoubleBuffered = true;

            try
            {
                SuspendLayout();

                // DesignMode is always false inside a constructor because the Site is not assigned
                // yet. LicenseManager.UsageMode is the check that works here.
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
                {
                    // Initialize Resources of inherited Dialogs for Culture Changing
                    AssignControlResourceData();
                }

                Init();
                LoadPosition();
                LoadSize();
            }
            finally
            {
                // Init, LoadPosition and LoadSize all run inside one layout suspension. A single
                // layout pass follows, even when one of them throws.
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// A variant of System.Resources.ResourceManager that
        /// is aware of the buildtime setting for the IQView
        /// </summary>
        protected internal IQResourceManager ResourceManager { get { return IQResourceManager.StringResources; } }

        /// <summary>
        /// A variant of System.Resources.ResourceManager that
        /// is aware of the buildtime setting for the IQView
        /// </summary>
        protected internal IQEmbeddedResourceManager ImageResourceManager { get { return IQResourceManager.ImagesResources; } }

        #endregion

        #region DefaultResourcePraefix

        /// <summary>
        /// Prefix for resource keys of this view.
        /// Defaults to the NameSpace of the view.
        /// </summary>
        internal string DefaultResourcePraefix
        {
            get
            {
                // A type in the global namespace has a null Namespace, so the value stays null and
                // is looked up again on every call.
                if (_defaultResourcePräfix == null)
                {
                    _defaultResourcePräfix = GetType().Namespace;
                }

                return _defaultResourcePräfix;
            }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Initialize Components
        /// </summary>
        protected virtual void Init()
        {
        }

        #region InitializeComponent

        /// <summary>
        /// Initializes the component.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            SuspendLayout();
            if (DesignMode == false)
            {
                // for some strange reason it is NOT possible to create a Form of type IQView in
                // Designer in Visual Studio if ClientSize is set!

                ClientSize = new Size(292, 273);
            }
            Name = "IQView";
            ResumeLayout(false);
        }

        #endregion

        #region SetLookAndFeel

        /// <summary>
        /// Sets the Look And Feel.
        /// </summary>
        protected virtual void SetLookAndFeel()
        {
            string skinName = OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName();

            // This sets the application-wide default skin, so every view constructed changes it
            // for all forms.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(skinName);

            // For no Outlook version or Outlook 2002 the form uses the XP theme and leaves the
            // default look and feel. Otherwise it applies the skin to itself.
            if (OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.None
                || OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.Outlook2002)
            {
                LookAndFeel.UseWindowsXPTheme = true;
                LookAndFeel.UseDefaultLookAndFeel = false;
            }
            else
            {
                LookAndFeel.SetSkinStyle(skinName);
                LookAndFeel.UseWindowsXPTheme = false;
            }
        }
        #endregion

        #region OnShown

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            var shownOrDisplayedTimeStamp = DateTime.Now;
            // The time runs from the start of construction to the first Shown, so it includes
            // InitializeComponent, the registry reads and OnLoad. For example, construction at
            // 10:00:00.000 and Shown at 10:00:00.850 report 850 ms.
            TimeSpan loadingTime = shownOrDisplayedTimeStamp - _initializeTimeStamp;
            ApplicationInsights.TrackFormView(Name, loadingTime);
        }

        #endregion

        #region OnLoad

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (DesignMode == false)
            {
                try
                {
                    // SetDialogText runs before SecureView, so overrides of SecureView see the
                    // final texts. Both are skipped in design mode.
                    SuspendLayout();

                    SetDialogText();

                    SecureView();
                }
                finally
                {
                    ResumeLayout(true);
                }
            }
        }
        #endregion

        #region GetFQN

        /// <summary>
        /// Get the Full Qualified Name of the Current View
        /// </summary>
        /// <returns></returns>
        internal string GetFQN()
        {
            // The registry keys are built from the namespace and the form Name. Renaming a form
            // drops its saved bounds, and two forms with the same Name in the same namespace share
            // one entry.
            return GetType().Namespace + "." + Name;
        }

        #endregion

        #region LoadSize

        /// <summary>
        /// Loads the size.
        /// </summary>
        protected virtual void LoadSize()
        {
            RegistryKey rKControls = ControlConfiguration.GetRKControls();

            // GetValue returns the boxed default -1 when the entry is missing. The window state is
            // applied before the width and height.
            int windowState = (int)rKControls.GetValue(GetFQN() + ".WindowState", -1);
            if (windowState != -1
                &&
                windowState != (int)WindowState)
            {
                WindowState = (FormWindowState)windowState;
            }

            int width = (int)rKControls.GetValue(GetFQN() + ".Width", -1);
            if (width != -1
                &&
                Width != width)
            {
                Width = width;
            }

            int height = (int)rKControls.GetValue(GetFQN() + ".Height", -1);
            if (height != -1
                &&
                Height != height)
            {
                Height = height;
            }
        }
        #endregion

        #region LoadPosition

        /// <summary>
        /// Loads the position.
        /// </summary>
        protected virtual void LoadPosition()
        {
            RegistryKey rKControls = ControlConfiguration.GetRKControls();

            int top = (int)rKControls.GetValue(GetFQN() + ".Top", -1);
            int left = (int)rKControls.GetValue(GetFQN() + ".Left", -1);

            // -1 marks a value that is missing from the registry, so a real saved coordinate of
            // exactly -1 is treated as missing too. Both values must be present for the saved
            // location to be used.
            if (top != -1
                &&
                left != -1)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(left, top);
            }
            else
            {
                StartPosition = FormStartPosition.CenterParent;
            }

            // Fix-Up to validate Resized Views from Multi-Monitor on Start
            Screen currentScreen = Screen.FromControl(this);

            if (currentScreen != null)
            {
                // The window is centered only when it lies entirely outside the working area of
                // the screen Screen.FromControl picks. For example, with a working area from 0 to
                // 1920 and a saved Left of 2000, Right 1920 < 2000, so it is centered. This check
                // uses the Width and Height in effect at this point, because LoadSize runs after
                // LoadPosition.
                if (currentScreen.WorkingArea.Right < Left
                    ||
                    currentScreen.WorkingArea.Left > Left + Width
                    ||
                    currentScreen.WorkingArea.Bottom < Top
                    ||
                    currentScreen.WorkingArea.Top > Top + Height)
                {
                    CenterToScreen();
                }
            }
        }
        #endregion

        #region SaveSize

        /// <summary>
        /// Saves the size.
        /// </summary>
        protected virtual void SaveSize()
        {
            RegistryKey rKControls = ControlConfiguration.GetRKControls();

            rKControls.SetValue(GetFQN() + ".WindowState", (int)WindowState);

            // Width and height are stored only in the Normal state, so a maximized or minimized
            // window never overwrites the restored size. The window state itself is always stored.
            if (WindowState == FormWindowState.Normal)
            {
                rKControls.SetValue(GetFQN() + ".Width", Width);
                rKControls.SetValue(GetFQN() + ".Height", Height);
            }
        }
        #endregion

        #region SavePosition

        /// <summary>
        /// Saves the position.
        /// </summary>
        protected virtual void SavePosition()
        {
            RegistryKey rKControls = ControlConfiguration.GetRKControls();

            rKControls.SetValue(GetFQN() + ".Top", Top);
            rKControls.SetValue(GetFQN() + ".Left", Left);
        }
        #endregion

        #region SecureView

        protected virtual void SecureView()
        {
        }
        #endregion

        #region SetDialogText

        protected virtual void SetDialogText()
        {
        }
        #endregion

        #endregion

        #region Class Methods

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Bounds are saved only on explicit disposal and never from a finalizer. This happens
            // before the components and the base form are disposed, while Top, Left and the size
            // still describe the live window.
            if (disposing)
            {
                // Save Position
                SavePosition();

                // Save Size
                SaveSize();

                if (components != null)
                {
                    // Dispose all components
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region AssignControlResourceData

        /// <summary>
        /// Assigns the control resource data
        /// </summary>
        protected void AssignControlResourceData()
        {
            // Initialize Text in String Resources
            ResourceAssigner stringAssigner = new ResourceAssigner(ResourceManager);
            stringAssigner.AssignControlResourceData(this, DefaultResourcePraefix + "." + Name);

            // Initialize Images & Icons Resources
            ResourceAssigner imageAssigner = new ResourceAssigner(ImageResourceManager);
            imageAssigner.AssignControlResourceData(this, DefaultResourcePraefix + "." + Name);
        }
        #endregion

        #region AddMissingResourcesEntriesToResourceFile
        /// <summary>
        /// Adds the missing resources entries to resource file.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        protected void AddMissingResourcesEntriesToResourceFile()
        {
            // Update Resources
            ResourceAssigner stringAssigner = new ResourceAssigner(ResourceManager);
            string fileName = ResourceManager.ResourceDirectory + "\\_" + Name + ".xml";

            ResourceAssigner imageAssigner = new ResourceAssigner(ImageResourceManager);
            fileName = AppConfig.ApplicationPath + "\\Resources\\"
                       + Name
                       + ".resources";
        }
        #endregion

        #region AbortAndClose

        public virtual void AbortAndClose()
        {
        }
        #endregion

        #region Buffer

        public virtual void Buffer()
        {
        }
        #endregion

        #region BufferAndClose

        public virtual void BufferAndClose()
        {
            Close();
        }
        #endregion

        #region Delete

        public virtual void Delete()
        {
        }
        #endregion

        #region DeleteAndClose

        public virtual void DeleteAndClose()
        {
            Close();
        }
        #endregion

        #region Save

        public virtual void Save()
        {
        }
        #endregion

        #region SaveAndClose

        public virtual void SaveAndClose()
        {
            Close();
        }
        #endregion

        #region Lock

        /// <summary>
        /// Lockes this instance and its child controls
        /// </summary>
        public void Lock()
        {
            if (HasChildren)
            {
                foreach (Control control in Controls)
                {
                    Lock(control);
                }
            }
        }

        /// <summary>
        /// Lock the given control
        /// </summary>
        /// <param name="control">The control.</param>
        private void Lock(Control control)
        {
            // Lock control if its currently possible to
            IIQControl lockableControl = control as IIQControl;
            if (lockableControl != null)
            {
                lockableControl.Lock();
            }

            // lock child controls
            if (control.HasChildren
                // but exclude the ones that are locking themselves behind the scenes...
                && (!(control is IQDropDownPanel))
                && (!(control is IQCustomFieldList)))
            {
                foreach (Control childControl in control.Controls)
                {
                    Lock(childControl);
                }
            }
        }

        #endregion

        #region Unlock

        /// <summary>
        /// Unlocks this instance and its child controls
        /// </summary>
        public void Unlock()
        {
            if (HasChildren)
            {
                foreach (Control control in Controls)
                {
                    Unlock(control);
                }
            }
        }

        /// <summary>
        /// Unlock the given control
        /// </summary>
        /// <param name="control">The control.</param>
        private void Unlock(Control control)
        {
            // Unlock control if its currently possible to
            IIQControl lockableControl = control as IIQControl;
            if (lockableControl != null)
            {
                lockableControl.Unlock();
            }

            // unlock child controls
            if (control.HasChildren
                // but exclude the ones that are unlocking themselves behind the scenes...
                && (!(control is IQDropDownPanel))
                && (!(control is IQCustomFieldList)))
            {
                foreach (Control childControl in control.Controls)
                {
                    Unlock(childControl);
                }
            }
        }

        #endregion

        #region Print

        // Prints an image of the view; the image is not scaled to the paper size.
        public void Print()
        {
            try
            {
                PrintDocument prndoc = new PrintDocument();
                prndoc.PrintPage += printDocument_PrintPage;
                if (prndoc != null)
                {
                    PrintDialog printDialog = new PrintDialog();
                    printDialog.Document = prndoc;
                    printDialog.PrintToFile = false;
                    printDialog.AllowSelection = true;
                    printDialog.UseEXDialog = true;
                    if (printDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        prndoc.Print();
                    }
                }
            }
            catch (Exception exp)
            {
                // Any print failure is only shown to the user in a message box; it is not
                // rethrown.
                MessageBox.Show(exp.Message, @IQResourceManager.StringResources.GetString("GARRATO_APP_TITLE"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The bitmap has the form's own size, and it is drawn at offset 15,50 on the page
            // without scaling. Anything past the printable area is cut off.
            Bitmap thumbnail = new Bitmap(Width, Height);
            DrawToBitmap(thumbnail, e.PageBounds);

            e.Graphics.DrawImage(thumbnail, new Point(15 ,50));
        }

        #endregion

        #region SetErrorProvider

        /// <summary>
        /// Sets the error provider.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="message">The message.</param>
        public void SetErrorProvider(Control control, string message)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new StringArgumentNullOrEmptyException("message");
            }

            CurrentErrorProvider.SetError(control, message);
        }

        #endregion

        #region RemoveErrorProvider

        /// <summary>
        /// Removes the error provider.
        /// </summary>
        /// <param name="control">The control.</param>
        public void RemoveErrorProvider(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            CurrentErrorProvider.RemoveError(control);
        }

        #endregion

        #region IsValid

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsValid()
        {
            // The flag is true only while the control tree is being walked, so handlers can tell a
            // full view check from a normal focus change.
            _isValidating = true;
            ValidateControls(this);
            _isValidating = false;

            // set focus to current form for validating event 'lost focus' checks
            Focus();

            // ViewIsValid is raised only when no control error is set. All subscribers share one
            // args object, and the value it holds after the last handler decides the result.
            if (CurrentErrorProvider.HasErrors == false)
            {
                if (ViewIsValid != null)
                {
                    ViewIsValidEventArgs args = new ViewIsValidEventArgs();
                    ViewIsValid(this, args);
                    return args.IsValid;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Validates the controls
        /// </summary>
        /// <param name="parentControl">The parent control.</param>
        private void ValidateControls(Control parentControl)
        {
            // These control types end the walk here, and none of their children are validated
            // either.
            if (parentControl is IQCustomFieldList
                || parentControl is IQCommentPanel
                || parentControl is IQDropDownButton)
            {
                return;
            }

            // Radio buttons, hidden controls and controls that cannot take focus are not validated
            // themselves, but the walk still goes on into their children below.
            if (!(parentControl is IQBusinessObjectRadioButton)
                && !(parentControl is IQRadioButton)
                && parentControl.Visible && parentControl.CanFocus)
            {
                CancelEventArgs e = new CancelEventArgs();
                MethodInfo validatingControlMethod = GetValidatingMethod(parentControl);
                // The protected OnValidating and OnValidated of each control are invoked through
                // reflection, so its Validating and Validated handlers run without focus moving
                // through the form. The Cancel value of the event args is never read, and a
                // failure counts only if a handler sets an error on CurrentErrorProvider.
                validatingControlMethod.Invoke(parentControl, new object[] { e });

                MethodInfo validatedControlMethod = GetValidatedMethod(parentControl);
                validatedControlMethod.Invoke(parentControl, new object[] { EventArgs.Empty });
            }

            if (parentControl.HasChildren)
            {
                foreach (Control childControl in parentControl.Controls)
                {
                    ValidateControls(childControl);
                }
            }
        }

        /// <summary>
        /// Gets the validating method.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        private MethodInfo GetValidatingMethod(Control control)
        {
            Type controltype = control.GetType();

            // The cache is static and keyed by control type, so all views share it. If a type has
            // no matching method, the null result is cached too, and the ContainsKey check returns
            // it on later calls. Hashtable.Add throws on a duplicate key, so the lookup must stay
            // ahead of the Add.
            if (ValidatingCache.ContainsKey(controltype))
            {
                return ValidatingCache[controltype] as MethodInfo;
            }

            MethodInfo MethInfo = controltype.GetMethod("OnValidating",
                                                        BusinessObjectBindingFlags.InstanceMethods,
                                                        null,
                                                        new Type[] { typeof(CancelEventArgs) },
                                                        new ParameterModifier[] { new ParameterModifier(1) }
                                                        );
            ValidatingCache.Add(controltype, MethInfo);

            return MethInfo;
        }

        /// <summary>
        /// Gets the validated method.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        private MethodInfo GetValidatedMethod(Control control)
        {
            Type controltype = control.GetType();

            if (ValidatedCache.ContainsKey(controltype))
            {
                return ValidatedCache[controltype] as MethodInfo;
            }

            MethodInfo MethInfo = controltype.GetMethod("OnValidated",
                                                        BusinessObjectBindingFlags.InstanceMethods,
                                                        null,
                                                        new Type[] { typeof(EventArgs) },
                                                        new ParameterModifier[] { new ParameterModifier(1) }
                                                        );
            ValidatedCache.Add(controltype, MethInfo);

            return MethInfo;
        }

        #endregion

        #region ToFront

        /// <summary>
        /// Sets the current view on the top of all others.
        /// TopMost is reset once the view has been shown.
        /// </summary>
        public void SetTopMost()
		{
            var currentState = WindowState;
            TopMost = true;
            WindowState = currentState;

            // topmost is a sticky property, so we set it to false again:
		    Shown += (s, e) => { TopMost = false; };
        }

        /// <summary>
        /// Restores the view if minimized and brings it to the front.
        /// </summary>
        public void ToFront()
        {
            // BringToFront and Activate do not restore a minimized window, so it is restored
            // first.
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            BringToFront();
            Activate();
            Focus();
        }

        /// <summary>
        /// Iterate child controls and remove all their events
        /// </summary>
        /// <param name="controls">Child controls including all custom controls</param>
        private void DisposeChildControls(Control.ControlCollection controls)
        {
            foreach (Control childControl in controls)
            {
                IQEventRemover eventRemover = new IQEventRemover(childControl);
                eventRemover.RemoveEvents();

                if (childControl.HasChildren)
                {
                    DisposeChildControls(childControl.Controls);
                }
            }
        }

        /// <summary>
        /// Sets the cursor on Control of all action in within the current thread
        /// </summary>
        /// <param name="cursor">Cursor.WaitCursor, Cursors.Default, whatever you like.</param>
        protected void SetCursor(Cursor cursor)
        {
            IQAppDomain.Invoke(new Action(delegate
            {
                this.Cursor = cursor;
            }));
        }
        #endregion


        #region Debug stuff
        ~IQView()
        {
        }
        #endregion

        /// <summary>
        /// Assigns Resource Data to this instance of a <see cref="Control"/> object
        /// </summary>
        /// <param name="resourceManager">A preloaded resource manager containing appropriate data
        /// for this <see cref="Control"/> and one or more children</param>
        /// <param name="resourcePraefix">Current Prefix for retrieving resource data.
        /// Normally a combination of <see cref="System.Reflection.Assembly"/> name + the object
        /// instances FQN</param>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (string.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            if (DesignMode == false)
            {
                // A missing key leaves Text as it is.
                string resourceKey = resourcePraefix + "_Text";
                if (resourceManager.Contains(resourceKey))
                {
                    Text = resourceManager.GetString(resourceKey);
                }
            }
        }

        #region Writes Text Resource Data
        /// <summary>
        /// Writes Resource Data implementing <see cref="Control"/> children recursively
        /// </summary>
        /// <param name="resourceManager">A preloaded resource manager containing appropriate data
        /// for this <see cref="Control"/> and one or more children</param>
        /// <param name="writer">A resourceWriter</param>
        /// <param name="resourcePraefix">Current Prefix for retrieving resource data.
        /// Normally a combination of <see cref="System.Reflection.Assembly"/> name + the object
        /// instances FQN</param>
        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if (String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            if (DesignMode == false)
            {
                // We only will take care of Text Resources and achieve typification by the name of the resource.
                string resourceKey = resourcePraefix + Name + "_Text";
                if (resourceManager.Contains(resourceKey) == false)
                {
                    writer.AddResource(resourceKey, Text);
                }
            }
        }
        #endregion

        #endregion
    }
}
