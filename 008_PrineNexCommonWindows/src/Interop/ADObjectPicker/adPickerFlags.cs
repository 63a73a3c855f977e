using System;

namespace PrineNex.Common.Windows.ADObjectPicker
{
    /// <summary>
    /// Object kinds the picker offers in up-level (Active Directory) domains.
    /// </summary>
    [Flags]
    public enum adPickerUplevelFilter
    {
        ADPICKER_UPLEVELFILTER_INCLUDE_WELLKNOWN_PRINCIPALS = 0x1,
        ADPICKER_UPLEVELFILTER_FILTER_UNTRUSTED_DOMAINS = 0x2
    }

    /// <summary>
    /// Object kinds the picker offers in down-level (pre-Active Directory) domains.
    /// </summary>
    [Flags]
    public enum adPickerDownlevelFilter
    {
        ADSPLT_FILTER_DOWNLEVEL_INCLUDE_GLOBAL_GROUPS = 0x1,
        ADSPLT_FILTER_DOWNLEVEL_ADD_WELLKNOWN_PRINCIPALS = 0x2,
        ADSPLT_FILTER_DOWNLEVEL_FILTER_UNTRUSTED_DOMAINS = 0x4
    }

    /// <summary>
    /// What the picker searches: users and the kinds of groups, and where.
    /// </summary>
    [Flags]
    public enum adPickerScopeType
    {
        ADPICKER_SCOPETYPE_USER = 0x1,
        ADSPLT_SCOPE_BUILTIN_GROUPS = 0x2,
        ADSPLT_SCOPE_DEFAULT_GLOBAL_GROUPS = 0x4,
        ADSPLT_SCOPE_DEFAULT_UNIVERSAL_GROUPS = 0x8,
        ADSPLT_SCOPE_DL_ONLY = 0x10,
        ADSPLT_SCOPE_GLOBAL_ONLY = 0x20,
        ADSPLT_SCOPE_DOMSPLIT = 0x40,
        ADSPLT_SCOPE_FOREIGN_ONLY = 0x80,
        ADSPLT_SCOPE_FOREST_SPLIT = 0x100,
        ADSPLT_SCOPE_GC = 0x200,
        ADSPLT_SCOPE_IGNORE_ROOT = 0x400
    }

    /// <summary>
    /// How the search scope is shown.
    /// </summary>
    [Flags]
    public enum adPickerScopeFormat
    {
        ADPICKER_SCOPEFORMAT_SERVER = 0x1
    }

    [Flags]
    public enum adPickerOptions
    {
        ADPICKER_MULTISELECT = 0x1
    }

    /// <summary>
    /// Form of the returned values: ADS paths, with or without the server.
    /// </summary>
    [Flags]
    public enum adPickerReturnFormat
    {
        ADPICKER_RETURNFORMAT_SERVER = 0x1,
        ADSPLT_RETURNFORMAT_ADSPATH = 0x2
    }
}
