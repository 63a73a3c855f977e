using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Shows a file through the preview handler the system registers for its extension (the
    /// handlers the file explorer uses). Where no handler is registered, or it cannot be started,
    /// a message says that no preview is available.
    /// </summary>
    public class IQPreviewHandlerHost : Control
    {
        private const string PreviewHandlerKey = "shellex\\{8895b1c6-b41f-4c1c-a562-0d564250836f}";
        private readonly IQResourceManager _resourceManager;
        private readonly Label _message;
        private object _handlerObject;
        private IPreviewHandler _handler;

        public IQPreviewHandlerHost(IQResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
            _message = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Visible = false };
            Controls.Add(_message);
        }

        /// <summary>
        /// Gets the message shown instead of a preview, or null while a preview is shown.
        /// </summary>
        public string Message
        {
            get { return _message.Visible ? _message.Text : null; }
        }

        /// <summary>
        /// Opens the file in its preview handler.
        /// </summary>
        public void Open(string file)
        {
            Unload();
            Guid handlerId = GetPreviewHandlerId(Path.GetExtension(file));
            if (handlerId == Guid.Empty)
            {
                ShowMessage("NO_PREVIEW_AVAILABLE");
                return;
            }

            try
            {
                Type handlerType = Type.GetTypeFromCLSID(handlerId, true);
                _handlerObject = Activator.CreateInstance(handlerType);
                IInitializeWithFile withFile = _handlerObject as IInitializeWithFile;
                if (withFile == null)
                {
                    ShowMessage("NO_PREVIEW_AVAILABLE");
                    return;
                }

                withFile.Initialize(file, 0);
                _handler = (IPreviewHandler)_handlerObject;
                Rectangle bounds = ClientRectangle;
                _handler.SetWindow(Handle, ref bounds);
                _handler.DoPreview();
            }
            catch (Exception)
            {
                Unload();
                ShowMessage("NO_PREVIEW_AVAILABLE");
            }
        }

        /// <summary>
        /// The class id of the preview handler registered for the extension, or an empty id.
        /// </summary>
        private static Guid GetPreviewHandlerId(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return Guid.Empty;
            }

            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension + "\\" + PreviewHandlerKey))
                {
                    Guid id;
                    return key != null && Guid.TryParse(key.GetValue(null) as string, out id) ? id : Guid.Empty;
                }
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }

        private void ShowMessage(string resourceKey)
        {
            _message.Text = _resourceManager != null ? _resourceManager.GetString(resourceKey) : resourceKey;
            _message.Visible = true;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_handler != null)
            {
                Rectangle bounds = ClientRectangle;
                _handler.SetRect(ref bounds);
            }
        }

        private void Unload()
        {
            _message.Visible = false;
            if (_handler != null)
            {
                try
                {
                    _handler.Unload();
                }
                catch (Exception)
                {
                }
                _handler = null;
            }

            if (_handlerObject != null && Marshal.IsComObject(_handlerObject))
            {
                Marshal.FinalReleaseComObject(_handlerObject);
            }
            _handlerObject = null;
        }

        protected override void Dispose(bool disposing)
        {
            Unload();
            base.Dispose(disposing);
        }

        [ComImport]
        [Guid("b7d14566-0509-4cce-a71f-0a554233bd9b")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithFile
        {
            void Initialize([MarshalAs(UnmanagedType.LPWStr)] string pszFilePath, uint grfMode);
        }
    }
}
