/*
 * The control edits one grid style format condition. The public constructor takes the grid's
 * column collection and hands it, with this control, to a controller; Condition reads and writes
 * straight through that controller. Refresh repaints, reapplies resource data and then has the
 * controller re-initialise.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraPivotGrid;
    using System.ComponentModel;
    using System.Windows.Forms;

    [global::PrineNex.Common.Data.BusinessObjects.DoNotObfuscateAttribute]
    public partial class IQGridConditionalFormattingControl : PrineNex.Common.Windows.Views.IQBusinessObjectUserControl
    {
        #region Fields ..
        /// <summary>
        /// Set by the public constructor only; Condition and Refresh both go through it.
        /// </summary>
        private IQConditionalFormattingController _Controller;
        private string _defaultResourcePräfix;
        #endregion

        #region Constructors ..
        /// <summary>
        /// The chained call runs the private constructor first, so the base control exists before
        /// the controller receives this instance.
        /// </summary>
        public IQGridConditionalFormattingControl(DevExpress.XtraGrid.Columns.GridColumnCollection columns) : this()
        {
            this._Controller = new IQConditionalFormattingController(this,columns);
        }

        private IQGridConditionalFormattingControl():base()
        {
        }
        #endregion

        #region Properties ..
        #region Condition Property
        public DevExpress.XtraGrid.StyleFormatCondition Condition
        {
            get
            {
                return this._Controller.Condition;
            }
            set
            {
                this._Controller.Condition = value;
            }
        }
        #endregion

        #region DefaultResourcePraefix
        [
        Browsable(false)
        ]
        internal string DefaultResourcePraefix
        {
            get
            {
                // Filled on first read and cached; the value comes from the runtime type, so a
                // subclass in another namespace yields its own namespace.
                if (this._defaultResourcePräfix == null)
                {
                    this._defaultResourcePräfix = this.GetType().Namespace;
                }
                return this._defaultResourcePräfix;
            }
        }
        #endregion

        #endregion

        #region Functions ..
        internal void AssignResourceData()
        {
            this.AssignControlResourceData();
        }

        protected override void AssignControlResourceData()
        {
            // Base resource assignment runs only while the condition panel has no image, so once
            // an image is present, later calls do nothing.
            if (ddpCondition.Image == null)
            {
                base.AssignControlResourceData();
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            this.AssignControlResourceData();
            // Runs after resource data is assigned.
            this._Controller.Init();
        }
        #endregion

        #region Overrides ..
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
