using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Marks whether a property of a Gantt object (activity, resource, constraint, reservation
	/// or model) is a Gantt property: one shown in tables, sorted on and serialized.
	/// Properties without this attribute are Gantt properties when they are browsable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class GanttPropertyAttribute : Attribute
	{
		private readonly bool _isGanttProperty;
		private readonly bool _isCustom;

		/// <summary>
		/// Initializes a new instance of the GanttPropertyAttribute class.
		/// </summary>
		/// <param name="isGanttProperty">Whether the property is a Gantt property.</param>
		public GanttPropertyAttribute(bool isGanttProperty) : this(isGanttProperty, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GanttPropertyAttribute class.
		/// </summary>
		/// <param name="isGanttProperty">Whether the property is a Gantt property.</param>
		/// <param name="isCustom">Whether the property is a custom (user-defined) property.</param>
		public GanttPropertyAttribute(bool isGanttProperty, bool isCustom)
		{
			_isGanttProperty = isGanttProperty;
			_isCustom = isCustom;
		}

		/// <summary>
		/// Gets whether the property is a Gantt property.
		/// </summary>
		public bool IsGanttProperty
		{
			get { return _isGanttProperty; }
		}

		/// <summary>
		/// Gets whether the property is a custom (user-defined) property.
		/// </summary>
		public bool IsCustom
		{
			get { return _isCustom; }
		}
	}
}
