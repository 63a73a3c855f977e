/*
 * Supplies the status icons and tooltip text shown in one image column of a Gantt table, for rows
 * that hold either activities or resources. When the base column calls GetImages for a row, the
 * row value goes to the activity or resource branch, which builds an ordered icon array from that
 * item's state and attaches tooltip text to each activity icon through SetToolTip. On hover,
 * GetToolTipValue finds the image under the pointer with PointToImage. For activities it reads the
 * attached text back; for resources it rebuilds the text by comparing the image with the resource
 * icons. Icons and strings are loaded lazily from the icon cache and the string resources, and
 * RowsChanged repaints constraint-linked rows so their icons follow a neighbour's change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Data.Extension;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Internal.Collections;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    public class InfoColumn : ImageTableColumn
    {
        /// <summary>
        /// Backing fields for the icon properties; a null field means the getter will load its
        /// default from the icon cache on the next read.
        /// </summary>
        private Image _infoIcon;
        private Image _overdueIcon;
        private Image _completedIcon;
        private Image _notAffectedIcon;
        private Image _isLockedIcon;
        private Image _isPublicationIcon;
        /// <summary>
        /// Backing fields for the tooltip properties; a null field means the getter will load its
        /// text from the string resources on the next read.
        /// </summary>
        private string _infoTooltip;
        private string _resourceNotAffectedTooltip;
        private string _constraintViolatedTooltip;
        private string _activityNotAffectedTooltip;
        private string _activityCompletedTooltip;
        private string _completedReservationToolTip;
        private string _isProjectSummaryToolTip;
        private string _isPublicationToolTip;
        private string _overdueReservationToolTip;
        private string _overdueToolTip;
        private string _lockedToolTip;
        private Image _violatedConstraintIcon;

        /// <summary>
        /// Tooltips are turned on for every new column, so the hover path through ShouldShowToolTip
        /// and GetToolTipValue is active by default.
        /// </summary>
        public InfoColumn()
        {
            ShowToolTip = true;    
        }

        /// <summary>
        /// Every tooltip property below follows one pattern: the getter fills the field from the
        /// string resources while it is null, and the setter stores the value as given. Setting
        /// null therefore brings back the resource text on the next read instead of clearing the
        /// tooltip.
        /// </summary>
        public string LockedToolTip
        {
            get
            {
                if (this._lockedToolTip == null)
                {
                    this._lockedToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_ACTIVITYLOCKEDTOOLTIP");
                }
                return this._lockedToolTip;
            }
            set
            {
                this._lockedToolTip = value;
            }
        }

        public string OverdueToolTip
        {
            get
            {
                if (this._overdueToolTip == null)
                {
                    this._overdueToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_OVERDUETOOLTIP");
                }
                return this._overdueToolTip;
            }
            set
            {
                this._overdueToolTip = value;
            }
        }

        public string OverdueReservationToolTip
        {
            get
            {
                if (this._overdueReservationToolTip == null)
                {
                    this._overdueReservationToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_OVERDUERESEVATIONTOOLTIP");
                }
                return this._overdueReservationToolTip;
            }
            set
            {
                this._overdueReservationToolTip = value;
            }
        }

        public string IsPublicationToolTip
        {
            get
            {
                if (this._isPublicationToolTip == null)
                {
                    this._isPublicationToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_ISPUBLICATIONTOOLTIP");
                }
                return this._isPublicationToolTip;
            }
            set
            {
                this._isPublicationToolTip = value;
            }
        }

        public string IsProjectSummaryToolTip
        {
            get
            {
                if (this._isProjectSummaryToolTip == null)
                {
                    this._isProjectSummaryToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_ISPROJECTSUMMARYTOOLTIP");
                }
                return this._isProjectSummaryToolTip;
            }
            set
            {
                this._isProjectSummaryToolTip = value;
            }
        }


        public string CompletedReservationToolTip
        {
            get
            {
                if (this._completedReservationToolTip == null)
                {
                    this._completedReservationToolTip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_RESERFVATIONCOMPLETEDTOOLTIP");
                }
                return this._completedReservationToolTip;
            }
            set
            {
                this._completedReservationToolTip = value;
            }
        }

        [Localizable(true), Category("Behavior"), Browsable(true), Description("The tooltip used when a resource is not affected to any activity.")]
        public string ResourceNotAffectedToolTip
        {
            get
            {
                if (this._resourceNotAffectedTooltip == null)
                {
                    this._resourceNotAffectedTooltip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_RESOURCENOTAFFECTEDTOOLTIP");
                }
                return this._resourceNotAffectedTooltip;
            }
            set
            {
                this._resourceNotAffectedTooltip = value;
            }
        }

        [Localizable(true), Category("Behavior"), Browsable(true), Description("The tooltip used to display a note on activity or resource")]
        public string NoteToolTip
        {
            get
            {
                if (this._infoTooltip == null)
                {
                    this._infoTooltip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_NOTETOOLTIP");
                }
                return this._infoTooltip;
            }
            set
            {
                this._infoTooltip = value;
            }
        }

        [Localizable(true), Category("Behavior"), Browsable(true), Description("The tooltip used when a constraint is violated on an activity")]
        public string ConstraintViolatedToolTip
        {
            get
            {
                if (_constraintViolatedTooltip == null)
                {
                    _constraintViolatedTooltip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_CONSTRAINTVIOLATEDTOOLTIP");
                }
                return _constraintViolatedTooltip;
            }
            set
            {
                _constraintViolatedTooltip = value;
            }
        }

        [Localizable(true), Category("Behavior"), Browsable(true), Description("The tooltip used when no resource is affected to an activity")]
        public string ActivityNotAffectedToolTip
        {
            get
            {
                if (_activityNotAffectedTooltip == null)
                {
                    _activityNotAffectedTooltip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_ACTIVITYCOMPLETEDTOOLTIP");
                }
                return _activityNotAffectedTooltip;
            }
            set
            {
                _activityNotAffectedTooltip = value;
            }
        }

        [Localizable(true), Category("Behavior"), Browsable(true), Description("The tooltip used when an activity is completed")]
        public string CompletedToolTip
        {
            get
            {
                if (_activityCompletedTooltip == null)
                {
                    _activityCompletedTooltip = IQResourceManager.StringResources.GetString("IQINFOCOLUMN_ACTIVITYCOMPLETEDTOOLTIP");
                }
                return _activityCompletedTooltip;
            }
            set
            {
                _activityCompletedTooltip = value;
            }
        }

        /// <summary>
        /// Unlike the other icon properties, this one has no cached default, so it stays null until
        /// assigned. Each icon setter repaints the whole column, but only when the column belongs
        /// to a table that is not in its initializing phase.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image InfoIcon
        {
            get { return _infoIcon; }
            set
            {
                _infoIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Returned when WorkComplete reaches 1 or more; the setter invalidates the column so
        /// existing rows pick up the new image.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image CompletedIcon
        {
            get
            {
                if (_completedIcon == null)
                {
                    _completedIcon = GetIconFromCache("IQINFOCOLUMN_COMPLETEDICON");
                }
                return _completedIcon;
            }
            set
            {
                _completedIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image OverdueIcon
        {
            get
            {
                if (_overdueIcon == null)
                {
                    _overdueIcon = GetIconFromCache("IQINFOCOLUMN_OVERDUEICON");
                }
                return _overdueIcon;
            }
            set
            {
                _overdueIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image ViolatedConstraintIcon
        {
            get
            {
                if (_violatedConstraintIcon == null)
                {
                    _violatedConstraintIcon = GetIconFromCache("IQINFOCOLUMN_VIOLATEDCONSTRAINTICON");
                }
                return _violatedConstraintIcon;
            }
            set
            {
                _violatedConstraintIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image LockedIcon
        {
            get
            {
                if (_isLockedIcon == null)
                {
                    _isLockedIcon = GetIconFromCache("IQINFOCOLUMN_LOCKICON");
                }
                return _isLockedIcon;
            }
            set
            {
                _isLockedIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image NotAffectedIcon
        {
            get
            {
                if (_notAffectedIcon == null)
                {
                    _notAffectedIcon = GetIconFromCache("IQINFOCOLUMN_NOTAFFECTEDICON");
                }
                return _notAffectedIcon;
            }
            set
            {
                _notAffectedIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image IsPublicationIcon
        {
            get
            {
                if (_isPublicationIcon == null)
                {
                    _isPublicationIcon = GetIconFromCache("IQINFOCOLUMN_EXTERNALACTIVITYICON");
                }
                return _isPublicationIcon;
            }
            set
            {
                _isPublicationIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Builds the icons for one activity row, in three exclusive branches. A project summary
        /// can show only the overdue icon. A publication always shows only the publication icon.
        /// Any other activity can collect, in this order: locked, then either completed or overdue,
        /// then violated constraint, then unread comments. For example, a read-only task at 50%
        /// work that is overdue and has two unread comments yields locked, overdue and the comment
        /// badge for the count 2.
        /// </summary>
        protected virtual Image[] GetActivityImages(IGanttActivity activity)
        {
            List<Image> images = new List<Image>();

            if (activity.IsProjectSummary)
            {
                Image overdueImage = GetOverdueImage(activity);
                if (overdueImage != null)
                {
                    images.Add(overdueImage);
                }
            }
            else if (activity.IsPublication)
            {
                // The publication tooltip is used as a format string, with the publication info,
                // or the resource text for a missing project name, as its argument.
                Image isPublicationImage = IsPublicationIcon;
                string publicationInfo = activity.PublicationInfo;

                if (string.IsNullOrEmpty(publicationInfo))
                {
                    publicationInfo = IQResourceManager.StringResources.GetString("NO_PROJECT_NAME");
                }

                isPublicationImage.SetToolTip(String.Format(IsPublicationToolTip, publicationInfo));
                images.Add(isPublicationImage);
            }
            else
            {
                if (activity.ReadOnly)
                {
                    Image lockedImage = LockedIcon;
                    // The display name of whoever holds the lock is passed as the format argument
                    // of the locked tooltip.
                    lockedImage.SetToolTip(String.Format(LockedToolTip, activity.LockedByDisplayName));
                    images.Add(lockedImage);
                }

                // A WorkComplete of 1 or more counts as done, which rules out the overdue icon for
                // that row. The done date's Value is read unconditionally in this branch, so a
                // completed activity is expected to carry a done date.
                if (activity.WorkComplete >= 1f)
                {
                    Image completedImage = CompletedIcon;
                    // Reservations and ordinary activities get different completed wording, but
                    // both receive the done date as a short date string.
                    string toolTip = (activity.IsReservation) ? CompletedReservationToolTip : CompletedToolTip;
                    completedImage.SetToolTip(String.Format(toolTip, activity.DoneDate.Value.ToShortDateString()));
                    images.Add(completedImage);
                }
                else
                {
                    Image overdueImage = GetOverdueImage(activity);
                    if (overdueImage != null)
                    {
                        images.Add(overdueImage);
                    }
                }

                Image violatedConstraintImage = GetViolatedConstraintImage(activity);
                if (violatedConstraintImage != null)
                {
                    images.Add(violatedConstraintImage);
                }

                Image unreadCommentsimage = GetUnreadCommentsImage(activity);
                if (unreadCommentsimage != null)
                {
                    images.Add(unreadCommentsimage);
                }
            }

            return images.ToArray();
        }

        /// <summary>
        /// Returns the overdue icon, with reservation or ordinary wording, or null. A summary row
        /// that is currently expanded never shows it, while a collapsed summary or a non-summary
        /// row shows it whenever IsOverdue reports true.
        /// </summary>
        private Image GetOverdueImage(IGanttActivity activity)
        {
            var isRowExpanded = activity.IsSummary && Table.IsRowExpanded(activity);
            if ((!isRowExpanded) && activity.IsOverdue())
            {
                Image overdueImage = OverdueIcon;
                overdueImage.SetToolTip((activity.IsReservation) ? OverdueReservationToolTip : OverdueToolTip);
                return overdueImage;
            }
            return null;
        }

        /// <summary>
        /// Uses the same expanded-summary rule as GetOverdueImage, but tests IsViolated: a violated
        /// constraint is flagged on collapsed summaries and plain activities, not on an open
        /// summary.
        /// </summary>
        private Image GetViolatedConstraintImage(IGanttActivity activity)
        {
            var isRowExpanded = activity.IsSummary && Table.IsRowExpanded(activity);
            if (!isRowExpanded && activity.IsViolated())
            {
                Image image = ViolatedConstraintIcon;
                image.SetToolTip(ConstraintViolatedToolTip);
                return image;
            }
            return null;
        }

        /// <summary>
        /// A null UnreadComments sequence counts as zero, so no badge is added. Otherwise the badge
        /// for that exact count is fetched, and its tooltip lists every unread comment separated by
        /// a blank line.
        /// </summary>
        private Image GetUnreadCommentsImage(IGanttActivity activity)
        {
            var unreadCommentsCount = activity.UnreadComments != null ? activity.UnreadComments.Count() : 0;
            if (unreadCommentsCount > 0)
            {
                var image = GetUnreadCommentsImage(unreadCommentsCount);
                image.SetToolTip(string.Join("\r\n\r\n", activity.UnreadComments));
                return image;
            }
            return null;
        }

        /// <summary>
        /// Returns one badge bitmap per distinct count, keyed as "UnreadComments_" plus the number,
        /// so the count 3 is built once and then reused from the cache under "UnreadComments_3".
        /// </summary>
        private Image GetUnreadCommentsImage(int unreadComments)
        {
            Image image = null;
            string key = "UnreadComments_" + unreadComments;
            // The lookup and the insertion happen inside one lock on the column, so two callers
            // here cannot both miss the same key and then both try to add it.
            lock (this)
            {
                if (!_iconCache.TryGetValue(key, out image))
                {
                    Font font = new Font("Segoe UI", 8.25f, FontStyle.Bold);
                    Image commentIcon = GetIconFromCache("COMMENT_SMALL");
                    string value = unreadComments.ToString();
                    int commentWidth = commentIcon.Width;
                    // The badge is the comment icon with the count drawn to its right. For
                    // example, a 16-pixel icon plus a count whose measured text is 9 pixels wide
                    // gives a 25-pixel bitmap at the icon's height.
                    int width = commentWidth + TextRenderer.MeasureText(value, font).Width;
                    int height = commentIcon.Height;
                    image = new Bitmap(width, height);
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        graphics.DrawImage(commentIcon, new Point(0, 0));
                        graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                        // The count is drawn in blue, starting exactly where the icon ends, at the
                        // top edge of the bitmap.
                        graphics.DrawString(value, font, Brushes.Blue, commentWidth, 0f);
                    }

                    // The new bitmap is stored in the cache and never disposed here, so later
                    // calls for the same count return this same instance.
                    _iconCache.Add(key, image);
                }
            }
            return image;
        }

        /// <summary>
        /// A resource with no reservations gets the not-affected icon, and a resource with
        /// non-empty Info also gets the info icon, in that order. Neither icon has its tooltip set
        /// here; GetResourceToolTip works the text out again on hover.
        /// </summary>
        protected virtual Image[] GetResourceImages(IResource resource)
        {
            List<Image> images = new List<Image>();

            if (resource.Reservations.Count == 0)
            {
                images.Add(NotAffectedIcon);
            }

            string info = resource.Info;
            if (!String.IsNullOrEmpty(info))
            {
                images.Add(InfoIcon);
            }

            return images.ToArray();
        }

        /// <summary>
        /// Rows whose value is neither an activity nor a resource return null rather than an empty
        /// array.
        /// </summary>
        protected override Image[] GetImages(int rowIndex)
        {
            object value = Table.GetValueAt(rowIndex);
            if (value is IGanttActivity)
            {
                return GetActivityImages(value as IGanttActivity);
            }
            else if (value is IResource)
            {
                return GetResourceImages(value as IResource);
            }

            return null;
        }

        /// <summary>
        /// A null node list or more than 10 changed nodes repaints the whole column instead of
        /// touching cells one by one. For each changed activity, the activities on the far side of
        /// its constraints in both directions are gathered, and their cells in this column are
        /// invalidated. For example, with constraints A to B and C to A, a change to A repaints the
        /// rows of B and C. Activities that are not currently rows, where IndexOfRow gives -1, are
        /// skipped.
        /// </summary>
        protected internal override void RowsChanged(object[] nodes, int[] indexes, string property)
        {
            if (nodes == null || nodes.Length > 10)
            {
                Table.InvalidateColumn(this);
                return;
            }

            foreach (object node in nodes)
            {
                if (node is IActivity)
                {
                    IActivity activity = (IActivity)node;
                    var dependentActivities = new HashSet();
                    foreach (IConstraint constraint in activity.FromConstraints)
                    {
                        dependentActivities.Add(constraint.ToActivity);
                    }
                    foreach (IConstraint constraint in activity.ToConstraints)
                    {
                        dependentActivities.Add(constraint.FromActivity);
                    }

                    if (dependentActivities.Count > 0)
                    {
                        int columnIndex = Table.Columns.IndexOf(this);
                        foreach (IActivity a in dependentActivities)
                        {
                            int rowIndex = Table.IndexOfRow(a);
                            if (rowIndex != -1)
                            {
                                Table.InvalidateCell(rowIndex, columnIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any property change asks for the column to be invalidated, whatever the property name.
        /// </summary>
        protected internal override bool ShouldInvalidateColumn(string property)
        {
            return true;
        }

        /// <summary>
        /// Always allows a tooltip here; when the pointer is over no image, GetToolTipValue returns
        /// an empty string instead.
        /// </summary>
        public override bool ShouldShowToolTip(int rowIndex, Point p)
        {
            return true;
        }

        /// <summary>
        /// Routes by row type: activities read the text attached to the image, resources rebuild
        /// it, and any other value gets an empty string.
        /// </summary>
        protected virtual string GetToolTipValue(object value, Image image)
        {
            if (value is IActivity)
            {
                return GetActivityToolTip(value as IActivity, image);
            }
            else if (value is IResource)
            {
                return GetResourceToolTip(value as IResource, image);
            }
            return string.Empty;
        }

        /// <summary>
        /// The activity argument is not consulted; the text is whatever was last attached to this
        /// image object through SetToolTip while the icons were built.
        /// </summary>
        private string GetActivityToolTip(IActivity activity, Image image)
        {            
            if (image != null)
            {
                return image.GetToolTip();
            }

            return string.Empty;
        }

        /// <summary>
        /// Identifies the icon by reference equality with the current InfoIcon and NotAffectedIcon
        /// property values. Replacing either property therefore changes which images are matched
        /// here.
        /// </summary>
        private string GetResourceToolTip(IResource resource, Image image)
        {
            if (image == InfoIcon)
            {
                string info = resource.Info;

                // Notes longer than 70 characters are cut to their first 70 and given "...", so a
                // 100-character note shows as 73 characters after the NoteToolTip prefix.
                if (info.Length > 70)
                {
                    info = info.Substring(0, 70);
                    info += "...";
                }
                return NoteToolTip + info;
            }
            else if (image == NotAffectedIcon)
            {
                return ResourceNotAffectedToolTip;
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the image under point p in the given row through the inherited PointToImage. If
        /// there is none, the text is empty and the row value is not fetched at all.
        /// </summary>
        public override string GetToolTipValue(int rowIndex, Point p)
        {
            var image = PointToImage(rowIndex, p);
            if (image != null)
            {
                object value = Table.GetValueAt(rowIndex);
                return GetToolTipValue(value, image);
            }
            return string.Empty;
        }
    }
}
