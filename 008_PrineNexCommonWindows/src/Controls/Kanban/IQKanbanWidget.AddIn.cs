/*
 * Builds Kanban widget documents whose panel loads its widget from a control cache on first paint,
 * then raises ContentLoaded so the document copies the caption and refreshes. A document switches
 * between a collapsed state (header only) and an expanded state (header plus content). Each switch
 * resizes it and swaps header buttons and image from the loaded widget. Selection is kept as the
 * control's back color, a text filter can hide a document, and a suspend counter holds back layout
 * and caption notifications. The widget view ignores layout changes while empty or suspended, and
 * can resume updates with or without animation.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.ButtonPanel;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Utils;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Resources;
using DevExpress.Utils;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using PrineNex.Common.Data;

namespace PrineNex.Common.Windows.Controls.Kanban
{
	#region IQKanbanDocument
	/// <summary>
	/// Height equals HeaderHeight when collapsed and HeaderHeight plus ContentHeight when expanded;
	/// setting either height recomputes it for the current state.
	/// </summary>
	public class IQKanbanDocument : DevExpress.XtraBars.Docking2010.Views.Widget.Document
	{
		#region Fields
		private int _headerHeight;
		private int _contentHeight;
		private bool _isCollapsed = false;
		/// <summary>
		/// SuspendLayout raises this counter and ResumeLayout lowers it; while it is nonzero,
		/// IsCollapsed and Update skip their closing layout or caption notification.
		/// </summary>
		private int _suspendedLayoutCount = 0;
		/// <summary>
		/// Shared image placed on the header of an expanded document whose widget reports IsLocked.
		/// </summary>
		public static System.Drawing.Image LOCKEDIMAGE = ((IQResourceManager)IQResourceManager.ImagesResources).GetImage("IQINFOCOLUMN_LOCKICON");
		/// <summary>
		/// Set by SetFilter; when true, CalcIsVisible reports the document as hidden whatever the
		/// base result.
		/// </summary>
		private bool _hidden = false;
		#endregion

		#region Properties
		internal bool IsCollapsed 
		{
			get
			{
				return _isCollapsed;
			}
			set
			{
				// Only a real change is applied, so repeated Collapse calls do nothing; without a
				// user control the field stays unchanged.
				if (_isCollapsed != value)
				{
					try
					{
						if (this.UserControl == null)
							return;

						this.BeginUpdate();

						_isCollapsed = value;
						// A maximized document is restored first, so the height computed below
						// applies to the normal layout.
						if (this.IsMaximized)
							this.SetMaximized(false);

						// With HeaderHeight 24 and ContentHeight 200, collapsing sets Height to 24
						// and expanding sets it to 224.
						this.CalculateHeight(value);

						var widget = this.UserControl.GetWidget();
						if (widget != null)
						{
							if (!value)
							{
								// The expanded state gets the full button set, shows the lock
								// image only for a locked widget, and pushes the business object
								// data into the view.
								SetHeaderButtons(widget.HeaderButtons);
								base.Image = widget.IsLocked ? LOCKEDIMAGE : null;
								widget.TransferBusinessObjectDataOnView();
							}
							else
							{
								// The collapsed state gets the reduced button set and the widget's
								// own header image.
								SetHeaderButtons(widget.CollapsedHeaderButtons);
								base.Image = widget.HeaderImage;
							}
						}
					}
					finally
					{
						this.EndUpdate();

						// The base method is called directly because the override of
						// OnLayoutChanged in this class has an empty body.
						if (_suspendedLayoutCount == 0)
							base.OnLayoutChanged();
					}
				}
			}
		}

		/// <summary>
		/// Null when the parent is not an IQKanbanStackGroup.
		/// </summary>
		internal IQKanbanStackGroup StackGroup { get { return this.Parent as IQKanbanStackGroup; } }

		protected IQKanbanWidgetView WidgetView
		{
			get
			{
				if (Manager == null)
					return null;

				return Manager.View as IQKanbanWidgetView;
			}
		}

		protected IQKanbanWidgetContainer WidgetContainer
		{
			get
			{
				// Null when the control's parent is not an IQKanbanWidgetContainer.
				return this.Control.Parent as IQKanbanWidgetContainer;
			}
		}

		internal BusinessObject BusinessObject { get; set; }

		internal IQKanbanDocumentUserControl UserControl 
		{
			get
			{
				return this.Control as IQKanbanDocumentUserControl;
			}
		}
		/// <summary>
		/// Get or set the height of the widget if hidden
		/// </summary>
		public int HeaderHeight 
		{ 
			get
			{
				return _headerHeight;
			}
			set
			{
				_headerHeight = value;
				this.CalculateHeight(this.IsCollapsed);
			}
		}

		/// <summary>
		/// Get the height if the widget is shown
		/// </summary>
		public int ContentHeight 
		{
			get
			{
				return _contentHeight;
			}
			set
			{
				_contentHeight = value;
				this.CalculateHeight(this.IsCollapsed);
			}
		}
		#endregion

		#region Constructor
		public IQKanbanDocument(IQKanbanDocumentUserControl control, DevExpress.XtraBars.Docking2010.Views.Widget.IDocumentProperties defaultProperties)
			: base(defaultProperties)
		{
			this.CustomButtonClick += new DevExpress.XtraBars.Docking2010.ButtonEventHandler(OnCustomButtonClick);
			this.BusinessObject = control.BusinessObject;
			// The panel raises this after it loads its widget on first paint; the document then
			// takes the widget caption and runs Update to size and decorate itself.
			control.ContentLoaded += (widget) => 
			{
				base.Caption = widget.Caption;
				this.Update();
			};
		}
		#endregion
		#region DevExpress Overrides
		/// <summary>
		/// Left empty, so layout notifications routed here do nothing; the IsCollapsed setter calls
		/// base.OnLayoutChanged itself.
		/// </summary>
		protected override void OnLayoutChanged()
		{
			
		}
		protected override void UpdateLayout()
		{
			
		}
		protected override void OnControlShown()
		{
			base.OnControlShown();
		}
		protected override void OnCreate()
		{
			base.OnCreate();
		}
		#endregion

		#region PrineNex Implementation
		internal bool IsLocked()
		{
			if (BusinessObject == null)
				return false;
			else
				return BusinessObject.IsLocked;
		}
		internal void Lock()
		{
			if (this.BusinessObject != null)
				this.BusinessObject.Lock();
		}
		/// <summary>
		/// Re-enables the control's parent and does not touch the business object.
		/// </summary>
		internal void Unlock()
		{
			if ((this.Control != null) && (this.Control.Parent != null))
				this.Control.Parent.Enabled = true;
		}
		/// <summary>
		/// Selection is not stored anywhere: a document counts as selected when its control's back
		/// color equals the current style's selection color.
		/// </summary>
		public bool GetSelected()
		{
				return this.Control.BackColor == OutlookAppConfig.CurrentStyle.GetSelectionColor();
		}
		public void SetSelected(bool selected)
		{
			this.SetSelected(selected, true);
		}
		public void SetSelected(bool selected, bool setActive)
		{
			if (selected == GetSelected())
				return;

			if (selected)
			{
				this.Control.BackColor = OutlookAppConfig.CurrentStyle.GetSelectionColor();

				//create new context so there is no delay when switching documents
				var previousContext = SynchronizationContext.Current;
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
				try
				{
					if (setActive)
							if (this.WidgetView != null)
								this.WidgetView.ActivateDocument(this.Control);
				}
				finally
				{
					// The previous context is restored even if activation throws.
					SynchronizationContext.SetSynchronizationContext(previousContext);
				}
			}
			else
			{
				// Deselecting shows the search highlight color for search results and a
				// transparent background otherwise.
				if (this.BusinessObject.IsSearchResult)
     				this.Control.BackColor = OutlookAppConfig.CurrentStyle.GetSearchHighligtColor();
				else
					this.Control.BackColor = Color.Transparent;
			}
         // The container's layout is refreshed after a change in either direction.
         if (WidgetContainer != null)
				WidgetContainer.UpdateLayout();
		}
		public void SetMaximized(bool maximized)
		{
			if (this.WidgetContainer != null)
				this.WidgetContainer.SetMaximized(maximized);
		}
		public void SetHeaderButtons(List<CustomHeaderButton> buttons)
		{
			// Lists count as equal when the counts match and every new image is the same reference
			// as some existing button image; captions and types are not compared.
			if (buttons == null) return;

			// Check if anything has changed, and do nothing if it has not
			if (buttons.Count == CustomHeaderButtons.Count && buttons.All(b => CustomHeaderButtons.OfType<CustomHeaderButton>().Any(chb => b.Image == chb.Image)))
				return;

			try
			{
				//clear all buttons
				CustomHeaderButtons.BeginUpdate();
				CustomHeaderButtons.CleanUp();
				CustomHeaderButtons.Clear();
				this.Properties.UseFormIconAsDocumentImage = DefaultBoolean.True;

				//set maximum icon size to 16x16
				foreach (CustomHeaderButton button in buttons)
				{
					if (button.Image != null)
					{
						// Images are scaled to 16x16 only for the listed Outlook versions, and the
						// scaled bitmap replaces the image on the caller's button object.
						switch (OutlookAppConfig.CurrentOutlookVersion)
						{
							case OutlookVersion.Outlook2000:
							case OutlookVersion.Outlook2002:
							case OutlookVersion.Outlook2003:
							case OutlookVersion.Outlook2007:
							case OutlookVersion.Outlook2010:
								{
									//cast with new size
									button.Image = new Bitmap(button.Image, 16, 16);
									break;
								}
						}
					}

					CustomHeaderButtons.Add(button);
				}

				CustomHeaderButtons.EndUpdate();
			}
			catch { }
		}

		internal void Collapse()
		{
			IsCollapsed = true;
		}
		internal void Expand()
		{
			IsCollapsed = false;
		}
      /// <summary>
      /// Refreshes caption, height, buttons and image from the loaded widget without changing the
      /// collapse state, then signals a caption change; it returns early before the widget has
      /// loaded.
      /// </summary>
      internal void Update()
      {
         try
         {
            if (this.UserControl == null)
               return;

            this.BeginUpdate();

            var widget = this.UserControl.GetWidget();
            if (widget != null)
            {
					if (this.IsMaximized)
						this.SetMaximized(false);

               base.Caption = widget.Caption;

               this.CalculateHeight(IsCollapsed);

               if (!IsCollapsed)
               {
                  SetHeaderButtons(widget.HeaderButtons);
                  base.Image = widget.IsLocked ? LOCKEDIMAGE : null;
                  widget.TransferBusinessObjectDataOnView();
               }
               else
               {
                  SetHeaderButtons(widget.CollapsedHeaderButtons);
                  base.Image = widget.HeaderImage;
               }
            }
         }
         finally
         {
            this.EndUpdate();

            if (_suspendedLayoutCount == 0)
               this.OnCaptionChanged();
         }
      }
		#endregion

		protected override bool CalcIsVisible()
		{
			if (_hidden)
				return false;

			return base.CalcIsVisible();
		}

		internal void SetFilter(string filter)
		{
			// A null or empty filter shows the document; otherwise the document is hidden when
			// ContainsString returns null for the filter.
			if (string.IsNullOrEmpty(filter))
				_hidden = false;
			else
				_hidden = BusinessObject.ContainsString(filter) == null;
		}

		private void OnCustomButtonClick(object sender, DevExpress.XtraBars.Docking2010.ButtonEventArgs e)
		{
			IQCustomHeaderButton button = e.Button as IQCustomHeaderButton;
			// Expand and Collapse go through IsCollapsed, so height, buttons and image are rebuilt
			// along with the state.
			switch (button.Type)
			{
				case CustomHeaderButtonTypes.Maximize:
					SetMaximized(true);
					break;
				case CustomHeaderButtonTypes.Restore:
					SetMaximized(false);
					break;
				case CustomHeaderButtonTypes.Expand:
					IsCollapsed = false;
					break;
				case CustomHeaderButtonTypes.Collapse:
					IsCollapsed = true;
					break;
				case CustomHeaderButtonTypes.CustomClickEvent: 
					button.OnClick();
					break;
				default:
					break;
			}
		}

		private void CalculateHeight(bool isCollapsed)
		{
			this.Height = isCollapsed ? HeaderHeight : ContentHeight + HeaderHeight;
		}

		internal void SuspendLayout()
		{
			_suspendedLayoutCount++;
		}

		internal void ResumeLayout()
		{
			_suspendedLayoutCount--;
		}

		/// <summary>
		/// Handlers are attached only when the layout names a maximized content type, and each call
		/// attaches another pair.
		/// </summary>
		internal void SetMaximizedLayout(IQKanbanDocumentLayout layout)
		{
			if (layout.MaximizedContentType != null)
			{
				this.Maximized += (sender, e) =>
				{
					// On the first maximize, the widget is taken from the cache and swapped in
					// through the SwapControls method found by reflection; later maximizes reuse
					// MaximizedControl and only rebind the business object and buttons.
					IIQKanbanWidget maximized = MaximizedControl as IIQKanbanWidget;
					if (maximized == null)
					{
						maximized = IQControlsCache.Instance.GetControlFromCache(layout.MaximizedContentType) as IIQKanbanWidget;
						MaximizedControl = maximized.Control;
						this.GetType().GetMethod("SwapControls",BusinessObjectBindingFlags.InstanceMethods).Invoke(this, new object[]{maximized.Control});
					}

					maximized.CurrentBusinessObject = BusinessObject;
					maximized.TransferBusinessObjectDataOnView();
               SetHeaderButtons(maximized.HeaderButtons);
					base.Image = null;
				};
				this.Restored += (sender, e) =>
				{
				   // Restoring runs Update, so the normal widget's caption, buttons and image
				   // replace the maximized ones.
				   Update();
				}; 
			}
		}

	}
	#endregion

	#region IQKanbanDocumentUserControl
	public class IQKanbanDocumentUserControl : IQPanel
   {
      #region Constructor
      internal IQKanbanDocumentUserControl(IQKanbanDocumentLayout layout, BusinessObject businessObject)
      {
         this.Dock = System.Windows.Forms.DockStyle.Fill;
         _layout = layout;
         _businessObject = businessObject;
      }
      #endregion
      /// <summary>
      /// base.OnPaint is not called; the first paint loads the widget once and raises
      /// ContentLoaded, and later paints do nothing here.
      /// </summary>
      protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
      {
			if (_widget == null)
			{
				_widget = LoadContent();
				if (ContentLoaded != null)
					ContentLoaded(_widget);
			}
      }

      internal IIQKanbanWidget GetWidget()
      {
         return _widget;
      }
      #region QueryAndLoadContents Implementation
      /// <summary>
      /// Takes a cached control for the layout's content type, binds the business object, and docks
      /// it to fill this panel while layout is suspended. A cached control that is not an
      /// IIQKanbanWidget raises ArgumentException.
      /// </summary>
      internal IIQKanbanWidget LoadContent()
      {
         try
         {
            this.SuspendLayout();
            var control = IQControlsCache.Instance.GetControlFromCache(_layout.ContentType) as IIQKanbanWidget;

				if (control == null)
					throw new ArgumentException("Control is no IIQKanbanWidget");

				control.CurrentBusinessObject = _businessObject;
				control.Control.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Controls.Add( control.Control );
				return control;
         }
         finally
         {
            this.ResumeLayout();
         }
      }
      #endregion

      #region Fields
		internal delegate void ContentLoadedHandler(IIQKanbanWidget widget);
      private BusinessObject _businessObject;
      private IIQKanbanWidget _widget = null;
      private IQKanbanDocumentLayout _layout = null;
		internal event ContentLoadedHandler ContentLoaded;
      #endregion

      #region Public Properties
      public BusinessObject BusinessObject { get { return _businessObject; } }
      #endregion

      #region IIQQueryContents Implementation
      public bool DataBind
      {
         get { throw new System.NotImplementedException(); }
         set { throw new System.NotImplementedException(); }
      }
      #endregion

      public void SetBusinessObjectData(BusinessObject businessObject)
      {
         throw new System.NotImplementedException();
      }

      public void SetControlData(BusinessObject businessObject)
      {
         throw new System.NotImplementedException();
      }
	}
	#endregion

	#region IQKanbanWidgetView
	public class IQKanbanWidgetView : DevExpress.XtraBars.Docking2010.Views.Widget.WidgetView
	{
		public IQKanbanWidgetView(System.ComponentModel.IContainer container)
			: base(container)
		{

		}

		/// <summary>
		/// Layout changes pass to the base only while at least one document exists and layout is
		/// not suspended.
		/// </summary>
		protected override void OnLayoutChanged()
		{
			if ((base.Documents.Count > 0) && (this.GetLayoutSuspended() == false))
				base.OnLayoutChanged();
		}

		/// <summary>
		/// Animation updates and general updates are suspended together; ResumeAnimation ends them
		/// in the same order.
		/// </summary>
		public void SuspendAnimation()
		{
			this.BeginUpdateAnimation();
			this.BeginUpdate();
		}

		/// <summary>
		/// Without animation, it also removes the manager's animation and forces a layout update,
		/// so the change appears at once; the manager is cast to IQKanbanDocumentManager.
		/// </summary>
		public void ResumeAnimation(bool performAnimation = false)
		{
			if (performAnimation)
			{
				this.EndUpdateAnimation();
				this.EndUpdate();
				return;
			}
			var manager = this.Manager as IQKanbanDocumentManager;
			this.EndUpdateAnimation();
			this.EndUpdate();
			manager.RemoveAnimation();
			manager.UpdateLayout(); 
		}
	}
	#endregion
}
