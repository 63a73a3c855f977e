using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Resource of the Gantt model.
	/// </summary>
	public interface IResource
	{
		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Gets whether the resource belongs to a model.
		/// </summary>
		bool IsInModel
		{
			get;
		}

		/// <summary>
		/// Gets the parent resource.
		/// </summary>
		IResource Parent
		{
			// The parent in the resource tree; a top-level resource sits in IGanttModel.Resources.
			get;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		string ID
		{
			// FindResource looks resources up by this identifier, so changing it changes how the
			// resource is found.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets additional information.
		/// </summary>
		string Info
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the maximum units.
		/// </summary>
		float MaxUnits
		{
			// The capacity compared with the Units of the resource's reservations.
			get;
			set;
		}

		/// <summary>
		/// Gets the child resources.
		/// </summary>
		IResourceCollection ChildResources
		{
			get;
		}

		/// <summary>
		/// Gets the reservations of the resource.
		/// </summary>
		ICollection Reservations
		{
			// A non-generic collection; its items are reservations and must be cast.
			get;
		}

		/// <summary>
		/// Returns the reservations within the given interval.
		/// </summary>
		/// <param name="interval">Time interval.</param>
		/// <returns>Reservations.</returns>
		ICollection GetReservations(DateTimeInterval interval);
	}
}
