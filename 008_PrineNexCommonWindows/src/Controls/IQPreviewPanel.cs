/*
 * Shows a preview of a file inside the panel: an image in a picture box, plain text in a rich text
 * box, or an IQPreviewHandlerHost for any other extension. While loading, or when loading fails,
 * the panel shows a centred message label instead. LoadFromFile first clears the previous content
 * through Unload. It works out whether the file is missing inside IQAppDomain.BeginInvoke, then
 * builds the matching control inside IQAppDomain.Invoke. PrepareDonwload and BeginLoad take a
 * function that returns a file path. They run it either on a button click or after a 300 ms delay,
 * and pass its result to LoadFromFile.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using PrineNex.Common.Telemetry;
using PrineNex.Common.Resources;
using PrineNex.Common.Threading;
using PrineNex.Common.Utils;

namespace PrineNex.Common.Windows.Controls
{
    public class IQPreviewPanel : UserControl
    {
        private IQPreviewHandlerHost _previewHandlerHost = null;
        private IQPictureBox _pictureBox = null;
        private IQRichTextBox _textBox = null;

        /// <summary>
        /// Set by LoadFromFile and cleared only in the finally block of its inner Invoke. While it
        /// is set, further LoadFromFile calls are dropped, not queued.
        /// </summary>
        private bool _isLoading;
        private ActionDelayer _delayedCaller;

        public IQResourceManager ResourceManager { get { return IQResourceManager.StringResources; } }


        /// <summary>
        /// Created on first access; BeginLoad is its only user.
        /// </summary>
        protected ActionDelayer DelayedCaller
        {
            get
            {
                if (_delayedCaller == null) _delayedCaller = new ActionDelayer();
                return _delayedCaller;
            }
        }

        public void LoadFromFile(string file)
        {
            if (_isLoading == true) return;
            _isLoading = true;

            // The previous preview is disposed before the loading message replaces it.
            Unload();

            SetMessage(ResourceManager.GetString("PREVIEW_LOADING"));
           

            IQAppDomain.BeginInvoke(() =>
            {
                // The file counts as missing when the string is null or empty, or when it is
                // neither a well-formed URI string nor an existing file. A well-formed URI
                // therefore passes this check even though File.Exists is false for it.
                bool fileMissing = String.IsNullOrEmpty(file) || (!Uri.IsWellFormedUriString(file, UriKind.RelativeOrAbsolute) && !File.Exists(file));
                IQAppDomain.Invoke(() =>
                {
                    try
                    {
                        if (fileMissing == true)
                        {
                            SetMessage(ResourceManager.GetString("NO_PREVIEW_AVAILABLE"));
                            // The finally block still runs after this return, so _isLoading is
                            // reset for the next call.
                            return;
                        }

                        string ext = Path.GetExtension(file);
                        // Lowercasing lets ".JPG" match the image branch. A path with no extension
                        // yields an empty string and falls through to AddPreviewControl.
                        ext = ext.ToLower();

                        if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".tif" || ext == ".tiff" || ext == ".gif")
                            AddImageControl(file);
                        else if (ext == ".txt" || ext == ".cs" || ext == ".log" || ext == ".reg")
                            AddTextControl(file);
                        else
                            AddPreviewControl(file);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from building a control is logged and then shown as a
                        // message followed by the path. The loading message stays visible until
                        // this replaces it.
                        EventLogger.WriteEntry(ex);
                        SetMessage(ex.Message + " (" + file + ")");
                    }
                    finally
                    {
                        _isLoading = false;
                    }
                });

            });
        }

        /// <summary>
        /// Each call builds a new label, and AddControl swaps out whatever the panel currently
        /// shows.
        /// </summary>
        private void SetMessage(string message)
        {
            IQLabel label = new IQLabel();
            label.AutoSize = true;
            label.Text = message;
            AddControl(label, Color.White);
        }
        
        private void AddImageControl(string file)
        {
            _pictureBox = new IQPictureBox();
            _pictureBox.BackColor = Color.White;
            _pictureBox.BorderStyle = BorderStyle.None;
            _pictureBox.Dock = DockStyle.Fill;
            // The loaded Image stays referenced by the picture box and is disposed in Unload.
            Image image = Image.FromFile(file);
            _pictureBox.Size = image.Size;
            _pictureBox.Image = image;

            // Zoom is used when the image is taller or wider than the panel. For example, an
            // 800x600 image in a 640x480 panel is zoomed, while a smaller image is centred at its
            // own size.
            _pictureBox.SizeMode = this.Height < image.Height || this.Width < image.Width ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.CenterImage;

            AddControl(_pictureBox, Color.White);
        }

        private void AddPreviewControl(string file)
        {
            try
            {
                // Drawing is resumed in finally even if Open throws. ClearControls runs only after
                // Open succeeds, so on failure the loading label stays until the caller's catch
                // replaces it.
                this.SuspendDrawing();
                _previewHandlerHost = new IQPreviewHandlerHost(ResourceManager);
                _previewHandlerHost.Dock = DockStyle.Fill;
                _previewHandlerHost.Size = this.Size;
                _previewHandlerHost.Open((string)file);

                ClearControls();
                this.Controls.Add(_previewHandlerHost);
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        private void AddTextControl(string file)
        {
            try
            {
                this.SuspendDrawing();
                
                _textBox = new IQRichTextBox();
                _textBox.Dock = DockStyle.Fill;
                _textBox.Text = File.ReadAllText(file);
                _textBox.ToolBarVisible = false;
                _textBox.Lock();

                // The text is read fully into memory before the old content is removed.
                ClearControls();
                this.Controls.Add(_textBox);
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        private void AddControl(Control item, Color backColor)
        {
            try
            {
                this.SuspendDrawing();
               
                IQTableLayoutPanel border = new IQTableLayoutPanel();
                // The types are compared exactly, so a subclass of IQLabel or IQOutlookButton does
                // not match either branch.
                if (item.GetType() == typeof(IQLabel) || item.GetType() == typeof(IQOutlookButton))
                {

                    // In a 3x3 grid, the outer rows and columns split the spare space 50/50 and
                    // the middle cell sizes to the item, which centres it.
                    border.ColumnCount = 3;
                    border.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                    border.ColumnStyles.Add(new ColumnStyle());
                    border.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                    border.Controls.Add(item, 1, 1);
                    border.Dock = DockStyle.Fill;
                    border.RowCount = 3;
                    border.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    border.RowStyles.Add(new RowStyle());
                    border.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    border.BackColor = backColor;
                }
                else if (item.GetType() == typeof(IQPictureBox))
                {
                    // The outer tracks size to their content and the middle cell takes 100% of the
                    // space, so the picture box fills almost the whole panel.
                    border.ColumnCount = 3;
                    border.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    border.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    border.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    border.Controls.Add(item, 1, 1);
                    border.Dock = DockStyle.Fill;
                    border.RowCount = 3;
                    border.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    border.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                    border.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    border.BackColor = backColor;
                }

                // The new wrapper is built before the old content is removed, and both steps run
                // inside one suspended-drawing block.
                ClearControls();
                this.Controls.Add(border);
            }
            finally
            {
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Each content control is disposed and its field set to null, so a later Unload or Dispose
        /// skips it. The picture's Image is disposed explicitly before the box itself.
        /// </summary>
        public void Unload()
        {
            try
            {
                this.SuspendDrawing();
                
                //dispose prev. handler
                if (_previewHandlerHost != null)
                {
                    _previewHandlerHost.Dispose();
                    _previewHandlerHost = null;
                }

                //dispose picture
                if (_pictureBox != null)
                {
                    if (_pictureBox.Image != null)
                    {
                        _pictureBox.Image.Dispose();
                        _pictureBox.Image = null;
                    }
                    _pictureBox.Dispose();
                    _pictureBox = null;
                }

                //dispose textbox
                if (_textBox != null)
                {
                    _textBox.Dispose();
                    _textBox = null;
                }

                // This also removes the table-layout wrappers that hold message labels and the
                // picture box, and disposes them.
                ClearControls();
            }
            finally
            {

                this.ResumeDrawing();
            }
        }

        public void PrepareDonwload(Func<string> downloadFunc)
        {
            // The button is an IQOutlookButton, so AddControl centres it in the panel as it does a
            // message.
            var noPreviewControl = new IQOutlookButton { Activated = false, Dock = DockStyle.Top, AutoSize = true, Text =  ResourceManager.GetString("btnDownLoadPreview_text")};
            // The click shows the loading message and calls downloadFunc inside
            // IQAppDomain.BeginInvoke. It then loads the returned path through LoadFromFile inside
            // IQAppDomain.Invoke. If the download throws, the exception is logged and its message
            // is shown.
            noPreviewControl.Click += (e, s) => 
            {
                SetMessage(ResourceManager.GetString("PREVIEW_LOADING"));

                IQAppDomain.BeginInvoke(() =>
                    {
                        try
                        {
                            var file = downloadFunc();
                            IQAppDomain.Invoke(() =>
                            {
                                LoadFromFile(file);
                            });
                        }
                        catch (Exception ex)
                        {
                            EventLogger.WriteEntry(ex);
                            IQAppDomain.Invoke(() =>
                            {
                                SetMessage(ex.Message);
                            });
                        }
                    });
            };
            AddControl(noPreviewControl, Color.Transparent);
        }

        public void BeginLoad(Func<string> downloadFunc)
        {
            SetMessage(ResourceManager.GetString("PREVIEW_LOADING"));
            // The same download-then-load sequence as the button click, started by ActionDelayer
            // after 300 ms instead of by a click.
            DelayedCaller.ExecuteDelayed(() =>
            {
                try
                {
                    var file = downloadFunc();
                    IQAppDomain.Invoke(() =>
                    {
                        LoadFromFile(file);
                    });
                }
                catch (Exception ex)
                {
                    EventLogger.WriteEntry(ex);
                    IQAppDomain.Invoke(() =>
                    {
                        SetMessage(ex.Message);
                    });
                }
            }, TimeSpan.FromMilliseconds(300));
        }

        /// <summary>
        /// The controls are copied to an array before Clear so they can still be visited
        /// afterwards. Only IQTableLayoutPanel wrappers are disposed here; the preview host,
        /// picture box and text box are disposed by Unload, which holds their references.
        /// </summary>
        private void ClearControls()
        {
            Control[] removed = new Control[this.Controls.Count];
            this.Controls.CopyTo(removed, 0);
            this.Controls.Clear();
            foreach (Control c in removed)
                if (c is IQTableLayoutPanel) c.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Unload runs whatever the disposing flag is, before the base class tears down the
            // control.
            Unload();
            base.Dispose(disposing);
        }
    }
}
