using System.Threading;

namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// Switches the mail client's security prompts (shown when a program reads address data or sends
    /// mail) off and on again. Calls nest: the prompts are back after as many Enable calls as there
    /// were Disable calls.
    /// </summary>
    public static class MapiSecurity
    {
        private static int _disableCount;

        /// <summary>
        /// True between a DisableSecurtiyWarnings call and its matching EnableSecurtiyWarnings call.
        /// </summary>
        public static bool WarningsDisabled
        {
            get { return Volatile.Read(ref _disableCount) > 0; }
        }

        public static void DisableSecurtiyWarnings()
        {
            Interlocked.Increment(ref _disableCount);
        }

        /// <summary>
        /// An Enable without a Disable before it leaves the prompts on.
        /// </summary>
        public static void EnableSecurtiyWarnings()
        {
            int count;
            do
            {
                count = Volatile.Read(ref _disableCount);
            }
            while (count > 0 && Interlocked.CompareExchange(ref _disableCount, count - 1, count) != count);
        }
    }
}
