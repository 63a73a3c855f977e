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
	public abstract class BaseConstraint : BaseGanttItem<IConstraint, ConstraintsChangeEventArgs>, IConstraint
	{
		private readonly IActivity _fromActivity;
		private readonly IActivity _toActivity;
		private ConstraintType _type;
		private string _info;

		/// <summary>
		/// Creates a constraint of the given model from one activity to another.
		/// </summary>
		protected BaseConstraint(BaseGanttModel model, IActivity fromActivity, IActivity toActivity, ConstraintType type)
			: base(model, GanttItemKinds.Constraints)
		{
			if (fromActivity == null)
				throw new ArgumentNullException("fromActivity");
			if (toActivity == null)
				throw new ArgumentNullException("toActivity");
			if (fromActivity == toActivity)
				throw new BadConstraintPathException("An activity cannot be constrained by itself.");
			_fromActivity = fromActivity;
			_toActivity = toActivity;
			_type = type;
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
			set { SetProperty(ref _type, value, "Type"); }
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the constraint.")]
		public string Info
		{
			get { return _info; }
			set { SetProperty(ref _info, value, "Info"); }
		}

		/// <summary>
		/// Raises ConstraintsChanging through the model when the constraint is in the model.
		/// </summary>
		protected void OnConstraintChanging(ConstraintsChangeEventArgs e)
		{
			RaiseChanging(e);
		}

		/// <summary>
		/// Raises ConstraintsChanged through the model when the constraint is in the model.
		/// </summary>
		protected void OnConstraintChanged(ConstraintsChangeEventArgs e)
		{
			RaiseChanged(e);
		}

		public override string ToString()
		{
			return _fromActivity + " -> " + _toActivity + " (" + _type + ")";
		}
	}
}
