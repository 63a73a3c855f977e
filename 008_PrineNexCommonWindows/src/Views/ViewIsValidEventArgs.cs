using System;

namespace PrineNex.Common.Windows.Views
{
    /// <summary>
    /// Lets the handlers of <see cref="IQView.ViewIsValid"/> refuse the view; it is valid until a
    /// handler sets IsValid to false.
    /// </summary>
    public class ViewIsValidEventArgs : EventArgs
    {
        public ViewIsValidEventArgs()
        {
            IsValid = true;
        }

        public bool IsValid { get; set; }
    }
}
