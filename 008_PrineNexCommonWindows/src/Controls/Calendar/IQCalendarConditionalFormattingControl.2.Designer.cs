using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls.Calendar
{
    public partial class IQCalendarConditionalFormattingControl : IQBusinessObjectUserControl
    {
        #region Components

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion Components
        #region Fields

        #region internal Fields

        internal IQDropDownPanel ddpCondition;

        internal IQPanel tbSimpleCondition;

        internal IQTableLayoutPanel tlpSimpleCondition;

        private IQLabel lblSimpleConditionColumn;

        private IQLabel lblSimpleCondition;

        private IQLabel lblSimpleConditionValue1;

        internal IQDropDownList cbSimpleConditionColumn;

        internal IQDropDownList cbSimpleCondition;

        internal Control ctlSimpleConditionValue1;

        internal IQTextBox txtExtendedCondition;

        internal IQDropDownPanel ddpFormat;

        internal IQTableLayoutPanel tblFormat;

        internal IQPropertyGridControl pgcFormatConditionalFormating;

        internal IQDropDownList cbFormatColumnApply;

        #endregion internal Fields

        #region private Fields

        private IQTableLayoutPanel tlpMain;

        internal IQButton btnDeleteCondition;

        private IQTableLayoutPanel tblCondition;

        #endregion private Fields

        #endregion Fields
        #region NC

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddpCondition = new IQDropDownPanel();
            this.tblCondition = new IQTableLayoutPanel();
            this.txtExtendedCondition = new IQTextBox();
            this.tbSimpleCondition = new IQPanel();
            this.tlpSimpleCondition = new IQTableLayoutPanel();
            this.lblSimpleConditionColumn = new IQLabel();
            this.lblSimpleCondition = new IQLabel();
            this.lblSimpleConditionValue1 = new IQLabel();
            this.cbSimpleConditionColumn = new IQDropDownList();
            this.cbSimpleCondition = new IQDropDownList();
            this.ctlSimpleConditionValue1 = new System.Windows.Forms.Control();
            this.ddpFormat = new IQDropDownPanel();
            this.tblFormat = new IQTableLayoutPanel();
            this.pgcFormatConditionalFormating = new IQPropertyGridControl();
            this.cbFormatColumnApply = new IQDropDownList();
            this.tlpMain = new IQTableLayoutPanel();
            this.btnDeleteCondition = new IQButton();
            this.ddpCondition.Content.SuspendLayout();
            this.ddpCondition.SuspendLayout();
            this.tblCondition.SuspendLayout();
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
            this.tlpSimpleCondition.Controls.Add(this.cbSimpleConditionColumn, 1, 0);
            this.tlpSimpleCondition.Controls.Add(this.cbSimpleCondition, 1, 1);
            this.tlpSimpleCondition.Controls.Add(this.ctlSimpleConditionValue1, 1, 2);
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
            this.tblFormat.Controls.Add(this.pgcFormatConditionalFormating, 0, 2);
            this.tblFormat.Controls.Add(this.cbFormatColumnApply, 1, 1);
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
            // IQCalendarConditionalFormattingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tlpMain);
            this.Name = "IQCalendarConditionalFormattingControl";
            this.Size = new System.Drawing.Size(365, 591);
            this.ddpCondition.Content.ResumeLayout(false);
            this.ddpCondition.Content.PerformLayout();
            this.ddpCondition.ResumeLayout(false);
            this.ddpCondition.PerformLayout();
            this.tblCondition.ResumeLayout(false);
            this.tblCondition.PerformLayout();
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


        #endregion NC
    }
}
