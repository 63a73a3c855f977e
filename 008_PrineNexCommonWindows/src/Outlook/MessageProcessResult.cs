/*
 * Pairs a processed message with the exception raised while processing it; Error stays null when
 * the single-argument constructor is used.
 */
using System;

using Outlook;

namespace PrineNex.Common.Windows.Outlook
{
    public class MessageProcessResult
    {
        public IMessage Message { get; private set; }
        public Exception Error { get; private set; }

        public MessageProcessResult(IMessage message)
        {
            this.Message = message;
        }

        public MessageProcessResult(IMessage message, Exception error)
            : this(message)
        {
            this.Error = error;
        }
    }
}
