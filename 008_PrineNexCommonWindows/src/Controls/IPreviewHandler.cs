/*
 * Declares the Windows shell IPreviewHandler COM interface so a managed window can host a file
 * preview.
 */
namespace PrineNex.Common.Windows.Controls
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// The IID and the IUnknown base must match the shell's definition, and methods must stay in
    /// this order because calls go by vtable slot.
    /// </summary>
    [ComImport]
    [Guid("8895b1c6-b41f-4c1c-a562-0d564250836f")] //IPreviewHandler
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IPreviewHandler
    {
        void SetWindow(IntPtr hwnd, ref Rectangle rect);
        void SetRect(ref Rectangle rect);
        void DoPreview();
        void Unload();
        void SetFocus();
        void QueryFocus(out IntPtr phwnd);
        /// <summary>
        /// PreserveSig hands back the raw HRESULT as a uint instead of throwing, so a not-handled
        /// result can be checked.
        /// </summary>
        [PreserveSig]
        uint TranslateAccelerator(ref Message pmsg);
    }
}
