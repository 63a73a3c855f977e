using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPivotGrid.ViewInfo;
using PrineNex.Common.Windows.Views;


namespace PrineNex.Common.Windows.Controls.Calendar
{
    /// <summary>
    /// Control used to create a conditional formatting for the column of a grid.
    /// </summary>
    /// <seealso cref="PrineNex.Common.Windows.Controls.Calendar.CalendarStyleFormatCondition" />
    /// <seealso cref="PrineNex.Common.Windows.Views.IQBusinessObjectUserControl" />
    public partial class IQCalendarConditionalFormattingControl : IQBusinessObjectUserControl
    {
        #region Fields

        private IQCalendarConditionalFormattingController _Controller = null;

        /// <summary>
        /// This stays null until DefaultResourcePraefix first reads it, then holds the namespace.
        /// </summary>
        private string _defaultResourcePräfix = null;

        #endregion Fields
        #region Constructor

        /// <summary>
        /// Keeps the designer intact
        /// </summary>
        private IQCalendarConditionalFormattingControl()
            : base()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="IQCalendarConditionalFormattingControl"/> class.
        /// </summary>
        public IQCalendarConditionalFormattingControl(GridColumnCollection columns)
            : this()
        {
            // Chaining to this() runs InitializeComponent first, so the controller receives a
            // control whose child editors already exist.
            this._Controller = new IQCalendarConditionalFormattingController(this, columns);
        }

        #endregion Constructor

        public void AssignControlResourceData()
        {
            // The base resource assignment runs only while the condition panel has no image. Once
            // an image is set, later refreshes leave the resources as they are.
            if (ddpCondition.Image == null)
                base.AssignControlResourceData();
        }

        /// <summary>
        /// Refer to <see cref="IQBusinessObjectUserControl"/> for a detailed description.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Resources are assigned before the controller loads the condition into the child
            // controls.
            this.AssignControlResourceData();
            // This needs the public constructor. The designer-only constructor leaves _Controller
            // null, so Init would throw here.
            _Controller.Init();
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Members
    }
}
