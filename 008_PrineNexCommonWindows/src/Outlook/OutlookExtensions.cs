/*
 * Extension methods over the Outlook object model. One starts every send/receive sync object on a
 * thread-pool thread. The other hooks an action to a folder's ItemAdd event, at most once per
 * Items object, which is remembered in a static list. Both log exceptions through EventLogger
 * rather than passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using PrineNex.Common.Telemetry;

namespace PrineNex.Common.Windows.Outlook
{
    using Outlook = global::Outlook;

    public static class OutlookExtensions
    {
        #region Member Fields

        private static List<Outlook.Items> _syncFolder = new List<Outlook.Items>();
        private static List<Outlook.Items> _observerFolder = new List<Outlook.Items>();

        #endregion

        #region Extensions

        /// <summary>
        /// Returns at once: the work runs on a thread-pool thread, and any failure is only logged.
        /// SyncObjects is a 1-based collection, so the loop runs from 1 through Count.
        /// </summary>
        public static void SyncSendReceive(this Outlook._Application instance)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((item) =>
            {
                try
                {
                    Outlook.NameSpace namespc = instance.GetNamespace("MAPI");

                    for (int i = 1; i <= namespc.SyncObjects.Count; i++)
                    {
                        namespc.SyncObjects.Item(i).Start();
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.WriteEntry(ex);
                }
            }, null);
        }

        /// <summary>
        /// Executes the specified action each time an item is added to the folder items.
        /// </summary>
        /// <param name="folderItems">The folder items.</param>
        /// <param name="action">The action to be executed when a new item is added.</param>
        /// <param name="removeAfterExecute">True to remove the event handler after the action was executed.</param>
        public static void SyncOOMList(this Outlook.Items folderItems, Action<object> action, bool removeAfterExecute)
        {
            try
            {
                // An Items object already in the list is skipped, even after a one-shot handler
                // has removed itself, so the same Items cannot be registered again later. The list
                // also keeps a reference to each registered Items object.
                if (!_syncFolder.Contains(folderItems))
                {
                    Outlook.ItemsEvents_ItemAddEventHandler hanlder = null;
                    // The handler removes itself through the captured variable, which is why that
                    // variable is declared null first. With removeAfterExecute it detaches after
                    // one run, but it stays attached if the action throws.
                    hanlder = new Outlook.ItemsEvents_ItemAddEventHandler((item) =>
                    {
                        action.Invoke(item);
                        if (removeAfterExecute)
                        {
                            new ComAwareEventInfo(typeof(Outlook.ItemsEvents_Event), "ItemAdd").RemoveEventHandler(folderItems, hanlder);
                        }
                    });
                    // ComAwareEventInfo attaches the handler through the ItemsEvents_Event COM
                    // event interface.
                    new ComAwareEventInfo(typeof(Outlook.ItemsEvents_Event), "ItemAdd").AddEventHandler(folderItems, hanlder);
                    _syncFolder.Add(folderItems);
                }
            }
            catch (Exception ex)
            {
                EventLogger.WriteEntry(ex);
            }
        }

        #endregion
    }
}
