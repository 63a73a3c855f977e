/*
 * Builds Outlook mail, task and appointment items through a Redemption MAPI session from the
 * values a caller sets on one OutlookNotification object, then sends, saves or displays them. A
 * caller fills Subject, Body, dates, recipients and categories, picks NotificationType and calls
 * Notify. Notify routes through IQAppDomain.Invoke to NotifyByEmail, NotifyByTask or
 * NotifyByAppointment, retrying once on failure. Each of those three opens its own MapiSession,
 * turns security warnings off while it works and back on in a finally block. Saved tasks and
 * appointments raise ItemSaved with store and entry IDs, which UpdateOutlookItems takes back in
 * the reverse order (entryId, storeId) to edit that item.
 */
using System;
using System.Collections.Generic;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Windows.Outlook.Mapi;
using DevExpress.XtraEditors;
using Redemption;
using PrineNex.Common.Threading;
using Interop.Redemption;

namespace PrineNex.Common.Windows.Outlook
{
	/// <summary>
	/// State lives in mutable properties, so one instance can be reused; NotifyByAppointment writes
	/// the resulting GlobalAppointmentId back, and a later call on the same instance first searches
	/// the calendar for that ID.
	/// </summary>
	public class OutlookNotification
	{
		#region Notification events

		/// <summary>
		/// Types of events to notify about.
		/// </summary>
		public enum EventType
		{
			Modified = 1,
			Deleted = 2,
			RessourceAdded = 3,
			RessourceRemoved = 4,
			PredecessorDone = 5,
			ProjectNoteAdded = 6,
			DocumentAdded = 7,
			ReminderNotification = 8
		}

		#endregion

		#region Protected Delegates

		private delegate void NoitifyContactDelegate(OutlookNotificationTypes notificationType);

		#endregion

		#region Notification Events

		/// <summary>
		/// Define notified event handler
		/// </summary>
		/// <param name="storeId">Outlook folder store ID</param>
		/// <param name="entryId">ID of the item saved</param>
		public delegate void NotifiedEventHandler(string storeId, string entryId);

		/// <summary>
		/// Item was saved in OOM/Exchange
		/// </summary>
		public event NotifiedEventHandler ItemSaved;

		#endregion

		#region Private Variables

		/// <summary>
		/// These backing fields stay null until their property getter first runs, so the public
		/// getters never hand out null.
		/// </summary>
		private PrineNex.Common.Collections.Generics.ObserverList<string> _categories;
		private List<IRecipient> _recipients;
		private List<IRecipient> _ccRecipients;
		private List<IRecipient> _bccRecipients;
		private List<IAttachment> _attachments;
		/// <summary>
		/// Holds the zero value of OutlookNotificationTypes until NotificationType is assigned, and
		/// is only written through that validating setter.
		/// </summary>
		private OutlookNotificationTypes _notificationType; 

		#endregion

		#region Public Properties

		/// <summary>
		/// Indicates if the meeting is canceled
		/// </summary>
		public bool MeetingCanceled { get; set; }

		/// <summary>
		/// GlobalAppointmentId of the outlook entry
		/// </summary>
		public string GlobalAppointmentId { get; set; }

		/// <summary>
		/// Subject of notification
		/// </summary>
		public string Subject { get; set; }
		/// <summary>
		/// Body of notification
		/// </summary>
		public string Body { get; set; }
		
		/// <summary>
		/// The HtmlBody.
		/// </summary>
		public string HtmlBody { get; set; }
		
		/// <summary>
		/// Categories/color of the outlook object
		/// </summary>
		public ObserverList<string> Categories
		{
			get
			{
				// The list is created on first access, so callers can Add without a null check;
				// later reads return the same list.
				if (_categories == null)
					_categories = new ObserverList<string>();
				return _categories;
			}
		}

		/// <summary>
		/// Recipients of the object.
		/// </summary>
		public List<IRecipient> Recipients
		{
			get
			{
				if(_recipients == null)
					_recipients = new List<IRecipient>();
				return _recipients;
			}
		}

		/// <summary>
		/// CC Recipients of the object.
		/// </summary>
		public List<IRecipient> CcRecipients
		{
			get
			{
				if(_ccRecipients == null)
					_ccRecipients = new List<IRecipient>();
				return _ccRecipients;
			}
		}

		/// <summary>
		/// BCC recipients of the object.
		/// </summary>
		public List<IRecipient> BccRecipients
		{
			get
			{
				if(_bccRecipients == null)
					_bccRecipients = new List<IRecipient>();
				return _bccRecipients;
			}
		}

		/// <summary>
		/// Start of notification.
		/// </summary>
		public DateTime Start { get; set; }

		/// <summary>
		/// End of notification.
		/// </summary>
		public DateTime End { get; set; }

		/// <summary>
		/// Type of notification.
		/// </summary>
		public OutlookNotificationTypes NotificationType
		{
			get
			{
				return _notificationType;
			}
			set
			{
				// Enum.IsDefined accepts only declared members, so an OR-ed combination that is
				// not itself declared throws here.
				if (!Enum.IsDefined(typeof(OutlookNotificationTypes), value))
					throw new ArgumentOutOfRangeException("NotificationType::value");
				_notificationType = value;
			}
		}

		/// <summary>
		/// Progress of notification
		/// </summary>
		public int PercentComplete { get; set; }

		/// <summary>
		/// Location of the notification
		/// </summary>
		public string Location { get; set; }

		/// <summary>
		/// Attachments of the objects.
		/// </summary>
		public List<IAttachment> Attachments
		{
			get
			{
				if(_attachments == null)
					_attachments = new List<IAttachment>();
				return _attachments;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The OutlookNotification
		/// </summary>
		public OutlookNotification()
		{
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// Notify outlook.
		/// </summary>
		public void Notify()
		{
			// Dispatch uses the type current at call time, so NotificationType must be set before
			// Notify is called.
			Notify(NotificationType);
		}

		/// <summary>
		/// Update outlook appointment based on task.
		/// </summary>
		/// <param name="entryId">Entry id.</param>
		/// <param name="storeId">Store id.</param>
		public bool UpdateOutlookItems(string entryId, string storeId)
		{
			// Returns true when the IDs resolve to a task or appointment, whether or not anything
			// was written; any other item type returns false, and so does any exception, which is
			// swallowed.
			try
			{
				using (MapiSession session = new MapiSession())
				{
					object item = session.GetItemFromID(entryId, storeId);
					if(item is RDOTaskItem)
					{
						RDOTaskItem task = item as RDOTaskItem;
						// Writes and saves only when start, due date or subject differ, so a
						// change to PercentComplete alone is not written.
						if(task.StartDate != Start || task.DueDate != End || task.Subject != Subject)
						{
							// DateTime.MinValue counts as unset, so an unset Start or End leaves
							// the task's existing date alone.
							if (Start != DateTime.MinValue)
								task.StartDate = Start;
							if (End != DateTime.MinValue)
								task.DueDate = End;
							task.Subject = Subject;
							// Complete is true only at exactly 100: 100 marks the task done, while
							// 99 leaves it open with 99 percent.
							task.Complete = PercentComplete == 100;
							task.PercentComplete = PercentComplete;
							task.Save();
						}
						return true;
					}
					else if(item is RDOAppointmentItem)
					{
						RDOAppointmentItem appointment = item as RDOAppointmentItem;
						// Unlike the task branch, Start and End are written here even when they
						// are DateTime.MinValue, and Location is written along with them.
						if(appointment.Start != Start || appointment.End != End || appointment.Subject != Subject)
						{
							appointment.Start = Start;
							appointment.End = End;
							appointment.Subject = Subject;
							appointment.Location = Location;
							appointment.Save();
						}
						return true;
					}
					return false;
				}
			}
			catch
			{
				// note: do nothing
				return false;
			}
		}

		#endregion

		#region Private Functions

		private void Notify(OutlookNotificationTypes notificationType)
		{
			Notify(notificationType,true);
		}

		private void Notify(OutlookNotificationTypes notificationType, bool firstTry)
		{
			// The switch runs inside the delegate given to IQAppDomain.Invoke, so the retry below
			// makes a fresh Invoke call with firstTry set to false.
			IQAppDomain.Invoke(new Action(() =>
				{
					try
					{
						switch (notificationType)
						{
							case OutlookNotificationTypes.Email:
							case OutlookNotificationTypes.HTMLEmail:
								NotifyByEmail(notificationType);
								break;
							case OutlookNotificationTypes.Task:
							case OutlookNotificationTypes.TaskRequest:
								NotifyByTask(notificationType);
								break;
							case OutlookNotificationTypes.Appointment:
							case OutlookNotificationTypes.AppointmentRequest:
								NotifyByAppointment(notificationType);
								break;
							// These OR-ed combinations are matched but produce no item.
							case OutlookNotificationTypes.Email | OutlookNotificationTypes.TaskRequest:
							case OutlookNotificationTypes.Task | OutlookNotificationTypes.TaskRequest:
							case OutlookNotificationTypes.Email | OutlookNotificationTypes.Task | OutlookNotificationTypes.TaskRequest:
								break;
						}

					}
					catch
					{
						// Only the first failure retries; a failure on the retry is rethrown out
						// of the delegate.
						if (firstTry)
						{
							//workaround for error com not created yet
							Notify(notificationType,false);
						}
						else
						{
							throw;
						}
					}
				}));
		}

		/// <summary>
		/// Reuses a calendar item whose GlobalAppointmentID matches, otherwise creates a new
		/// appointment, fills it, then either sends it as a meeting or saves it and raises
		/// ItemSaved.
		/// </summary>
		private void NotifyByAppointment(OutlookNotificationTypes notificationType)
		{
			using (MapiSession session = new MapiSession())
			{
				MapiSecurity.DisableSecurtiyWarnings();

				RDOAppointmentItem appointment = null, existingAppointment = null;
				if(!string.IsNullOrEmpty(GlobalAppointmentId))
				{
					// Single quotes in the ID are doubled so it stays one quoted literal, e.g.
					// ab'c yields [GlobalAppointmentID] = 'ab''c'.
					var filter = "[GlobalAppointmentID] = '" + GlobalAppointmentId.Replace("'", "''") + "'";
					existingAppointment = session.FindItem(rdoDefaultFolders.olFolderCalendar, filter) as RDOAppointmentItem;
					if(existingAppointment != null)
					{
						appointment = existingAppointment;
					}
				}
				// Reached when the ID is empty or no calendar item matched it.
				if(appointment == null)
				{
					appointment = session.CreateItem(global::Outlook.OlItemType.olAppointmentItem) as RDOAppointmentItem;
				}

				try
				{
					// Add Recipients
					var existingRecipients = false;
					// Recipients are added only for AppointmentRequest; the boolean AddRecipients
					// returns decides the ending: false sends the item as a meeting, true saves it
					// like a plain appointment.
					if (OutlookNotificationTypes.AppointmentRequest == NotificationType)
					{
						existingRecipients = appointment.AddRecipients(Recipients);
						if (!existingRecipients)
						{
							// MeetingCanceled picks olMeetingCanceled; otherwise the status
							// becomes olMeeting.
							appointment.MeetingStatus = MeetingCanceled ? rdoMeetingStatus.olMeetingCanceled : (appointment.MeetingStatus = rdoMeetingStatus.olMeeting);
						}
					}

					// Appointment data.
					appointment.Subject = Subject;
					if (!string.IsNullOrWhiteSpace(Body))
					{
						// New text goes in front of the old body with no separator: Body X on an
						// item whose body is Y gives the current long date, then X, then Y.
						appointment.Body = DateTime.Now.ToLongDateString() + Body + appointment.Body;
					}
					if (Start != DateTime.MinValue)
					{
						appointment.Start = Start;
					}
					if (End != DateTime.MinValue)
					{
						appointment.End = End;
					}
					// Every notified appointment is marked free with a sounding reminder at start
					// time, overwriting these values on a reused item.
					appointment.BusyStatus = rdoBusyStatus.olFree;
					appointment.ReminderSet = true;
					appointment.ReminderPlaySound = true;
					appointment.ReminderMinutesBeforeStart = 0;
					appointment.Location = Location;

					// Set Categories
					var categories = new System.Text.StringBuilder();
					// Categories are joined with a comma, so "A" and "B" become "A, B".
					foreach (string str in Categories)
						categories.Append(categories.Length > 0 ? ", " + str : str);
					appointment.Categories = categories.ToString();

					if (OutlookNotificationTypes.AppointmentRequest == NotificationType && !existingRecipients)
					{
						if(!string.IsNullOrEmpty(GlobalAppointmentId))
						{
							appointment.GlobalAppointmentID = GlobalAppointmentId;
						}
						appointment.Send();
						// The ID is read after Send and before Delete, so GlobalAppointmentId
						// holds the sent meeting's ID after the local copy is removed.
						GlobalAppointmentId = appointment.GlobalAppointmentID;
						appointment.Delete();
					}
					else
					{
						appointment.Save();
						// A null ID leaves the earlier GlobalAppointmentId in place.
						if(appointment.GlobalAppointmentID != null)
						{
							GlobalAppointmentId = appointment.GlobalAppointmentID;
						}
						// ItemSaved fires only when it has subscribers and the item's parent is an
						// RDOFolder; the folder reference is released even if a handler throws.
						if (ItemSaved != null)
						{
							var folder = appointment.Parent as RDOFolder;
							if (folder != null)
							{
								try
								{
									string stordeId = folder.StoreID;
									string entryId = appointment.EntryID;

									ItemSaved(stordeId, entryId);
								}
								finally
								{
									System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
								}
							}
						}
					}

				}
				finally
				{
					// Runs on success and failure alike, so the COM reference is dropped and
					// security warnings are restored on every exit.
					System.Runtime.InteropServices.Marshal.ReleaseComObject(appointment);
					// When an existing item was found, appointment and existingAppointment refer
					// to the same object, so it is released only once here.
					if(existingAppointment != null && !ReferenceEquals(existingAppointment, appointment))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(existingAppointment);
					}
					MapiSecurity.EnableSecurtiyWarnings();
				}
			}
		}

		/// <summary>
		/// Always creates a new task; no existing item is looked up as in the appointment path.
		/// </summary>
		private void NotifyByTask(OutlookNotificationTypes notificationType)
		{
			using (MapiSession session = new MapiSession())
			{
				MapiSecurity.DisableSecurtiyWarnings();
				
				RDOTaskItem task = session.CreateItem(global::Outlook.OlItemType.olTaskItem) as RDOTaskItem;
				
				try
				{
					// Task data.
					task.Subject = Subject;
					task.Body = Body;
					if (Start != DateTime.MinValue)
					{
						task.StartDate = Start;
						task.ReminderSet = true;
						task.ReminderPlaySound = true;
						// The reminder fires five minutes before Start, e.g. Start 10:00 gives
						// 09:55; with no Start no reminder is set at all.
						task.ReminderTime = Start.AddMinutes(-5);
					}
					if (End != DateTime.MinValue)
						task.DueDate = End;
					task.PercentComplete = PercentComplete;

					// Set categories.
					var categories = new System.Text.StringBuilder();
					foreach (string str in Categories)
						categories.Append(categories.Length > 0 ? ", " + str : str);
					task.Categories = categories.ToString();

					// Add recipients.
					bool recipientsAdded = false;
					// Recipients go only on the To line, and only for TaskRequest.
					if (OutlookNotificationTypes.TaskRequest == NotificationType)
					{
						recipientsAdded = task.AddRecipients(Recipients, global::Outlook.OlMailRecipientType.olTo);
					}

					// Send or save task.
					if (OutlookNotificationTypes.TaskRequest == NotificationType && !recipientsAdded)
					{
						task.Recipients.ResolveAll();
						task.Assign();
						task.Send();
					}
					else
					{
						task.Save();
						if (ItemSaved != null)
						{
							var folder = task.Parent as RDOFolder;
							if (folder != null)
							{
								try
								{
									string stordeId = folder.StoreID;
									string entryId = task.EntryID;

									ItemSaved(stordeId, entryId);
								}
								finally
								{
									System.Runtime.InteropServices.Marshal.ReleaseComObject(folder);
								}
							}
						}
					}
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(task);
					MapiSecurity.EnableSecurtiyWarnings();
				}
			}
		}

		/// <summary>
		/// Builds and sends a new mail in one pass, addressing To, CC and BCC from the three
		/// recipient lists.
		/// </summary>
		private void NotifyByEmail(OutlookNotificationTypes notificationType)
		{
			using(MapiSession session = new MapiSession())
			{
				MapiSecurity.DisableSecurtiyWarnings();
				
				RDOMail mail = session.CreateItem(global::Outlook.OlItemType.olMailItem) as RDOMail;
				
				try
				{
					// Add recipients
					mail.AddRecipients(Recipients, global::Outlook.OlMailRecipientType.olTo);
					mail.AddRecipients(CcRecipients, global::Outlook.OlMailRecipientType.olCC);
					mail.AddRecipients(BccRecipients, global::Outlook.OlMailRecipientType.olBCC);

					// Mail Data
					mail.Subject = Subject;
					mail.Body = Body;
					// Only HTMLEmail rewrites image sources; plain Email stores HtmlBody
					// unchanged, and HTMLBody is assigned after Body.
					mail.HTMLBody = notificationType == OutlookNotificationTypes.HTMLEmail ? ReplaceImageUrls(HtmlBody) : HtmlBody;

					// Set categories
					var categories = new System.Text.StringBuilder();
					foreach (string str in Categories)
						categories.Append(categories.Length > 0 ? ", " + str : str);
					mail.Categories = categories.ToString();

					// Send mail
					mail.Send();
				}
				finally
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(mail);
					MapiSecurity.EnableSecurtiyWarnings();
				}
			}
		}

		/// <summary>
		/// Collects each distinct non-empty img src, maps it to the text after its last slash, then
		/// replaces every occurrence of that src string anywhere in the HTML with prefix plus that
		/// name.
		/// </summary>
		private string ReplaceImageUrls(string htmlText)
		{
			var uris = new System.Collections.Hashtable();
			var prefix = "https://www.icons.example/icons/";
			// Group 2 is the src value between quotes; without RegexOptions.Singleline an img tag
			// split across lines is not matched.
			var imgRegex = "(<img.*?src=['\"](.*?)[\"'].*?>)";

			var matches = System.Text.RegularExpressions.Regex.Matches(htmlText, imgRegex);
			for (int i = 0; i < matches.Count; i++)
			{
				var imgUrl = matches[i].Groups[2].Value;
				// E.g. src images/a/logo.png maps to logo.png; a src with no slash maps to itself,
				// since LastIndexOf gives -1 and Substring(0) is the whole string.
				if (imgUrl.Length > 0 && !uris.ContainsKey(imgUrl))
					uris.Add(imgUrl, imgUrl.Substring(imgUrl.LastIndexOf("/") + 1));
			}
			
			var imgSrc = htmlText;
			// Hashtable key order is unspecified, so replacements run in no fixed order.
			foreach(string key in uris.Keys)
			{
				var name = prefix + uris[key];
				imgSrc = imgSrc.Replace(key, name);
			}
			return imgSrc;
		}

		/// <summary>
		/// Creates a new appointment with the given busy status and a reminder at start; with no CC
		/// recipients it is only saved, otherwise it is sent as a meeting to the CC list, and
		/// security warnings are turned off only for that send.
		/// </summary>
		public void SetReminder(rdoBusyStatus busyStatus)
		{
			using(MapiSession session = new MapiSession())
			{
				RDOAppointmentItem appointment = session.CreateItem(global::Outlook.OlItemType.olAppointmentItem) as RDOAppointmentItem;

				// Appointment information.
				appointment.Location = string.Empty;
				appointment.Subject = Subject;
				appointment.Body = Body;
				appointment.Start = Start;
				appointment.End = End;
				appointment.BusyStatus = busyStatus;
				appointment.ReminderSet = true;
				appointment.ReminderMinutesBeforeStart = 0;

				// If no recipients, the appointment is private,
				// otherwise a meeting.
				if(CcRecipients.Count == 0)
				{
					appointment.Save();
					return;
				}

				MapiSecurity.DisableSecurtiyWarnings();
				try
				{
					appointment.MeetingStatus = rdoMeetingStatus.olMeeting;
					appointment.AddRecipients(CcRecipients);
					appointment.Send();
				}
				finally
				{
					MapiSecurity.EnableSecurtiyWarnings();
				}
			}
		}

		/// <summary>
		/// Opens a filled new mail with attachments for the user instead of sending it; Body is set
		/// before HTMLBody, as in NotifyByEmail.
		/// </summary>
		public void Display()
		{
			using (MapiSession session = new MapiSession())
			{
				MapiSecurity.DisableSecurtiyWarnings();

				RDOMail mail = session.CreateItem(global::Outlook.OlItemType.olMailItem) as RDOMail;

				try
				{
					// Add recipients
					mail.AddRecipients(Recipients, global::Outlook.OlMailRecipientType.olTo);
					mail.AddRecipients(CcRecipients, global::Outlook.OlMailRecipientType.olCC);
					mail.AddRecipients(BccRecipients, global::Outlook.OlMailRecipientType.olBCC);

					// Mail Data and attachments.
					mail.AddAttachment(Attachments);
					mail.Subject = Subject;
					mail.Body = Body;
					mail.HTMLBody = HtmlBody;

					// Set categories
					var categories = new System.Text.StringBuilder();
					foreach (string str in Categories)
						categories.Append(categories.Length > 0 ? ", " + str : str);
					mail.Categories = categories.ToString();

					mail.Display();
				}
				finally
				{
					MapiSecurity.EnableSecurtiyWarnings();
				}
			}
		}
		#endregion
	}
}
