namespace DevExpress.Web.ASPxRichEdit.Forms {
    
    
    /// <summary>
    ///MultiLevelNumberingListDialog 的类。
    ///</summary>
    /// <remarks>
    ///对此类型的更改可能会导致数据丢失或不正确的代码行为。
    ///</remarks>
    public partial class MultiLevelNumberingListDialog : global::DevExpress.Web.ASPxRichEdit.Internal.RichEditDialogUserControl {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        public MultiLevelNumberingListDialog() {
            this.AppRelativeVirtualPath = "~/MultiLevelNumberingListDialog.ascx";
            if ((global::DevExpress.Web.ASPxRichEdit.Forms.MultiLevelNumberingListDialog.__initialized == false)) {
                global::DevExpress.Web.ASPxRichEdit.Forms.MultiLevelNumberingListDialog.__initialized = true;
            }
        }
        
        /// <summary>
        ///上下文对象。
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///上下文对象。
        ///</summary>
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        /// <summary>
        ///lblLevel 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblLevel;
        
        private static bool __initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblLevel() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblLevel = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblLevel";
            return @__ctrl;
        }
        
        /// <summary>
        ///lbLevel 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxListBox lbLevel;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control3(global::DevExpress.Web.ListBoxClientSideEvents @__ctrl) {
            @__ctrl.SelectedIndexChanged = "function(s, e) { curDialog.SetEditedLevel(s.GetValue()); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxListBox __BuildControllbLevel() {
            global::DevExpress.Web.ASPxListBox @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxListBox();
            this.lbLevel = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lbLevel";
            @__ctrl.ClientInstanceName = "_dxeLbLevel";
            @__ctrl.CssClass = "dxreMultiLevelNumberingListBox";
            this.__BuildControl__control3(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblNumberFormat 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblNumberFormat;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblNumberFormat() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblNumberFormat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblNumberFormat";
            return @__ctrl;
        }
        
        /// <summary>
        ///txbNumberFormat 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxTextBox txbNumberFormat;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control4(global::DevExpress.Web.TextBoxClientSideEvents @__ctrl) {
            @__ctrl.LostFocus = "function(s, e) { curDialog.OnNumberFormatChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxTextBox __BuildControltxbNumberFormat() {
            global::DevExpress.Web.ASPxTextBox @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxTextBox();
            this.txbNumberFormat = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "txbNumberFormat";
            @__ctrl.ClientInstanceName = "_dxeTxbNumberFormat";
            @__ctrl.CssClass = "dxreDlgEditorLong";
            this.__BuildControl__control4(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///btnFont 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxButton btnFont;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control5(global::DevExpress.Web.ButtonClientSideEvents @__ctrl) {
            @__ctrl.Click = "function(s, e) { curDialog.ShowServiceFontForm(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxButton __BuildControlbtnFont() {
            global::DevExpress.Web.ASPxButton @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxButton();
            this.btnFont = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "btnFont";
            @__ctrl.AutoPostBack = false;
            @__ctrl.CssClass = "dxreDlgEditorShort";
            this.__BuildControl__control5(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblNumberStyle 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblNumberStyle;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblNumberStyle() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblNumberStyle = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblNumberStyle";
            return @__ctrl;
        }
        
        /// <summary>
        ///cbxNumberStyle 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxComboBox cbxNumberStyle;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control6(global::DevExpress.Web.ComboBoxClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnNumberStyleChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxComboBox __BuildControlcbxNumberStyle() {
            global::DevExpress.Web.ASPxComboBox @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxComboBox();
            this.cbxNumberStyle = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "cbxNumberStyle";
            @__ctrl.ClientInstanceName = "_dxeCbxNumberStyle";
            @__ctrl.CssClass = "dxreDlgEditorLong";
            @__ctrl.ValueType = typeof(int);
            this.__BuildControl__control6(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblStartAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblStartAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblStartAt() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblStartAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblStartAt";
            return @__ctrl;
        }
        
        /// <summary>
        ///spnStartAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxSpinEdit spnStartAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control7(global::DevExpress.Web.SpinEditClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnStartAtChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxSpinEdit __BuildControlspnStartAt() {
            global::DevExpress.Web.ASPxSpinEdit @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxSpinEdit();
            this.spnStartAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "spnStartAt";
            @__ctrl.ClientInstanceName = "_dxeSpnStartAt";
            @__ctrl.DecimalPlaces = 0;
            @__ctrl.MinValue = new decimal(new int[] {
                    0,
                    0,
                    0,
                    0});
            @__ctrl.CssClass = "dxreDlgEditorShort";
            this.__BuildControl__control7(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblNumberPosition 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblNumberPosition;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblNumberPosition() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblNumberPosition = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblNumberPosition";
            return @__ctrl;
        }
        
        /// <summary>
        ///cbxNumberPosition 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxComboBox cbxNumberPosition;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control8(global::DevExpress.Web.ComboBoxClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnNumberPositionChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxComboBox __BuildControlcbxNumberPosition() {
            global::DevExpress.Web.ASPxComboBox @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxComboBox();
            this.cbxNumberPosition = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "cbxNumberPosition";
            @__ctrl.ClientInstanceName = "_dxeCbxNumberPosition";
            @__ctrl.CssClass = "dxreDlgEditorLong";
            @__ctrl.ValueType = typeof(int);
            this.__BuildControl__control8(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblAlignedAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblAlignedAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblAlignedAt() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblAlignedAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblAlignedAt";
            return @__ctrl;
        }
        
        /// <summary>
        ///spnAlignedAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxSpinEdit spnAlignedAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control9(global::DevExpress.Web.SpinEditClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnAlignedValueChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxSpinEdit __BuildControlspnAlignedAt() {
            global::DevExpress.Web.ASPxSpinEdit @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxSpinEdit();
            this.spnAlignedAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "spnAlignedAt";
            @__ctrl.ClientInstanceName = "_dxeSpnAlignedAt";
            @__ctrl.DecimalPlaces = 2;
            @__ctrl.Increment = new decimal(new int[] {
                    1,
                    0,
                    0,
                    65536});
            @__ctrl.CssClass = "dxreDlgEditorShort";
            this.__BuildControl__control9(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblTextIndentAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblTextIndentAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblTextIndentAt() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblTextIndentAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblTextIndentAt";
            return @__ctrl;
        }
        
        /// <summary>
        ///spnIndentAt 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxSpinEdit spnIndentAt;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control10(global::DevExpress.Web.SpinEditClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnIndentValueChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxSpinEdit __BuildControlspnIndentAt() {
            global::DevExpress.Web.ASPxSpinEdit @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxSpinEdit();
            this.spnIndentAt = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "spnIndentAt";
            @__ctrl.ClientInstanceName = "_dxeSpnIndentAt";
            @__ctrl.DecimalPlaces = 2;
            @__ctrl.Increment = new decimal(new int[] {
                    1,
                    0,
                    0,
                    65536});
            @__ctrl.CssClass = "dxreDlgEditorShort";
            this.__BuildControl__control10(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///lblFollowNumberWith 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxLabel lblFollowNumberWith;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxLabel __BuildControllblFollowNumberWith() {
            global::DevExpress.Web.ASPxLabel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxLabel();
            this.lblFollowNumberWith = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "lblFollowNumberWith";
            return @__ctrl;
        }
        
        /// <summary>
        ///cbxFollowNumberWith 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxComboBox cbxFollowNumberWith;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control11(global::DevExpress.Web.ComboBoxClientSideEvents @__ctrl) {
            @__ctrl.ValueChanged = "function(s, e) { curDialog.OnFollowNumberWithChanged(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxComboBox __BuildControlcbxFollowNumberWith() {
            global::DevExpress.Web.ASPxComboBox @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxComboBox();
            this.cbxFollowNumberWith = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "cbxFollowNumberWith";
            @__ctrl.ClientInstanceName = "_dxeCbxFollowNumberWith";
            @__ctrl.CssClass = "dxreDlgEditorLong";
            @__ctrl.ValueType = typeof(int);
            this.__BuildControl__control11(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///SelectButton 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxButton SelectButton;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control12(global::DevExpress.Web.ButtonClientSideEvents @__ctrl) {
            @__ctrl.Click = "function(s, e) { ASPx.DialogComplete(1); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxButton __BuildControlSelectButton() {
            global::DevExpress.Web.ASPxButton @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxButton();
            this.SelectButton = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "SelectButton";
            @__ctrl.AutoPostBack = false;
            @__ctrl.CssClass = "dxreDlgFooterBtn";
            @__ctrl.CausesValidation = false;
            this.__BuildControl__control12(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///CancelButton 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxButton CancelButton;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control13(global::DevExpress.Web.ButtonClientSideEvents @__ctrl) {
            @__ctrl.Click = "function(s, e) { curDialog.ShowNumberingListForm(); }";
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxButton __BuildControlCancelButton() {
            global::DevExpress.Web.ASPxButton @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxButton();
            this.CancelButton = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "CancelButton";
            @__ctrl.AutoPostBack = false;
            @__ctrl.CssClass = "dxreDlgFooterBtn";
            @__ctrl.CausesValidation = false;
            this.__BuildControl__control13(@__ctrl.ClientSideEvents);
            return @__ctrl;
        }
        
        /// <summary>
        ///PanelContent 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.PanelContent PanelContent;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.PanelContent __BuildControlPanelContent() {
            global::DevExpress.Web.PanelContent @__ctrl;
            @__ctrl = new global::DevExpress.Web.PanelContent();
            this.PanelContent = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ID = "PanelContent";
            global::DevExpress.Web.ASPxLabel __ctrl1;
            __ctrl1 = this.__BuildControllblLevel();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
            global::DevExpress.Web.ASPxListBox __ctrl2;
            __ctrl2 = this.__BuildControllbLevel();
            @__parser.AddParsedSubObject(__ctrl2);
            global::DevExpress.Web.ASPxLabel __ctrl3;
            __ctrl3 = this.__BuildControllblNumberFormat();
            @__parser.AddParsedSubObject(__ctrl3);
            global::DevExpress.Web.ASPxTextBox __ctrl4;
            __ctrl4 = this.__BuildControltxbNumberFormat();
            @__parser.AddParsedSubObject(__ctrl4);
            global::DevExpress.Web.ASPxButton __ctrl5;
            __ctrl5 = this.__BuildControlbtnFont();
            @__parser.AddParsedSubObject(__ctrl5);
            global::DevExpress.Web.ASPxLabel __ctrl6;
            __ctrl6 = this.__BuildControllblNumberStyle();
            @__parser.AddParsedSubObject(__ctrl6);
            global::DevExpress.Web.ASPxComboBox __ctrl7;
            __ctrl7 = this.__BuildControlcbxNumberStyle();
            @__parser.AddParsedSubObject(__ctrl7);
            global::DevExpress.Web.ASPxLabel __ctrl8;
            __ctrl8 = this.__BuildControllblStartAt();
            @__parser.AddParsedSubObject(__ctrl8);
            global::DevExpress.Web.ASPxSpinEdit __ctrl9;
            __ctrl9 = this.__BuildControlspnStartAt();
            @__parser.AddParsedSubObject(__ctrl9);
            global::DevExpress.Web.ASPxLabel __ctrl10;
            __ctrl10 = this.__BuildControllblNumberPosition();
            @__parser.AddParsedSubObject(__ctrl10);
            global::DevExpress.Web.ASPxComboBox __ctrl11;
            __ctrl11 = this.__BuildControlcbxNumberPosition();
            @__parser.AddParsedSubObject(__ctrl11);
            global::DevExpress.Web.ASPxLabel __ctrl12;
            __ctrl12 = this.__BuildControllblAlignedAt();
            @__parser.AddParsedSubObject(__ctrl12);
            global::DevExpress.Web.ASPxSpinEdit __ctrl13;
            __ctrl13 = this.__BuildControlspnAlignedAt();
            @__parser.AddParsedSubObject(__ctrl13);
            global::DevExpress.Web.ASPxLabel __ctrl14;
            __ctrl14 = this.__BuildControllblTextIndentAt();
            @__parser.AddParsedSubObject(__ctrl14);
            global::DevExpress.Web.ASPxSpinEdit __ctrl15;
            __ctrl15 = this.__BuildControlspnIndentAt();
            @__parser.AddParsedSubObject(__ctrl15);
            global::DevExpress.Web.ASPxLabel __ctrl16;
            __ctrl16 = this.__BuildControllblFollowNumberWith();
            @__parser.AddParsedSubObject(__ctrl16);
            global::DevExpress.Web.ASPxComboBox __ctrl17;
            __ctrl17 = this.__BuildControlcbxFollowNumberWith();
            @__parser.AddParsedSubObject(__ctrl17);
            global::DevExpress.Web.ASPxButton __ctrl18;
            __ctrl18 = this.__BuildControlSelectButton();
            @__parser.AddParsedSubObject(__ctrl18);
            global::DevExpress.Web.ASPxButton __ctrl19;
            __ctrl19 = this.__BuildControlCancelButton();
            @__parser.AddParsedSubObject(__ctrl19);
            @__ctrl.SetRenderMethodDelegate(new global::System.Web.UI.RenderMethod(this.__RenderPanelContent));
            return @__ctrl;
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __RenderPanelContent(global::System.Web.UI.HtmlTextWriter __w, global::System.Web.UI.Control parameterContainer) {
__w.Write("\r\n            <table id=\"dxMultiLevelNumberingListForm\" class=\"dxreDlgMultiLevelNumberingListForm\" ");
__w.Write(global::DevExpress.Web.Internal.RenderUtils.GetTableSpacings(this, 0, 0));
__w.Write(">\r\n                <tr>\r\n                    <td class=\"dxreDlgContentCell\">\r\n                        <table class=\"dxreDlgMarkupTable dxreDlgTableWidth\">\r\n                            <tr>\r\n                                <td class=\"dxreDlgCaptionCell\">\r\n                                    <table>\r\n                                        <tr>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[0].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[1].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                    </table>\r\n                                </td>\r\n                                <td class=\"dxreDlgCaptionCell\">\r\n                                    <table class=\"dxreDlgMarkupTable dxreDlgTableWidth\">\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgCaptionCell\">\r\n                                                ");
 parameterContainer.Controls[2].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"2\">\r\n                                                ");
 parameterContainer.Controls[3].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[4].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgCaptionCell\">\r\n                                                ");
 parameterContainer.Controls[5].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[6].RenderControl(__w); 
__w.Write("\r\n                                            </td>\r\n                                            <td class=\"dxreDlgRight\">\r\n                                                ");
 parameterContainer.Controls[7].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[8].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgCaptionCell\">\r\n                                                ");
 parameterContainer.Controls[9].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[10].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                            <td class=\"dxreDlgRight\">\r\n                                                ");
 parameterContainer.Controls[11].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[12].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgEmptyLine\"></td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"2\" class=\"dxreDlgRight\">\r\n                                                ");
 parameterContainer.Controls[13].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                            <td>\r\n                                                ");
 parameterContainer.Controls[14].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgCaptionCell\">\r\n                                                ");
 parameterContainer.Controls[15].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                        <tr>\r\n                                            <td colspan=\"3\" class=\"dxreDlgRight\">\r\n                                                ");
 parameterContainer.Controls[16].RenderControl(__w);
__w.Write("\r\n                                            </td>\r\n                                        </tr>\r\n                                    </table>\r\n                                </td>\r\n                            </tr>\r\n                        </table>\r\n                    </td>\r\n                </tr>\r\n                <tr>\r\n                    <td class=\"dxreDlgFooter\">\r\n                        ");
 parameterContainer.Controls[17].RenderControl(__w); 
__w.Write("\r\n                        ");
 parameterContainer.Controls[18].RenderControl(__w); 
__w.Write("\r\n                    </td>\r\n                </tr>\r\n            </table>\r\n        ");
        }
        
        /// <summary>
        ///MainPanel 控件。
        ///</summary>
        /// <remarks>
        ///自动生成的字段。
        ///若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        ///</remarks>
        protected global::DevExpress.Web.ASPxPanel MainPanel;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControl__control2(global::DevExpress.Web.PanelCollection @__ctrl) {
            global::DevExpress.Web.PanelContent __ctrl1;
            __ctrl1 = this.__BuildControlPanelContent();
            @__ctrl.Add(__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private global::DevExpress.Web.ASPxPanel __BuildControlMainPanel() {
            global::DevExpress.Web.ASPxPanel @__ctrl;
            @__ctrl = new global::DevExpress.Web.ASPxPanel();
            this.MainPanel = @__ctrl;
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            @__ctrl.ApplyStyleSheetThemeInternal();
            @__ctrl.ID = "MainPanel";
            @__ctrl.Width = new global::System.Web.UI.WebControls.Unit(100D, global::System.Web.UI.WebControls.UnitType.Percentage);
            @__ctrl.DefaultButton = "SelectButton";
            this.__BuildControl__control2(@__ctrl.PanelCollection);
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        private void __BuildControlTree(global::DevExpress.Web.ASPxRichEdit.Forms.MultiLevelNumberingListDialog @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<script type=\"text/javascript\" id=\"dxss_REMultiLevelNumberingListDialog\">\r\n    var curDialog = ASPxClientRichEdit.getActiveDialog();\r\n</script>\r\n\r\n"));
            global::DevExpress.Web.ASPxPanel __ctrl1;
            __ctrl1 = this.__BuildControlMainPanel();
            @__parser.AddParsedSubObject(__ctrl1);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Suppress FxCop check", "")]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
