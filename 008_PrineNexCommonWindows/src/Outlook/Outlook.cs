/*
 * Declares a small part of the Outlook object model as embedded COM interop types. Code can reach
 * folders, the session, explorers, sync objects, free/busy strings and the item-added event
 * without a full interop assembly. Each interface is bound to its COM counterpart by Guid and each
 * member by DispId, so those numbers decide which call is made, not the names. TypeIdentifier
 * marks the types as equivalent to the same Outlook types declared elsewhere. Only the members
 * declared here can be called through these interfaces.
 */
namespace Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A folder, declaring only its Items collection and StoreID.
    /// </summary>
    [ComImport, Guid("00063006-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface MAPIFolder
    {
        [DispId(0x3100)]
        Outlook.Items Items
        {
            // The getter repeats the property's DispId and returns Items as a COM interface
            // pointer.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3100)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(0x3108)]
        string StoreID
        {
            // The store id comes back as a BSTR and is marshaled to a string.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3108)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// The application object: Session and GetNamespace both yield a NameSpace, and Explorers gives
    /// the explorer collection.
    /// </summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Application
    {
        [DispId(0xf00b)]
        Outlook.NameSpace Session
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0xf00b)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Type travels to Outlook as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(272)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Outlook.NameSpace GetNamespace([In, MarshalAs(UnmanagedType.BStr)] string Type);

        [DispId(281)]
        Outlook.Explorers Explorers
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(281)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// A collection of sync objects, read through Count and Item.
    /// </summary>
    [ComImport, Guid("00063086-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface SyncObjects
    {
        [DispId(80)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(80)]
            get;
        }

        /// <summary>
        /// The index is boxed into a VARIANT, so the object parameter is passed through unchanged
        /// in type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(81)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Outlook.SyncObject Item([In, MarshalAs(UnmanagedType.Struct)] object Index);
    }

    /// <summary>
    /// The numeric values must match Outlook's; olOriginator is 0 and olTo is 1 even though they
    /// are listed last.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.OlMailRecipientType")]
    public enum OlMailRecipientType
    {
        olCC = 2,
        olBCC = 3,
        olOriginator = 0,
        olTo = 1
    }

    /// <summary>
    /// The save formats are matched by number, not by their order here.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.OlSaveAsType")]
    public enum OlSaveAsType
    {
        olDoc = 4,
        olHTML = 5,
        olMSG = 3,
        olRTF = 1,
        olTemplate = 2,
        olTXT = 0,
        olVCal = 7,
        olVCard = 6
    }

    /// <summary>
    /// Attachment kinds, valued as Outlook defines them, starting at 1.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.OlAttachmentType")]
    public enum OlAttachmentType
    {
        olByReference = 4,
        olByValue = 1,
        olEmbeddeditem = 5,
        olOLE = 6
    }

    /// <summary>
    /// Close behavior for an inspector, where olSave is zero.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.OlInspectorClose")]
    public enum OlInspectorClose
    {
        olDiscard = 1,
        olPromptForSave = 2,
        olSave = 0
    }

    /// <summary>
    /// A recipient, declaring only FreeBusy.
    /// </summary>
    [ComImport, Guid("00063045-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Recipient
    {
        /// <summary>
        /// MinPerChar sets the minutes covered by each returned character; CompleteFormat is
        /// optional and passed as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6f)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FreeBusy([In] DateTime Start, [In] int MinPerChar, [In, Optional, MarshalAs(UnmanagedType.Struct)] object CompleteFormat);
    }

    /// <summary>
    /// Source interface for Items events; ComEventInterface ties ItemAdd to the ItemsEvents sink so
    /// handlers attach with +=.
    /// </summary>
    [ComImport, Guid("00063077-0000-0000-C000-000000000046"), ComEventInterface(typeof(Outlook.ItemsEvents), typeof(Outlook.ItemsEvents)), TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.ItemsEvents_Event")]
    public interface ItemsEvents_Event
    {
        event Outlook.ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    /// <summary>
    /// The IDispatch sink whose ItemAdd, at DispId 0xf001, receives the event; it shares its Guid
    /// with ItemsEvents_Event.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("00063077-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface ItemsEvents
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xf001)]
        void ItemAdd([In, MarshalAs(UnmanagedType.IDispatch)] object Item);
    }

    /// <summary>
    /// Handler signature for ItemAdd; the new item arrives as an IDispatch object.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.ItemsEvents_ItemAddEventHandler")]
    public delegate void ItemsEvents_ItemAddEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object Item);
}
