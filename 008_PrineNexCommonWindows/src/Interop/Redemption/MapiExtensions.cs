/*
 * Adds recipients and file attachments to Redemption mail, task and appointment items. Each public
 * AddRecipient first adds the recipient by its Address; if that yields no entry or an unresolved
 * one, it drops the entry and adds by Email instead, with private helpers doing the add and
 * resolve and skipping empty strings. The final entry's address is then compared with the current
 * user's SMTP address read from a new MapiSession, and each AddRecipients loop reports whether any
 * added entry was that user. Only the appointment overload skips recipients already on the item.
 */
using System;
using System.Collections.Generic;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using Outlook;
using Redemption;

namespace Interop.Redemption
{
    public static class MapiExtensions
    {
        #region AddRecipients
        public static bool AddRecipients(this RDOAppointmentItem item, List<IRecipient> recipients)
        {
            // Stays false for an empty list or when no newly added recipient turns out to be the
            // current user.
            var result = false;

            foreach (var recipient in recipients)
            {
                var exists = false;

                // Every existing recipient is resolved before the check, and the match is an
                // exact, case-sensitive string comparison on Address, so the same person stored
                // under another address form is added again.
                foreach (RDORecipient i in item.Recipients)
                {
                    var ai = (IRDORecipient)i;

                    ai.Resolve();
                    if (ai.Address == recipient.Address)
                    {

                        exists = true;
                        break;
                    }
                }

                // A recipient already on the item is skipped and never counts toward the result,
                // even when it is the current user.
                if (!exists && AddRecipient(item, recipient))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// AddRecipient
        /// </summary>
        /// <param name="item"></param>
        /// <param name="recipient"></param>
        /// <returns>ture if the receiver is the actual user</returns>
        public static bool AddRecipient(this RDOAppointmentItem item, IRecipient recipient)
        {
            // The helper returns null for a null or empty Address without touching the collection,
            // which sends control straight into the Email fallback.
            var appItemRecipient = item.AddRecipient(recipient.Address);

            if (appItemRecipient == null || !appItemRecipient.Resolved)
            {

                // Wenn die SMTP-Adresse (-Email) nicht aufgelöst werden kann,
                // obwohl die Exchange-Adresse angegeben wurde, dann dett den Versuch
                // einer anderen Adresse.
                if (appItemRecipient != null)
                {
                    // Deleting the unresolved entry keeps the item from holding both the failed
                    // recipient and the fallback one.
                    appItemRecipient.Delete();
                }

                // The fallback entry is kept whether or not it resolves; it is null when Email is
                // also null or empty.
                appItemRecipient = item.AddRecipient(recipient.Email);
            }

            // A session is opened and disposed for each recipient only to read the current user's
            // SMTP address.
            using (MapiSession mapiSession = new MapiSession())
            {
                return appItemRecipient != null && appItemRecipient.Address == mapiSession.GetCurrentSMTPAdress();
            }
        }


        public static bool AddRecipients(this RDOTaskItem item, List<IRecipient> recipients, OlMailRecipientType type)
        {
            var result = false;

            foreach (var recipient in recipients)
            {
                // Each call runs the Address-then-Email fallback; no check is made for addresses
                // already present, so calling twice with the same list adds each recipient twice.
                if (item.AddRecipient(recipient, type))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// AddRecipient
        /// </summary>
        /// <param name="item"></param>
        /// <param name="recipient"></param>
        /// <param name="type"></param>
        /// <returns>ture if the receiver is the actual user</returns>
        public static bool AddRecipient(this RDOTaskItem item, IRecipient recipient, OlMailRecipientType type)
        {
            // The type travels into the helper, which stores it on the entry before resolving it.
            var taskItemRecipient = item.AddRecipient(recipient.Address, type);

            if (taskItemRecipient == null || !taskItemRecipient.Resolved)
            {

                // Wenn die SMTP-Adresse (-Email) nicht aufgelöst werden kann,
                // obwohl die Exchange-Adresse angegeben wurde, dann dett den Versuch
                // einer anderen Adresse.
                if (taskItemRecipient != null)
                {
                    taskItemRecipient.Delete();
                }

                taskItemRecipient = item.AddRecipient(recipient.Email, type);
            }

            using (MapiSession mapiSession = new MapiSession())
            {
                return taskItemRecipient != null && taskItemRecipient.Address == mapiSession.GetCurrentSMTPAdress();
            }
        }

        public static bool AddRecipients(this RDOMail item, List<IRecipient> recipients, OlMailRecipientType type)
        {
            var result = false;

            foreach (var recipient in recipients)
            {
                // Same loop as the task overload: true if any added recipient is the current user,
                // false for an empty list.
                if (item.AddRecipient(recipient, type))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// AddRecipient
        /// </summary>
        /// <param name="item"></param>
        /// <param name="recipient"></param>
        /// <param name="type"></param>
        /// <returns>ture if the receiver is the actual user</returns>
        public static bool AddRecipient(this RDOMail item, IRecipient recipient, OlMailRecipientType type)
        {
            // First attempt by Address; the Email fallback below runs when this is null or
            // unresolved.
            var mailItemRecipient = item.AddRecipient(recipient.Address, type);

            if (mailItemRecipient == null || !mailItemRecipient.Resolved)
            {

                // Wenn die SMTP-Adresse (-Email) nicht aufgelöst werden kann,
                // obwohl die Exchange-Adresse angegeben wurde, dann dett den Versuch
                // einer anderen Adresse.
                if (mailItemRecipient != null)
                {
                    mailItemRecipient.Delete();
                }

                mailItemRecipient = item.AddRecipient(recipient.Email, type);
            }

            using (MapiSession mapiSession = new MapiSession())
            {
                return mailItemRecipient != null && mailItemRecipient.Address == mapiSession.GetCurrentSMTPAdress();
            }
        }
        #endregion

        #region Helpers
        private static RDORecipient AddRecipient(this RDOMail item, string address, OlMailRecipientType type)
        {
            // Null or empty addresses produce null and add nothing, letting the caller move on to
            // its fallback.
            if (!string.IsNullOrEmpty(address))
            {
                var rdoRecipient = item.Recipients.Add(address);

                if (rdoRecipient != null)
                {
                    // The OlMailRecipientType value is stored as its underlying integer.
                    rdoRecipient.Type = (int)type;
                    ((IRDORecipient)rdoRecipient).Resolve();
                }

                return rdoRecipient;
            }

            return null;
        }

        private static RDORecipient AddRecipient(this RDOTaskItem item, string address, OlMailRecipientType type)
        {
            if (!string.IsNullOrEmpty(address))
            {
                var rdoRecipient = item.Recipients.Add(address);

                if (rdoRecipient != null)
                {
                    rdoRecipient.Type = (int)type;
                    ((IRDORecipient)rdoRecipient).Resolve();
                }

                return rdoRecipient;
            }

            return null;
        }

        /// <summary>
        /// Unlike the mail and task helpers, no recipient type is set here, so entries keep the
        /// default Redemption assigns.
        /// </summary>
        private static RDORecipient AddRecipient(this RDOAppointmentItem item, string address)
        {
            if (!string.IsNullOrEmpty(address))
            {
                var rdoRecipient = item.Recipients.Add(address);

                if (rdoRecipient != null)
                {
                    ((IRDORecipient)rdoRecipient).Resolve();
                }

                return rdoRecipient;
            }

            return null;
        }
        #endregion

        #region AddAttachment
        public static void AddAttachment(this RDOMail item, List<IAttachment> attachments)
        {
            // Positions start at 1 and advance only for files that exist: with three attachments
            // where the second file is missing, the first and third are placed at positions 1 and
            // 2.
            var position = 1;

            foreach (var attachment in attachments)
            {
                // Missing files are skipped silently; the caller gets no sign that an attachment
                // was left out.
                if (System.IO.File.Exists(attachment.FilePath))
                {
                    var ra = (IRDOAttachments)item.Attachments;

                    // Each file is embedded by value, with FileName as its display name.
                    ra.Add(
                        attachment.FilePath,
                        OlAttachmentType.olByValue,
                        position,
                        attachment.FileName);

                    position++;
                }
            }
        }
        #endregion
    }
}
