using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Base class of the constraints (links) of a <see cref="BaseGanttModel"/>. A constraint is
	/// created by its model (<see cref="IGanttModel.NewConstraint"/>) between two activities of
	/// the model and belongs to it once added to the model's constraints. Every property change
	/// is raised through the model as ConstraintsChanging (which may cancel it) then
	/// ConstraintsChanged.
	/// </summary>
	public abstract class BaseConstraint : IConstraint, ICustomTypeDescriptor
	{
		private BaseGanttModel _model;
		private bool _inModel;
		private readonly IActivity _fromActivity;
		private readonly IActivity _toActivity;
		private ConstraintType _type;
		private string _info;

		/// <summary>
		/// Creates a constraint of the given model from one activity to another.
		/// </summary>
		protected BaseConstraint(BaseGanttModel model, IActivity fromActivity, IActivity toActivity, ConstraintType type)
		{
			if (fromActivity == null)
				throw new ArgumentNullException("fromActivity");
			if (toActivity == null)
				throw new ArgumentNullException("toActivity");
			if (fromActivity == toActivity)
				throw new BadConstraintPathException("An activity cannot be constrained by itself.");
			_model = model;
			_fromActivity = fromActivity;
			_toActivity = toActivity;
			_type = type;
		}

		internal void SetModelInternal(BaseGanttModel model)
		{
			_model = model;
		}

		internal void SetInModel(bool inModel)
		{
			_inModel = inModel;
		}

		/// <summary>
		/// Gets the model of the constraint.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		/// <summary>
		/// Gets whether the constraint has been added to its model.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// Gets the source activity.
		/// </summary>
		[Browsable(false)]
		public IActivity FromActivity
		{
			get { return _fromActivity; }
		}

		/// <summary>
		/// Gets the destination activity.
		/// </summary>
		[Browsable(false)]
		public IActivity ToActivity
		{
			get { return _toActivity; }
		}

		/// <summary>
		/// Gets or sets the type of the constraint.
		/// </summary>
		[Description("The type of the constraint.")]
		public ConstraintType Type
		{
			get { return _type; }
			set
			{
				if (_type == value)
					return;
				ConstraintsChangeEventArgs e = new ConstraintsChangeEventArgs(this, "Type", value, _type);
				OnConstraintChanging(e);
				if (e.Cancel)
					return;
				_type = (ConstraintType)e.Value;
				OnConstraintChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the constraint.")]
		public string Info
		{
			get { return _info; }
			set
			{
				if (_info == value)
					return;
				ConstraintsChangeEventArgs e = new ConstraintsChangeEventArgs(this, "Info", value, _info);
				OnConstraintChanging(e);
				if (e.Cancel)
					return;
				_info = (string)e.Value;
				OnConstraintChanged(e);
			}
		}

		/// <summary>
		/// Raises ConstraintsChanging through the model when the constraint is in the model.
		/// </summary>
		protected void OnConstraintChanging(ConstraintsChangeEventArgs e)
		{
			if (_inModel)
				_model.OnConstraintsChanging(e);
		}

		/// <summary>
		/// Raises ConstraintsChanged through the model when the constraint is in the model.
		/// </summary>
		protected void OnConstraintChanged(ConstraintsChangeEventArgs e)
		{
			if (_inModel)
				_model.OnConstraintsChanged(e);
		}

		public override string ToString()
		{
			return _fromActivity + " -> " + _toActivity + " (" + _type + ")";
		}

		#region ICustomTypeDescriptor: the properties include the custom properties of the model

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return GanttDescriptor.GetProperties(this, typeof(IConstraint), _model, null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return GanttDescriptor.GetProperties(this, typeof(IConstraint), _model, attributes);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}
}
