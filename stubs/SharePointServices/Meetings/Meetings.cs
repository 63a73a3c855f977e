// Stand-in for the SharePoint web services: the meetings service (_vti_bin/Meetings.asmx),
// keeping meeting workspaces (sub-webs) and the meetings of the in-memory web.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Meetings
{
    public enum AttendeeResponse
    {
        responseAccepted,
        responseTentative,
        responseDeclined
    }

    /// <summary>Time zone of a new workspace: minutes from UTC.</summary>
    public class TimeZoneInf
    {
        public int bias;
    }

    public class Meetings : SoapServiceProxy
    {
        public XmlNode AddMeeting(string organizerEmail, string uid, uint sequence, DateTime utcDateStamp, string title, string location,
            DateTime utcDateStart, DateTime utcDateEnd, bool nonGregorian)
        {
            return Call(web => Add(web, new SpMeeting
            {
                Uid = uid,
                Sequence = sequence,
                DateStamp = utcDateStamp,
                Title = title,
                Location = location,
                Start = utcDateStart,
                End = utcDateEnd,
                Organizer = organizerEmail
            }, "AddMeeting"));
        }

        public XmlNode AddMeetingFromICal(string organizerEmail, string icalText)
        {
            return Call(web =>
            {
                SpMeeting meeting = FromICal(icalText);
                meeting.Organizer = organizerEmail;
                return Add(web, meeting, "AddMeetingFromICal");
            });
        }

        public void UpdateMeeting(string uid, uint sequence, DateTime utcDateStamp, string title, string location,
            DateTime utcDateStart, DateTime utcDateEnd, bool nonGregorian)
        {
            Call(web =>
            {
                SpMeeting meeting = Current(web, uid, sequence);
                meeting.Sequence = sequence;
                meeting.DateStamp = utcDateStamp;
                meeting.Title = title;
                meeting.Location = location;
                meeting.Start = utcDateStart;
                meeting.End = utcDateEnd;
            });
        }

        /// <summary>Applies an iCalendar update (by its UID); ignoreAttendees leaves the attendee responses as they are.</summary>
        public XmlNode UpdateMeetingFromICal(string icalText, bool ignoreAttendees)
        {
            return Call(web =>
            {
                SpMeeting update = FromICal(icalText);
                SpMeeting meeting = Current(web, update.Uid, update.Sequence);
                meeting.Sequence = update.Sequence;
                meeting.DateStamp = update.DateStamp;
                meeting.Title = update.Title;
                meeting.Location = update.Location;
                meeting.Start = update.Start;
                meeting.End = update.End;
                meeting.Cancelled = update.Cancelled;
                if (!ignoreAttendees)
                {
                    foreach (var response in update.Responses)
                    {
                        meeting.Responses[response.Key] = response.Value;
                    }
                }
                XmlElement result = SpXml.Root("UpdateMeetingFromICal");
                SpXml.Add(result, "AttendeeUpdateStatus", "Code", 0, "Detail", "", "ManageUserPage", web.Url + "/_layouts/people.aspx");
                return (XmlNode)result;
            });
        }

        /// <summary>Cancels the meeting (it can be restored) or, when cancelMeeting is false, removes it.</summary>
        public void RemoveMeeting(uint recurrenceId, string uid, uint sequence, DateTime utcDateStamp, bool cancelMeeting)
        {
            Call(web =>
            {
                SpMeeting meeting = Current(web, uid, sequence);
                if (cancelMeeting)
                {
                    meeting.Cancelled = true;
                    meeting.Sequence = sequence;
                }
                else
                {
                    web.Meetings.Remove(meeting);
                }
            });
        }

        public void RestoreMeeting(string uid)
        {
            Call(web =>
            {
                web.GetMeeting(uid).Cancelled = false;
            });
        }

        public void SetAttendeeResponse(string attendeeEmail, uint recurrenceId, string uid, uint sequence, DateTime utcDateTimeOrganizerCriticalChange,
            DateTime utcDateTimeAttendeeCriticalChange, AttendeeResponse response)
        {
            Call(web =>
            {
                web.GetMeeting(uid).Responses[attendeeEmail] = response.ToString();
            });
        }

        /// <summary>Makes a meeting workspace under the addressed web and returns its URL.</summary>
        public XmlNode CreateWorkspace(string title, string templateName, uint lcid, TimeZoneInf timeZoneInformation)
        {
            return Call(web =>
            {
                SpWeb workspace = web.CreateWeb(web.UniqueWebName(title), title, "", lcid, string.IsNullOrEmpty(templateName) ? "MPS#0" : templateName);
                workspace.IsMeetingWorkspace = true;
                workspace.TimeZoneBias = timeZoneInformation == null ? 0 : timeZoneInformation.bias;
                return (XmlNode)SpXml.Root("CreateWorkspace", "Url", workspace.Url);
            });
        }

        /// <summary>Deletes the addressed web, which must be a meeting workspace.</summary>
        public void DeleteWorkspace()
        {
            Call(web =>
            {
                if (!web.IsMeetingWorkspace)
                {
                    throw SpFault.Create(web.Url + " is not a meeting workspace.");
                }
                web.Delete();
            });
        }

        public void SetWorkspaceTitle(string title)
        {
            Call(web =>
            {
                web.Title = title;
                web.LastModified = DateTime.Now;
            });
        }

        /// <summary>The meeting workspaces under the addressed web (those for recurring meetings when recurring).</summary>
        public XmlNode GetMeetingWorkspaces(bool recurring)
        {
            return Call(web =>
            {
                XmlElement result = SpXml.Root("MeetingWorkspaces");
                foreach (SpWeb workspace in web.Webs.Where(w => w.IsMeetingWorkspace && w.IsRecurringWorkspace == recurring))
                {
                    SpXml.Add(result, "Workspace", "Url", workspace.Url, "Title", workspace.Title);
                }
                return (XmlNode)result;
            });
        }

        /// <summary>requestFlags: 1 = may create workspaces, 2 = languages, 4 = workspace templates, 8 = status of this workspace.</summary>
        public XmlNode GetMeetingsInformation(uint requestFlags, uint lcid)
        {
            return Call(web =>
            {
                XmlElement result = SpXml.Root("MeetingsInformation");
                if ((requestFlags & 1) != 0)
                {
                    SpXml.AddText(result, "AllowCreate", true);
                }
                if ((requestFlags & 2) != 0)
                {
                    XmlElement languages = SpXml.Add(result, "ListTemplateLanguages");
                    foreach (uint language in web.Server.Languages)
                    {
                        SpXml.AddText(languages, "LCID", language);
                    }
                }
                if ((requestFlags & 4) != 0)
                {
                    XmlElement templates = SpXml.Add(result, "ListTemplates");
                    foreach (SiteTemplateInfo template in SharePointServer.SiteTemplates.Where(t => t.Name.StartsWith("MPS")))
                    {
                        SpXml.Add(templates, "Template", "Name", template.Name, "Title", template.Title, "Id", template.Id);
                    }
                }
                if ((requestFlags & 8) != 0)
                {
                    SpXml.Add(result, "WorkspaceStatus", "UniquePermissions", web.Permissions.Count > 0,
                        "MeetingCount", web.Meetings.Count, "AnyMeetingsCancelled", web.Meetings.Any(m => m.Cancelled));
                }
                return (XmlNode)result;
            });
        }

        static XmlNode Add(SpWeb web, SpMeeting meeting, string rootName)
        {
            if (string.IsNullOrEmpty(meeting.Uid) || web.Meetings.Any(m => m.Uid.Equals(meeting.Uid, StringComparison.OrdinalIgnoreCase)))
            {
                throw SpFault.Create("The meeting UID is empty or already in this workspace: " + meeting.Uid);
            }
            meeting.RecurrenceId = (uint)web.Meetings.Count + 1;
            web.Meetings.Add(meeting);
            web.IsRecurringWorkspace |= web.IsMeetingWorkspace && meeting.Recurring;
            return SpXml.Root(rootName, "Url", web.Url + "/default.aspx?InstanceID=" + meeting.RecurrenceId);
        }

        /// <summary>The meeting, refusing an update older (lower sequence) than what is stored.</summary>
        static SpMeeting Current(SpWeb web, string uid, uint sequence)
        {
            SpMeeting meeting = web.GetMeeting(uid);
            if (sequence < meeting.Sequence)
            {
                throw SpFault.Create("The update of meeting " + uid + " (sequence " + sequence + ") is older than the stored one (" + meeting.Sequence + ").");
            }
            return meeting;
        }

        /// <summary>Reads the first VEVENT of iCalendar text: UID, SEQUENCE, DTSTAMP, SUMMARY, LOCATION, DTSTART, DTEND, STATUS and ATTENDEE PARTSTAT.</summary>
        static SpMeeting FromICal(string icalText)
        {
            SpMeeting meeting = new SpMeeting { Title = "", Location = "" };
            List<string> lines = new List<string>();
            foreach (string raw in (icalText ?? "").Replace("\r\n", "\n").Split('\n'))
            {
                if ((raw.StartsWith(" ") || raw.StartsWith("\t")) && lines.Count > 0)
                {
                    lines[lines.Count - 1] += raw.Substring(1);
                }
                else
                {
                    lines.Add(raw);
                }
            }
            bool inEvent = false;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string[] nameAndParams = line.Substring(0, colon).Split(';');
                string name = nameAndParams[0].ToUpperInvariant();
                string value = line.Substring(colon + 1);
                if (name == "BEGIN" && value == "VEVENT")
                {
                    inEvent = true;
                }
                else if (name == "END" && value == "VEVENT")
                {
                    break;
                }
                else if (inEvent)
                {
                    switch (name)
                    {
                        case "UID": meeting.Uid = value; break;
                        case "SEQUENCE": meeting.Sequence = uint.Parse(value, CultureInfo.InvariantCulture); break;
                        case "DTSTAMP": meeting.DateStamp = ICalDate(value); break;
                        case "SUMMARY": meeting.Title = value; break;
                        case "LOCATION": meeting.Location = value; break;
                        case "DTSTART": meeting.Start = ICalDate(value); break;
                        case "DTEND": meeting.End = ICalDate(value); break;
                        case "STATUS": meeting.Cancelled = value == "CANCELLED"; break;
                        case "RRULE": meeting.Recurring = true; break;
                        case "ATTENDEE":
                            string status = nameAndParams.Skip(1).Where(p => p.StartsWith("PARTSTAT=")).Select(p => p.Substring(9)).FirstOrDefault();
                            if (status != null)
                            {
                                meeting.Responses[value.Replace("mailto:", "").Replace("MAILTO:", "")] = status;
                            }
                            break;
                    }
                }
            }
            if (string.IsNullOrEmpty(meeting.Uid))
            {
                throw SpFault.Create("The iCalendar text holds no event with a UID.");
            }
            return meeting;
        }

        static DateTime ICalDate(string value)
        {
            string[] formats = { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyyMMdd" };
            return DateTime.ParseExact(value, formats, CultureInfo.InvariantCulture,
                value.EndsWith("Z") ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.None);
        }
    }
}
