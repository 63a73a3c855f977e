using System;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
  /// <summary>
  /// Provides data for the <see cref="ScheduleSheet.RowLayoutStyle"/> event.
  /// </summary>
  public class RowLayoutStyleEventArgs : EventArgs
  {
    /// <summary>
    /// The style is never set in the constructor, so it starts at the enum's default value until a
    /// handler assigns it.
    /// </summary>
    private IResource _resource;
    private ActivityLayoutStyle _style;

    internal RowLayoutStyleEventArgs(IResource resource)
    {
      _resource = resource;
    }

    /// <summary>
    /// Gets the <see cref="IResource">Resource</see> that provides the current collection of <see cref="IReservation">reservations</see>.
    /// </summary>
    /// <value>A <see cref="IResource">Resource</see>.</value>
    public IResource Resource
    {
      get { return _resource; }
    }

    /// <summary>
    /// Lets one instance be reused for several resources; a style set by an earlier handler is not
    /// reset here and carries over.
    /// </summary>
    internal void SetResource(IResource resource)
    {
      _resource = resource;
    }
    
    /// <summary>
    /// Gets or sets the layout style to use when layouting activities of the current resource.
    /// </summary>
    /// <value>One of the <see cref="ActivityLayoutStyle"/> values.</value>
    public ActivityLayoutStyle ActivityLayoutStyle
    {
      get { return _style; }
      set { _style = value; }
    }
  }
}
