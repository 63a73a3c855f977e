/*
 * Builds and shows a modal message dialog whose choices are a vertical stack of flat buttons, one
 * per MessageBoxButton entry. Show fills in the caption and text, adds each button below the
 * label, and wires each click to run the entry's optional callback, set the dialog result and
 * close. The result of ShowDialog is returned, and the using block disposes the dialog afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Properties;

namespace PrineNex.Common.Windows.Views
{
    /// <summary>
    /// This Class represents an PrineNex default Form.
    /// </summary>
    public class IQMessageDialog : IQBusinessObjectDialog
    {
        #region Instance Members

        private bool _isScorllingMessagebox;

        private PrineNex.Common.Windows.Controls.IQTableLayoutPanel tableLayoutPanel3;
        protected PrineNex.Common.Windows.Controls.IQTableLayoutPanel tableLayoutPanel1;
        private PrineNex.Common.Windows.Controls.IQLabel lblText;

        #endregion

        #region Properties

        /// <summary>
        /// Passes straight through to the form's Size.
        /// </summary>
        public Size SetSize
        {
            get
            {
                return Size;
            }
            set
            {
                Size = value;
            }
        }

        #endregion

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set after base.OnLoad, so the help icon is the one shown on load.
            Icon = Properties.Resources.Help;
            ShowIcon = true;
        }

        #endregion

        #region Class Methods

        #region Show

        public static DialogResult Show(string caption, string text, List<MessageBoxButton> buttons)
        {
            using (var dialog = new IQMessageDialog())
            {
                dialog.Text = caption;
                dialog.lblText.Text = text;

                // Starts at 1 because row 0 of tableLayoutPanel3 holds the label.
                int rowCount = 1;
                foreach (var button in buttons)
                {
                    var btn = new IQFlatButton();
                    btn.AutoSize = true;
                    btn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    btn.Dock = DockStyle.Top;
                    btn.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
                    btn.MinimumSize = new Size(0, 50);
                    btn.Appearance.Options.UseTextOptions = true;
                    btn.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                    btn.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
                    btn.Text = button.Text;
                    btn.Image = button.Icon;
                    // OnClick runs before DialogResult is set. If the callback throws, the dialog
                    // stays open.
                    btn.Click += (s, e) =>
                    {
                        if (button.OnClick != null)
                        {
                            button.OnClick();
                        }
                        dialog.DialogResult = button.DialogResult;
                        dialog.Close();
                    };
                    // Gives each button row 52 pixels: the button's 50-pixel minimum height plus
                    // 2.
                    dialog.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 50 + 2));
                    // Column 1 is used because column 0 is the 13-pixel left margin next to the
                    // label.
                    dialog.tableLayoutPanel3.Controls.Add(btn, 1, rowCount);
                    dialog.tableLayoutPanel1.RowCount++;
                    rowCount++;
                }

                // Returns the DialogResult of the clicked entry. With an empty list only the text
                // appears, and the dialog can only be closed from its title bar.
                return dialog.ShowDialog();
            }
        }

        #endregion

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void InitializeComponent()
        {
            this.tableLayoutPanel3 = new PrineNex.Common.Windows.Controls.IQTableLayoutPanel();
            this.lblText = new PrineNex.Common.Windows.Controls.IQLabel();
            this.tableLayoutPanel1 = new PrineNex.Common.Windows.Controls.IQTableLayoutPanel();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 13F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.lblText, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(403, 125);
            this.tableLayoutPanel3.TabIndex = 4;
            // 
            // lblText
            // 
            this.lblText.AutoEllipsis = true;
            this.lblText.AutoSize = true;
            this.lblText.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblText.Location = new System.Drawing.Point(16, 12);
            this.lblText.Margin = new System.Windows.Forms.Padding(3, 12, 3, 0);
            this.lblText.MinimumSize = new System.Drawing.Size(0, 40);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(384, 57);
            this.lblText.TabIndex = 4;
            this.lblText.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 5);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(450, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(450, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(409, 131);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // IQMessageDialog
            // 
            this.Icon = global::PrineNex.Common.Windows.Properties.Resources.Help;
            this.ShowIcon = true;
            this.AllowDraggingByPageCategory = DevExpress.Utils.DefaultBoolean.Default;
            this.AllowFormGlass = DevExpress.Utils.DefaultBoolean.Default;
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(450, 150);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.None;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "IQMessageDialog";
            this.RibbonVisibility = DevExpress.XtraBars.Ribbon.RibbonVisibility.Auto;
            this.Text = "MessageDialog";
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }


    /// <summary>
    /// Describes one choice in IQMessageDialog.Show: its text, image, resulting DialogResult and an
    /// optional callback run on click.
    /// </summary>
    public class MessageBoxButton
    {
        public string Text
        {
            get;
            set;
        }
        public Image Icon
        {
            get;
            set;
        }
        public DialogResult DialogResult
        {
            get;
            set;
        }
        public Action OnClick
        {
            get;
            set;
        }
    }

}
