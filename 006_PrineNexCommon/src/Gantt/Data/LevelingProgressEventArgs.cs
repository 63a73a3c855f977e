/*
 * Carries resource-leveling progress to event handlers, plus an overallocated resource and date
 * once those fields are filled. Only Skip can be written by a handler; the other values are set
 * from inside the assembly.
 */
using System;

namespace PrineNex.Common.Gantt.Data
{
  public class LevelingProgressEventArgs: EventArgs
  {
    internal float progress;
    internal bool error;
    internal IResource resource;
    bool skip;
    internal DateTime date;
    internal LevelingProgressEventArgs(float progress)
    {
      this.progress = progress;
    }

    public bool Skip
    {
      get { return skip; }
      set { skip = value; }
    }

    public IResource OverallocatedResource
    {
      get { return resource; }
    }

    public DateTime OverallocationDate
    {
      get { return date; }
    }

    public bool CannotResolve
    {
      get { return error; }
    }

    public float PercentComplete
    {
      get { return progress; }
    }
  }
}
