/*
 * Shows one comment business object as a header with author, creation time and buttons, a
 * read-only short-description box while collapsed, and a rich edit control that gets the note text
 * the first time it is expanded. CreateNewComment reads the header values by reflection, using
 * property names given by the caller, and keeps the comment and the remaining names; the Collapsed
 * setter and the change-state button depend on that state, so CreateNewComment must run first. The
 * editor is taken from IQControlsCache on first access of ReMain and inserted into the table
 * layout at runtime. The delete button only raises CommentDeleted, so the owner removes the
 * comment. Dispose detaches event subscribers by reflection before the usual component cleanup.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Export;
using PrineNex.Common.Data;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Utils;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ControlsCache(5)]
    public partial class IQCommentPanel : UserControl, IIQControl
    {
        /// <summary>
        /// Hosting view, resolved lazily from the containing form. The result is cached only when
        /// FindForm returns an IQView, so a panel that is not yet on such a form retries on the
        /// next read and returns null meanwhile.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    var parentView = FindForm() as IQView;
                    if (parentView != null) _currentView = parentView.CurrentView;
                }
                return _currentView;
            }
        }

        private IQView _currentView;
        private BusinessObject _currentComment; //current BO
        /// <summary>
        /// Property names that Collapsed uses later to read the note (RTF first, then plain text)
        /// and the short description by reflection; they stay null until CreateNewComment has run.
        /// </summary>
        private string _noteRtfPropertyName;
        private string _notePropertyName;
        private string _shortDescriptionPropertyName;

        /// <summary>
        /// Event definition used to process delete event request
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="comment"></param>
        public delegate void CommentDeleteHandler(object sender, BusinessObject comment);

        /// <summary>
        /// Raised by the delete button with CurrentComment, which is null if CreateNewComment was
        /// never called.
        /// </summary>
        public event CommentDeleteHandler CommentDeleted;

        private RichEditControl _reMain;

        public RichEditControl ReMain
        {
            get
            {
                if (_reMain == null)
                {
                    // The editor comes from the shared controls cache and is configured here. The
                    // layout of the panel and the table stays suspended until it has been added,
                    // so the property changes do not each trigger a relayout.
                    _reMain = IQControlsCache.Instance.GetControlFromCache<RichEditControl>();
                    tlpMain.SuspendLayout();
                    SuspendLayout();
                    _reMain.ActiveViewType = RichEditViewType.Simple;
                    _reMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                    // Spanning all five columns in row 2, the only row with a 100 percent style,
                    // lets the editor fill the width and take the height left over between the
                    // short description and the divider line.
                    tlpMain.SetColumnSpan(_reMain, 5);
                    _reMain.Dock = DockStyle.Fill;
                    _reMain.DragDropMode = DragDropMode.Manual;
                    _reMain.Location = new System.Drawing.Point(3, 73);
                    _reMain.Margin = new Padding(3, 1, 3, 3);
                    _reMain.Name = "reMain";
                    _reMain.Options.HorizontalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
                    _reMain.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
                    _reMain.ReadOnly = true;
                    _reMain.TabIndex = 2;
                    _reMain.Text = "richEditControl1";
                    // Hidden until Collapsed is set to false; while collapsed, the
                    // short-description box is shown instead.
                    _reMain.Visible = false;
                    tlpMain.Controls.Add(_reMain, 0, 2);
                    tlpMain.ResumeLayout();
                    ResumeLayout(false);
                    PerformLayout();

                    ReMain.PopupMenuShowing += reMain_PopupMenuShowing;
                    ReMain.EmptyDocumentCreated += reMain_EmptyDocumentCreated;
                    ReMain.BeforeExport += reMain_BeforeExport;
                    ReMain.UnhandledException += reMain_UnhandledException;
                    // Starting from an empty document lets the IsEmpty check in the Collapsed
                    // setter treat the note as not yet loaded.
                    ReMain.CreateNewDocument(false);
                }
                return _reMain;
            }
        }

        public IQCommentPanel()
        {
            // InitializeComponent has to run before ReMain is touched, because the getter adds the
            // editor to tlpMain. Reading ReMain here creates the editor as the panel is built.
            InitializeComponent();
            ReMain.PopupMenuShowing += reMain_PopupMenuShowing;
            ReMain.EmptyDocumentCreated += reMain_EmptyDocumentCreated;
            ReMain.BeforeExport += reMain_BeforeExport;
            ReMain.UnhandledException += reMain_UnhandledException;
            ReMain.CreateNewDocument(false);
        }




        public TextBox TxtShortDescription
        {
            get { return txtShortDescritpion;  }
        }

        /// <summary>
        /// Exposed through the SimpleButton base type so callers (and SetColor) can reach its
        /// Appearance settings.
        /// </summary>
        public DevExpress.XtraEditors.SimpleButton BtnChangeState
        {
            get { return btnChangeState;  }
        }

        public BusinessObject CurrentComment
        {
            get { return _currentComment; }
        }

        private string ShortDescriptionPropertyName
        {
            get { return _shortDescriptionPropertyName; }
        }

        private string NoteRtfPropertyName
        {
            get { return _noteRtfPropertyName; }
        }

        private string NotePropertyName
        {
            get { return _notePropertyName; }
        }

        private bool _collapsed = true;

        public bool Collapsed
        {
            get { return _collapsed; }
            // Switches between the two views. For example, the field starts as true; the first
            // click sets false, which shows the editor, loads the note and sizes it, and a second
            // click sets true, which shows the short description again. The loaded document is
            // kept while collapsed, so expanding again skips the load.
            set
            {
                try
                {
                    SuspendLayout();
                    if (value)
                    {
                        btnPrint.Enabled = false;
                        ReMain.Visible = false;
                        txtShortDescritpion.Visible = true;
                        btnChangeState.Image = Properties.Resources.navigate_close;

                        // Re-reads the short description from the business object, so later
                        // changes to that property show up whenever the panel collapses.
                        var prop = CurrentComment.GetType().GetProperty(ShortDescriptionPropertyName);
                        if (prop != null)
                        {
                            var val = prop.GetValue(CurrentComment, null);
                            if (val is string) txtShortDescritpion.Text = val.ToString();
                        }
                    }
                    else
                    {
                        Cursor.Current = Cursors.WaitCursor;

                        try
                        {
                            btnPrint.Enabled = true;

                            txtShortDescritpion.Visible = false;
                            ReMain.Visible = true;
                            btnChangeState.Image = Properties.Resources.navigate_open;

                            // Lazy load. The RTF property wins when it exists and holds a string.
                            // The plain note is tried only when the RTF property exists but its
                            // value is not a string, such as null. If no RTF property is found at
                            // all, nothing is loaded.
                            if (ReMain.Document == null || ReMain.Document.IsEmpty)
                            {
                                //Lazy loading the note text
                                var prop = CurrentComment.GetType().GetProperty(NoteRtfPropertyName);
                                if (prop != null)
                                {
                                    var val = prop.GetValue(CurrentComment, null);
                                    if (val is string)
                                    {
                                        ReMain.ResetText();
                                        ReMain.RtfText = val.ToString();
                                    }
                                    else
                                    {
                                        prop = CurrentComment.GetType().GetProperty(NotePropertyName);
                                        if (prop != null)
                                        {
                                            var noteValue = prop.GetValue(CurrentComment, null);
                                            if (noteValue is string)
                                            {
                                                ReMain.ResetText();
                                                ReMain.Text = noteValue.ToString();
                                            }
                                        }
                                    }
                                }
                            }

                            // Sizing runs after loading so that the height follows the actual
                            // content; it also runs again on later expands.
                            SetAutoSize();
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }
                    }
                }
                finally
                {
                    // Set in finally, so the field records the requested state even when loading
                    // threw, and the layout is always resumed.
                    _collapsed = value;
                    ResumeLayout();
                    this.PerformLayout();
                }
            }
        }

        /// <summary>
        /// Delete permission is just the enabled state of the delete button; Lock and Unlock set
        /// it.
        /// </summary>
        public bool IsDeleteAllowed
        {
            get { return btnDelete.Enabled; }
            set { btnDelete.Enabled = value; }
        }


        void reMain_BeforeExport(object sender, BeforeExportEventArgs e)
        {
            // Only RTF exports are changed: embedded objects are written without an additional
            // metafile copy. Other exporters pass through untouched.
            var options = e.Options as RtfDocumentExporterOptions;
            if (options != null)
            {
                options.Compatibility.DuplicateObjectAsMetafile = false;
            }
        }

        void reMain_UnhandledException(object sender, RichEditUnhandledExceptionEventArgs e)
        {
            // Editor errors are shown with the app title only when a hosting view is known.
            // Handled is set in every case, so without a view the error is dropped silently.
            if (e.Exception != null && CurrentView != null)
            {
                var appTitle = CurrentView.ResourceManager.GetString("GARRATO_APP_TITLE");
                MessageBox.Show(e.Exception.Message,
                                appTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
            e.Handled = true;
        }

        void reMain_EmptyDocumentCreated(object sender, EventArgs e)
        {
            // Opens and closes a character-properties update over the whole range of each new
            // empty document without changing any property in between.
            var characterProperties = ReMain.Document.BeginUpdateCharacters(ReMain.Document.Range);
            ReMain.Document.EndUpdateCharacters(characterProperties);
        }

        /// <summary>
        /// Calculates the height of all controls and sets the height of the comment panel accordingly
        /// </summary>
        /// <param name="maxSize">The max size.</param>
        private void SetAutoSize(uint maxSize = 2000)
        {
            SuspendLayout();
            ReMain.SuspendLayout();
            try
            {
                // The content height plus 15 pixels of room. For example, 300 gives 315, which is
                // under the default 2000, so the editor becomes 315 high with no scrollbar; 2100
                // gives 2115, so the editor is capped at 2000 and the scrollbar becomes automatic.
                var neededHeight = ReMain.CalculateContentHeight() + 15;

                if (neededHeight > maxSize) //too high -> align the text at the top
                {
                    ReMain.Height = (int)maxSize;
                    ReMain.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Auto;
                }
                else //just the right height
                {
                    ReMain.Height = neededHeight;
                    ReMain.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
                }
                // Always scrolls back to the top, so a capped note starts at its first line.
                ReMain.VerticalScrollPosition = 0;
            }
            catch (Exception)
            {
                // If measuring fails for any reason, the editor falls back to the maximum height
                // with a scrollbar so that the text stays reachable.
                ReMain.Height = (int)maxSize;
                ReMain.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Auto;
            }
            finally
            {
                ReMain.ResumeLayout();
                ResumeLayout();
            }
        }

        /// <summary>
        /// remove the context menu from the richEditControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reMain_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            //Exception preventing
            e.Menu.Visible = false;
            // Hides and empties the menu, so right-clicking the editor shows no context menu.
            e.Menu.HidePopup();
            e.Menu.Items.Clear();
        }

        /// <summary>
        /// initially creates the new Comment panel
        /// </summary>
        public void CreateNewComment(BusinessObject comment, string createdByPropertyName, string createdDateTimePropertyName, string shortDescriptionPropertyName, string notePropertyName, string noteRtfPropertyName)
        {
            //Used to find the properties by name without knowing the type
            var prop = comment.GetType().GetProperty(createdByPropertyName);
            // If a property is missing or its value has the wrong type, the label keeps its
            // designer text.
            if (prop != null)
            {
                var val = prop.GetValue(comment, null);
                if (val is string)
                {
                    lblCreatedBy.Text = val.ToString();
                    // Long names are cut to fit. For example, a 75-character name becomes its
                    // first 60 characters plus "...", 63 in all.
                    if (lblCreatedBy.Text.Length > 60) //Fit in the panel
                    {
                        lblCreatedBy.Text = lblCreatedBy.Text.Substring(0, 60) + "...";
                    }
                }
            }

            prop = comment.GetType().GetProperty(createdDateTimePropertyName);
            if (prop != null)
            {
                var val = prop.GetValue(comment, null);
                if (val is DateTime)
                {
                    string datePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                    datePattern += " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    // The current culture's long date and short time patterns are joined with a
                    // space and embedded in a composite format string, so the DateTime is printed
                    // in that combined pattern.
                    lblCreatedDateTime.Text = string.Format("{0:" + datePattern + "}", val);
                }
            }

            prop = comment.GetType().GetProperty(shortDescriptionPropertyName);
            if (prop != null)
            {
                var val = prop.GetValue(comment, null);
                if (val is string)
                {
                    txtShortDescritpion.Text = val.ToString();
                }
            }

            // Only the names needed later are kept. The author and date names are used once above,
            // so a change to those properties after this call is not reflected.
            _currentComment = comment;
            _noteRtfPropertyName = noteRtfPropertyName;
            _notePropertyName = notePropertyName;
            _shortDescriptionPropertyName = shortDescriptionPropertyName;
            
        }

        /// <summary>
        /// Open or close the comment panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeState_Click(object sender, EventArgs e)
        {
            // Prevents the Collapsed setter from running before CreateNewComment has supplied a
            // comment.
            if (CurrentComment == null) return;
            Collapsed = !Collapsed;
        }

        /// <summary>
        /// Delete the current comment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Without subscribers, clicking delete does nothing.
            if (CommentDeleted != null) CommentDeleted(this, CurrentComment);
        }

        /// <summary>
        /// highlights the comment while the mouse is over a button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            // Highlighting happens only while the delete button is visible. The print button
            // shares these handlers, so hovering over either colours the whole panel with the
            // current Outlook style's selection colour.
            if (!btnDelete.Visible) return;
            var color = Windows.Outlook.OutlookAppConfig.CurrentStyle.GetSelectionColor();
            BackColor = color;
            ReMain.Views.SimpleView.BackColor = color;
            txtShortDescritpion.BackColor = color;
        }

        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            if (!btnDelete.Visible) return;
            // Restores the fixed defaults (transparent panel, window-coloured editor and box), not
            // any colour set earlier through SetColor.
            BackColor = System.Drawing.Color.Transparent;
            ReMain.Views.SimpleView.BackColor = System.Drawing.SystemColors.Window;
            txtShortDescritpion.BackColor = System.Drawing.SystemColors.Window;
        }

       

        /// <summary>
        /// Locks the Deleteing of comments
        /// </summary>
        public void Lock()
        {
            // Disables the delete button, so CommentDeleted cannot be raised from the UI.
            IsDeleteAllowed = false;
        }

        /// <summary>
        /// Unlocks the deleting of comments
        /// </summary>
        public void Unlock()
        {
            IsDeleteAllowed = true;
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Previews the editor's current document. The print button is enabled only while
                // the panel is expanded.
                ReMain.ShowPrintPreview();
            }
            catch (Exception ex)
            {
                // Failures are reported with the app title read from the hosting view's resources.
                MessageBox.Show(ex.Message,
                                CurrentView.ResourceManager.GetString("GARRATO_APP_TITLE"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies one colour to the panel, the editor's simple view, the short-description box and
        /// the change-state button.
        /// </summary>
        public void SetColor(System.Drawing.Color color)
        {
            BackColor = color;
            ReMain.Views.SimpleView.BackColor = color;
            TxtShortDescription.BackColor = color;
            BtnChangeState.Appearance.BackColor = color;
        }

        protected override void Dispose(bool disposing)
        {
            //Remove all event handlers
            foreach (EventInfo c in this.GetType().GetEvents())
            {
                // For each public event, looks for a private instance field with the same name,
                // which is how a field-like event such as CommentDeleted stores its handlers.
                // Events with no such field are skipped.
                var handlerField = this.GetType().GetField(c.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (handlerField != null)
                {
                    var @delegate = (handlerField.GetValue(this) as Delegate);
                    if (@delegate != null)
                    {
                        Delegate[] eventHandlers = @delegate.GetInvocationList();
                        foreach (var e in eventHandlers)
                        {
                            // Calls the event's remove accessor for each subscribed handler, so
                            // subscribers are released as the panel is disposed.
                            c.GetRemoveMethod().Invoke(this, new Object[] { e });
                        }
                    }
                }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Drops the cached view after base disposal, so the disposed panel no longer
            // references it.
            _currentView = null;
        }
    }
}
