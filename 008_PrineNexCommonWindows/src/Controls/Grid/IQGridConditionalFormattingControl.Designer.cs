namespace PrineNex.Common.Windows.Controls.Grid
{
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class IQGridConditionalFormattingControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Diese Methode ist für die Unterstützung des Designers erforderlich.
        /// Der Inhalt der Methode muss nicht mit dem Code-Editor geändert werden.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.ddpCondition = new IQDropDownPanel();
            this.tblCondition = new IQTableLayoutPanel();
            this.tbExtendedCondition = new IQPanel();
            this.tlpExtendedCondition = new IQTableLayoutPanel();
            this.lblExtendedCondtion = new IQLabel();
            this.txtExtendedCondition = new IQTextBox();
            this.btnExtendedConditionDialog = new System.Windows.Forms.Button();
            this.tbSimpleCondition = new IQPanel();
            this.tlpSimpleCondition = new IQTableLayoutPanel();
            this.lblSimpleConditionColumn = new IQLabel();
            this.lblSimpleCondition = new IQLabel();
            this.lblSimpleConditionValue1 = new IQLabel();
            this.lblSimpleConditionValue2 = new IQLabel();
            this.cbSimpleConditionColumn = new IQDropDownList();
            this.cbSimpleCondition = new IQDropDownList();
            this.ctlSimpleConditionValue1 = new System.Windows.Forms.Control();
            this.ctlSimpleConditionValue2 = new System.Windows.Forms.Control();
            this.ddpFormat = new IQDropDownPanel();
            this.tblFormat = new IQTableLayoutPanel();
            this.chkFormatApplyToRow = new IQCheckBox();
            this.pgcFormatConditionalFormating = new IQPropertyGridControl();
            this.cbFormatColumnApply = new IQDropDownList();
            this.lblFormatColumnApply = new IQLabel();
            this.tlpMain = new IQTableLayoutPanel();
            this.btnDeleteCondition = new IQButton();
            this.ddpCondition.Content.SuspendLayout();
            this.ddpCondition.SuspendLayout();
            this.tblCondition.SuspendLayout();
            this.tbExtendedCondition.SuspendLayout();
            this.tlpExtendedCondition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtExtendedCondition.Properties)).BeginInit();
            this.tbSimpleCondition.SuspendLayout();
            this.tlpSimpleCondition.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSimpleConditionColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSimpleCondition.Properties)).BeginInit();
            this.ddpFormat.Content.SuspendLayout();
            this.ddpFormat.SuspendLayout();
            this.tblFormat.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pgcFormatConditionalFormating)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFormatColumnApply.Properties)).BeginInit();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // ddpCondition
            // 
            this.ddpCondition.AutoSize = true;
            this.ddpCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ddpCondition.BackColor = System.Drawing.Color.Transparent;
            this.ddpCondition.Closable = true;
            this.ddpCondition.Collapsable = false;
            // 
            // ddpCondition.Content
            // 
            this.ddpCondition.Content.AutoSize = true;
            this.ddpCondition.Content.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ddpCondition.Content.BorderColor = System.Drawing.Color.Transparent;
            this.ddpCondition.Content.Controls.Add(this.tblCondition);
            this.ddpCondition.Content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ddpCondition.Content.Location = new System.Drawing.Point(0, 38);
            this.ddpCondition.Content.Name = "ContentPanel";
            this.ddpCondition.Content.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.ddpCondition.Content.Size = new System.Drawing.Size(359, 131);
            this.ddpCondition.Content.TabIndex = 2;
            this.ddpCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ddpCondition.Headline = "Condition";
            this.ddpCondition.Location = new System.Drawing.Point(3, 3);
            this.ddpCondition.Name = "ddpCondition";
            this.ddpCondition.Size = new System.Drawing.Size(359, 169);
            this.ddpCondition.TabIndex = 0;
            // 
            // tblCondition
            // 
            this.tblCondition.AutoSize = true;
            this.tblCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tblCondition.ColumnCount = 1;
            this.tblCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblCondition.Controls.Add(this.tbExtendedCondition, 0, 1);
            this.tblCondition.Controls.Add(this.tbSimpleCondition, 0, 0);
            this.tblCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblCondition.Location = new System.Drawing.Point(8, 0);
            this.tblCondition.Margin = new System.Windows.Forms.Padding(0);
            this.tblCondition.Name = "tblCondition";
            this.tblCondition.RowCount = 2;
            this.tblCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCondition.Size = new System.Drawing.Size(351, 131);
            this.tblCondition.TabIndex = 2;
            // 
            // tbExtendedCondition
            // 
            this.tbExtendedCondition.AutoSize = true;
            this.tbExtendedCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tbExtendedCondition.BackColor = System.Drawing.Color.Transparent;
            this.tbExtendedCondition.BorderColor = System.Drawing.Color.Transparent;
            this.tbExtendedCondition.Controls.Add(this.tlpExtendedCondition);
            this.tbExtendedCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbExtendedCondition.Location = new System.Drawing.Point(0, 104);
            this.tbExtendedCondition.Margin = new System.Windows.Forms.Padding(0);
            this.tbExtendedCondition.Name = "tbExtendedCondition";
            this.tbExtendedCondition.Size = new System.Drawing.Size(351, 27);
            this.tbExtendedCondition.TabIndex = 1;
            this.tbExtendedCondition.Text = "Extended";
            // 
            // tlpExtendedCondition
            // 
            this.tlpExtendedCondition.AutoSize = true;
            this.tlpExtendedCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpExtendedCondition.ColumnCount = 3;
            this.tlpExtendedCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpExtendedCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpExtendedCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpExtendedCondition.Controls.Add(this.lblExtendedCondtion, 0, 0);
            this.tlpExtendedCondition.Controls.Add(this.txtExtendedCondition, 1, 0);
            this.tlpExtendedCondition.Controls.Add(this.btnExtendedConditionDialog, 2, 0);
            this.tlpExtendedCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpExtendedCondition.Location = new System.Drawing.Point(0, 0);
            this.tlpExtendedCondition.Name = "tlpExtendedCondition";
            this.tlpExtendedCondition.RowCount = 2;
            this.tlpExtendedCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExtendedCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpExtendedCondition.Size = new System.Drawing.Size(351, 27);
            this.tlpExtendedCondition.TabIndex = 0;
            // 
            // lblExtendedCondtion
            // 
            this.lblExtendedCondtion.AutoSize = true;
            this.lblExtendedCondtion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblExtendedCondtion.Location = new System.Drawing.Point(3, 0);
            this.lblExtendedCondtion.Name = "lblExtendedCondtion";
            this.lblExtendedCondtion.Size = new System.Drawing.Size(59, 27);
            this.lblExtendedCondtion.TabIndex = 0;
            this.lblExtendedCondtion.Text = "Expression";
            this.lblExtendedCondtion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtExtendedCondition
            // 
            this.txtExtendedCondition.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtExtendedCondition.Location = new System.Drawing.Point(68, 3);
            this.txtExtendedCondition.MaxLength = 0;
            this.txtExtendedCondition.MinimumSize = new System.Drawing.Size(0, 21);
            this.txtExtendedCondition.Name = "txtExtendedCondition";
            this.txtExtendedCondition.Properties.AutoHeight = false;
            this.txtExtendedCondition.Properties.ReadOnly = true;
            this.txtExtendedCondition.ReadOnly = true;
            this.txtExtendedCondition.Size = new System.Drawing.Size(246, 21);
            this.txtExtendedCondition.TabIndex = 1;
            // 
            // btnExtendedConditionDialog
            // 
            this.btnExtendedConditionDialog.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnExtendedConditionDialog.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnExtendedConditionDialog.Location = new System.Drawing.Point(320, 3);
            this.btnExtendedConditionDialog.MinimumSize = new System.Drawing.Size(23, 0);
            this.btnExtendedConditionDialog.Name = "btnExtendedConditionDialog";
            this.btnExtendedConditionDialog.Size = new System.Drawing.Size(28, 21);
            this.btnExtendedConditionDialog.TabIndex = 2;
            this.btnExtendedConditionDialog.Text = "...";
            this.btnExtendedConditionDialog.UseVisualStyleBackColor = false;
            // 
            // tbSimpleCondition
            // 
            this.tbSimpleCondition.AutoSize = true;
            this.tbSimpleCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tbSimpleCondition.BackColor = System.Drawing.Color.Transparent;
            this.tbSimpleCondition.BorderColor = System.Drawing.Color.Transparent;
            this.tbSimpleCondition.Controls.Add(this.tlpSimpleCondition);
            this.tbSimpleCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbSimpleCondition.Location = new System.Drawing.Point(0, 0);
            this.tbSimpleCondition.Margin = new System.Windows.Forms.Padding(0);
            this.tbSimpleCondition.Name = "tbSimpleCondition";
            this.tbSimpleCondition.Size = new System.Drawing.Size(351, 104);
            this.tbSimpleCondition.TabIndex = 0;
            this.tbSimpleCondition.Text = "Simple";
            // 
            // tlpSimpleCondition
            // 
            this.tlpSimpleCondition.AutoSize = true;
            this.tlpSimpleCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpSimpleCondition.ColumnCount = 2;
            this.tlpSimpleCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpSimpleCondition.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpSimpleCondition.Controls.Add(this.lblSimpleConditionColumn, 0, 0);
            this.tlpSimpleCondition.Controls.Add(this.lblSimpleCondition, 0, 1);
            this.tlpSimpleCondition.Controls.Add(this.lblSimpleConditionValue1, 0, 2);
            this.tlpSimpleCondition.Controls.Add(this.lblSimpleConditionValue2, 0, 3);
            this.tlpSimpleCondition.Controls.Add(this.cbSimpleConditionColumn, 1, 0);
            this.tlpSimpleCondition.Controls.Add(this.cbSimpleCondition, 1, 1);
            this.tlpSimpleCondition.Controls.Add(this.ctlSimpleConditionValue1, 1, 2);
            this.tlpSimpleCondition.Controls.Add(this.ctlSimpleConditionValue2, 1, 3);
            this.tlpSimpleCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpSimpleCondition.Location = new System.Drawing.Point(0, 0);
            this.tlpSimpleCondition.Name = "tlpSimpleCondition";
            this.tlpSimpleCondition.RowCount = 4;
            this.tlpSimpleCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSimpleCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSimpleCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSimpleCondition.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSimpleCondition.Size = new System.Drawing.Size(351, 104);
            this.tlpSimpleCondition.TabIndex = 0;
            // 
            // lblSimpleConditionColumn
            // 
            this.lblSimpleConditionColumn.AutoSize = true;
            this.lblSimpleConditionColumn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSimpleConditionColumn.Location = new System.Drawing.Point(3, 0);
            this.lblSimpleConditionColumn.Name = "lblSimpleConditionColumn";
            this.lblSimpleConditionColumn.Size = new System.Drawing.Size(52, 26);
            this.lblSimpleConditionColumn.TabIndex = 0;
            this.lblSimpleConditionColumn.Text = "Column";
            this.lblSimpleConditionColumn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSimpleCondition
            // 
            this.lblSimpleCondition.AutoSize = true;
            this.lblSimpleCondition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSimpleCondition.Location = new System.Drawing.Point(3, 26);
            this.lblSimpleCondition.Name = "lblSimpleCondition";
            this.lblSimpleCondition.Size = new System.Drawing.Size(52, 26);
            this.lblSimpleCondition.TabIndex = 1;
            this.lblSimpleCondition.Text = "Condition";
            this.lblSimpleCondition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSimpleConditionValue1
            // 
            this.lblSimpleConditionValue1.AutoSize = true;
            this.lblSimpleConditionValue1.BackColor = System.Drawing.Color.Transparent;
            this.lblSimpleConditionValue1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSimpleConditionValue1.Location = new System.Drawing.Point(3, 52);
            this.lblSimpleConditionValue1.Name = "lblSimpleConditionValue1";
            this.lblSimpleConditionValue1.Size = new System.Drawing.Size(52, 26);
            this.lblSimpleConditionValue1.TabIndex = 2;
            this.lblSimpleConditionValue1.Text = "Value 1";
            this.lblSimpleConditionValue1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSimpleConditionValue2
            // 
            this.lblSimpleConditionValue2.AutoSize = true;
            this.lblSimpleConditionValue2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSimpleConditionValue2.Location = new System.Drawing.Point(3, 78);
            this.lblSimpleConditionValue2.Name = "lblSimpleConditionValue2";
            this.lblSimpleConditionValue2.Size = new System.Drawing.Size(52, 26);
            this.lblSimpleConditionValue2.TabIndex = 3;
            this.lblSimpleConditionValue2.Text = "Value 2";
            this.lblSimpleConditionValue2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbSimpleConditionColumn
            // 
            this.cbSimpleConditionColumn.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbSimpleConditionColumn.Location = new System.Drawing.Point(61, 3);
            this.cbSimpleConditionColumn.Name = "cbSimpleConditionColumn";
            this.cbSimpleConditionColumn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbSimpleConditionColumn.Size = new System.Drawing.Size(287, 20);
            this.cbSimpleConditionColumn.TabIndex = 4;
            // 
            // cbSimpleCondition
            // 
            this.cbSimpleCondition.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbSimpleCondition.Location = new System.Drawing.Point(61, 29);
            this.cbSimpleCondition.Name = "cbSimpleCondition";
            this.cbSimpleCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbSimpleCondition.Size = new System.Drawing.Size(287, 20);
            this.cbSimpleCondition.TabIndex = 5;
            // 
            // ctlSimpleConditionValue1
            // 
            this.ctlSimpleConditionValue1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ctlSimpleConditionValue1.Location = new System.Drawing.Point(61, 55);
            this.ctlSimpleConditionValue1.Name = "ctlSimpleConditionValue1";
            this.ctlSimpleConditionValue1.Size = new System.Drawing.Size(287, 20);
            this.ctlSimpleConditionValue1.TabIndex = 6;
            // 
            // ctlSimpleConditionValue2
            // 
            this.ctlSimpleConditionValue2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ctlSimpleConditionValue2.Location = new System.Drawing.Point(61, 81);
            this.ctlSimpleConditionValue2.Name = "ctlSimpleConditionValue2";
            this.ctlSimpleConditionValue2.Size = new System.Drawing.Size(287, 20);
            this.ctlSimpleConditionValue2.TabIndex = 7;
            // 
            // ddpFormat
            // 
            this.ddpFormat.AutoSize = true;
            this.ddpFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ddpFormat.BackColor = System.Drawing.Color.Transparent;
            this.ddpFormat.Collapsable = false;
            // 
            // ddpFormat.Content
            // 
            this.ddpFormat.Content.AutoSize = true;
            this.ddpFormat.Content.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ddpFormat.Content.BorderColor = System.Drawing.Color.Transparent;
            this.ddpFormat.Content.Controls.Add(this.tblFormat);
            this.ddpFormat.Content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ddpFormat.Content.Location = new System.Drawing.Point(0, 38);
            this.ddpFormat.Content.Name = "ContentPanel";
            this.ddpFormat.Content.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.ddpFormat.Content.Size = new System.Drawing.Size(359, 343);
            this.ddpFormat.Content.TabIndex = 2;
            this.ddpFormat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ddpFormat.Headline = "Format";
            this.ddpFormat.Location = new System.Drawing.Point(3, 178);
            this.ddpFormat.Name = "ddpFormat";
            this.ddpFormat.Size = new System.Drawing.Size(359, 381);
            this.ddpFormat.TabIndex = 1;
            // 
            // tblFormat
            // 
            this.tblFormat.AutoSize = true;
            this.tblFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tblFormat.ColumnCount = 2;
            this.tblFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblFormat.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblFormat.Controls.Add(this.chkFormatApplyToRow, 0, 0);
            this.tblFormat.Controls.Add(this.pgcFormatConditionalFormating, 0, 2);
            this.tblFormat.Controls.Add(this.cbFormatColumnApply, 1, 1);
            this.tblFormat.Controls.Add(this.lblFormatColumnApply, 0, 1);
            this.tblFormat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblFormat.Location = new System.Drawing.Point(8, 0);
            this.tblFormat.Name = "tblFormat";
            this.tblFormat.RowCount = 3;
            this.tblFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFormat.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblFormat.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblFormat.Size = new System.Drawing.Size(351, 343);
            this.tblFormat.TabIndex = 0;
            // 
            // chkFormatApplyToRow
            // 
            this.chkFormatApplyToRow.AutoSize = true;
            this.tblFormat.SetColumnSpan(this.chkFormatApplyToRow, 2);
            this.chkFormatApplyToRow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkFormatApplyToRow.Location = new System.Drawing.Point(3, 3);
            this.chkFormatApplyToRow.Name = "chkFormatApplyToRow";
            this.chkFormatApplyToRow.Size = new System.Drawing.Size(345, 17);
            this.chkFormatApplyToRow.TabIndex = 0;
            this.chkFormatApplyToRow.Text = "Apply To Row";
            // 
            // pgcFormatConditionalFormating
            // 
            this.tblFormat.SetColumnSpan(this.pgcFormatConditionalFormating, 2);
            this.pgcFormatConditionalFormating.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgcFormatConditionalFormating.Location = new System.Drawing.Point(3, 52);
            this.pgcFormatConditionalFormating.Name = "pgcFormatConditionalFormating";
            this.pgcFormatConditionalFormating.Size = new System.Drawing.Size(345, 288);
            this.pgcFormatConditionalFormating.TabIndex = 1;
            // 
            // cbFormatColumnApply
            // 
            this.cbFormatColumnApply.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbFormatColumnApply.Location = new System.Drawing.Point(51, 26);
            this.cbFormatColumnApply.Name = "cbFormatColumnApply";
            this.cbFormatColumnApply.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbFormatColumnApply.Size = new System.Drawing.Size(297, 20);
            this.cbFormatColumnApply.TabIndex = 2;
            // 
            // lblFormatColumnApply
            // 
            this.lblFormatColumnApply.AutoSize = true;
            this.lblFormatColumnApply.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFormatColumnApply.Location = new System.Drawing.Point(3, 23);
            this.lblFormatColumnApply.Name = "lblFormatColumnApply";
            this.lblFormatColumnApply.Size = new System.Drawing.Size(42, 26);
            this.lblFormatColumnApply.TabIndex = 3;
            this.lblFormatColumnApply.Text = "Column";
            this.lblFormatColumnApply.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tlpMain
            // 
            this.tlpMain.AutoSize = true;
            this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.Controls.Add(this.ddpCondition, 0, 0);
            this.tlpMain.Controls.Add(this.ddpFormat, 0, 1);
            this.tlpMain.Controls.Add(this.btnDeleteCondition, 0, 2);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(365, 591);
            this.tlpMain.TabIndex = 2;
            // 
            // btnDeleteCondition
            // 
            this.btnDeleteCondition.Activated = false;
            this.btnDeleteCondition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeleteCondition.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnDeleteCondition.AutoWidthInLayoutControl = true;
            this.btnDeleteCondition.Location = new System.Drawing.Point(257, 565);
            this.btnDeleteCondition.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.btnDeleteCondition.MinimumSize = new System.Drawing.Size(75, 0);
            this.btnDeleteCondition.Name = "btnDeleteCondition";
            this.btnDeleteCondition.Size = new System.Drawing.Size(102, 23);
            this.btnDeleteCondition.TabIndex = 1;
            this.btnDeleteCondition.Text = "Delete Formatting";
            this.btnDeleteCondition.ToolStripMenuItem = null;
            this.btnDeleteCondition.UseVisualStyleBackColor = true;
            // 
            // IQGridConditionalFormattingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tlpMain);
            this.Name = "IQGridConditionalFormattingControl";
            this.Size = new System.Drawing.Size(365, 591);
            this.ddpCondition.Content.ResumeLayout(false);
            this.ddpCondition.Content.PerformLayout();
            this.ddpCondition.ResumeLayout(false);
            this.ddpCondition.PerformLayout();
            this.tblCondition.ResumeLayout(false);
            this.tblCondition.PerformLayout();
            this.tbExtendedCondition.ResumeLayout(false);
            this.tbExtendedCondition.PerformLayout();
            this.tlpExtendedCondition.ResumeLayout(false);
            this.tlpExtendedCondition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtExtendedCondition.Properties)).EndInit();
            this.tbSimpleCondition.ResumeLayout(false);
            this.tbSimpleCondition.PerformLayout();
            this.tlpSimpleCondition.ResumeLayout(false);
            this.tlpSimpleCondition.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbSimpleConditionColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSimpleCondition.Properties)).EndInit();
            this.ddpFormat.Content.ResumeLayout(false);
            this.ddpFormat.Content.PerformLayout();
            this.ddpFormat.ResumeLayout(false);
            this.ddpFormat.PerformLayout();
            this.tblFormat.ResumeLayout(false);
            this.tblFormat.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pgcFormatConditionalFormating)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFormatColumnApply.Properties)).EndInit();
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region enums
        public enum ConditionType
        {
            USERCONDITION = 0,
            SYSTEMCONDITION = 1
        }
        #endregion

        #region controls
        internal IQDropDownPanel ddpCondition;
        internal IQPanel tbSimpleCondition;
        internal IQTableLayoutPanel tlpSimpleCondition;
        IQLabel lblSimpleConditionColumn;
        IQLabel lblSimpleCondition;
        IQLabel lblSimpleConditionValue1;
        internal IQLabel lblSimpleConditionValue2;
        internal IQDropDownList cbSimpleConditionColumn;
        internal IQPanel tbExtendedCondition;
        internal IQDropDownList cbSimpleCondition;
        internal System.Windows.Forms.Control ctlSimpleConditionValue1;
        internal System.Windows.Forms.Control ctlSimpleConditionValue2;
        IQTableLayoutPanel tlpExtendedCondition;
        IQLabel lblExtendedCondtion;
        internal IQTextBox txtExtendedCondition;
        internal System.Windows.Forms.Button btnExtendedConditionDialog;
        internal IQDropDownPanel ddpFormat;
        internal IQTableLayoutPanel tblFormat;
        internal IQCheckBox chkFormatApplyToRow;
        internal IQPropertyGridControl pgcFormatConditionalFormating;
        internal IQDropDownList cbFormatColumnApply;
        internal IQLabel lblFormatColumnApply;
        private IQTableLayoutPanel tlpMain;
        internal IQButton btnDeleteCondition;
        private IQTableLayoutPanel tblCondition;
        #endregion
    }
}
