/*
 * Creates one IContactLoader from the type passed to Register the first time Instance is read,
 * then keeps returning it. Register must run first. A type that does not implement IContactLoader
 * gives null, and the next read tries again.
 */
using System;

namespace PrineNex.Common.Windows.Outlook
{
    public class ContactLoader
    {
        private static Type _type;

        private static IContactLoader _garraToContactLoader;
        internal static IContactLoader Instance
        {
            get
            {
                if (_garraToContactLoader == null)
                {
                    _garraToContactLoader =  Activator.CreateInstance(_type) as IContactLoader;
                }
                return _garraToContactLoader;
            }
        }

        
        public static void Register(Type type)
        {
            _type = type;
        }
    }
}
