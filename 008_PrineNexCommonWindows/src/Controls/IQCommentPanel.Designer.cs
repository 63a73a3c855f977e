namespace PrineNex.Common.Windows.Controls
{
    partial class IQCommentPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlpMain = new PrineNex.Common.Windows.Controls.IQTableLayoutPanel();
            this.lblCreatedBy = new System.Windows.Forms.Label();
            this.lblCreatedDateTime = new System.Windows.Forms.Label();
            this.pbLine = new System.Windows.Forms.PictureBox();
            this.btnDelete = new PrineNex.Common.Windows.Controls.IQFlatButton();
            this.btnChangeState = new PrineNex.Common.Windows.Controls.IQFlatButton();
            this.txtShortDescritpion = new System.Windows.Forms.TextBox();
            this.btnPrint = new PrineNex.Common.Windows.Controls.IQFlatButton();
            this.tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.AutoSize = true;
            this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMain.BackColor = System.Drawing.Color.Transparent;
            this.tlpMain.ColumnCount = 5;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.Controls.Add(this.lblCreatedBy, 0, 0);
            this.tlpMain.Controls.Add(this.lblCreatedDateTime, 1, 0);
            this.tlpMain.Controls.Add(this.pbLine, 0, 3);
            this.tlpMain.Controls.Add(this.btnDelete, 4, 0);
            this.tlpMain.Controls.Add(this.btnChangeState, 2, 0);
            this.tlpMain.Controls.Add(this.txtShortDescritpion, 0, 1);
            this.tlpMain.Controls.Add(this.btnPrint, 3, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(570, 139);
            this.tlpMain.TabIndex = 0;
            // 
            // lblCreatedBy
            // 
            this.lblCreatedBy.AutoSize = true;
            this.lblCreatedBy.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCreatedBy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCreatedBy.ForeColor = System.Drawing.Color.Black;
            this.lblCreatedBy.Location = new System.Drawing.Point(3, 3);
            this.lblCreatedBy.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblCreatedBy.Name = "lblCreatedBy";
            this.lblCreatedBy.Size = new System.Drawing.Size(102, 13);
            this.lblCreatedBy.TabIndex = 0;
            this.lblCreatedBy.Text = "Created by name";
            // 
            // lblCreatedDateTime
            // 
            this.lblCreatedDateTime.AutoSize = true;
            this.lblCreatedDateTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCreatedDateTime.ForeColor = System.Drawing.Color.DarkGray;
            this.lblCreatedDateTime.Location = new System.Drawing.Point(111, 3);
            this.lblCreatedDateTime.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblCreatedDateTime.Name = "lblCreatedDateTime";
            this.lblCreatedDateTime.Size = new System.Drawing.Size(369, 13);
            this.lblCreatedDateTime.TabIndex = 1;
            this.lblCreatedDateTime.Text = "Created";
            // 
            // pbLine
            // 
            this.tlpMain.SetColumnSpan(this.pbLine, 5);
            this.pbLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.pbLine.Image = global::PrineNex.Common.Windows.Properties.Resources.Line;
            this.pbLine.Location = new System.Drawing.Point(28, 128);
            this.pbLine.Margin = new System.Windows.Forms.Padding(28, 9, 28, 9);
            this.pbLine.Name = "pbLine";
            this.pbLine.Size = new System.Drawing.Size(514, 2);
            this.pbLine.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbLine.TabIndex = 4;
            this.pbLine.TabStop = false;
            // 
            // btnDelete
            // 
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btnDelete.Image = global::PrineNex.Common.Windows.Properties.Resources.x2;
            this.btnDelete.Location = new System.Drawing.Point(543, 2);
            this.btnDelete.Margin = new System.Windows.Forms.Padding(2);
            this.btnDelete.MaximumSize = new System.Drawing.Size(25, 16);
            this.btnDelete.MinimumSize = new System.Drawing.Size(25, 16);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(25, 16);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Click += new System.EventHandler(this.btnClose_Click);
            this.btnDelete.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnDelete.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // btnChangeState
            // 
            this.btnChangeState.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btnChangeState.Image = global::PrineNex.Common.Windows.Properties.Resources.navigate_close;
            this.btnChangeState.Location = new System.Drawing.Point(485, 2);
            this.btnChangeState.Margin = new System.Windows.Forms.Padding(2);
            this.btnChangeState.MaximumSize = new System.Drawing.Size(25, 16);
            this.btnChangeState.MinimumSize = new System.Drawing.Size(25, 16);
            this.btnChangeState.Name = "btnChangeState";
            this.btnChangeState.Size = new System.Drawing.Size(25, 16);
            this.btnChangeState.TabIndex = 5;
            this.btnChangeState.Click += new System.EventHandler(this.btnChangeState_Click);
            // 
            // txtShortDescritpion
            // 
            this.txtShortDescritpion.BackColor = System.Drawing.SystemColors.Window;
            this.txtShortDescritpion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tlpMain.SetColumnSpan(this.txtShortDescritpion, 5);
            this.txtShortDescritpion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtShortDescritpion.Location = new System.Drawing.Point(16, 26);
            this.txtShortDescritpion.Margin = new System.Windows.Forms.Padding(16, 6, 3, 3);
            this.txtShortDescritpion.Multiline = true;
            this.txtShortDescritpion.Name = "txtShortDescritpion";
            this.txtShortDescritpion.ReadOnly = true;
            this.txtShortDescritpion.Size = new System.Drawing.Size(551, 43);
            this.txtShortDescritpion.TabIndex = 6;
            // 
            // btnPrint
            // 
            this.btnPrint.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btnPrint.Enabled = false;
            this.btnPrint.Image = global::PrineNex.Common.Windows.Properties.Resources.print;
            this.btnPrint.Location = new System.Drawing.Point(514, 2);
            this.btnPrint.Margin = new System.Windows.Forms.Padding(2);
            this.btnPrint.MaximumSize = new System.Drawing.Size(25, 16);
            this.btnPrint.MinimumSize = new System.Drawing.Size(25, 16);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(25, 16);
            this.btnPrint.TabIndex = 7;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            this.btnPrint.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnPrint.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // IQCommentPanel
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tlpMain);
            this.Name = "IQCommentPanel";
            this.Size = new System.Drawing.Size(570, 139);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IQTableLayoutPanel tlpMain;
        private System.Windows.Forms.Label lblCreatedBy;
        private System.Windows.Forms.Label lblCreatedDateTime;
        private DevExpress.XtraRichEdit.RichEditControl reMain;
        private IQFlatButton btnDelete;
        private System.Windows.Forms.PictureBox pbLine;
        private IQFlatButton btnChangeState;
        private System.Windows.Forms.TextBox txtShortDescritpion;
        private IQFlatButton btnPrint;

    }
}
