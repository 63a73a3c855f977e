using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;

namespace PrineNex.Common.Web
{
    ///<summary>
    /// BrowserInfo class to encapsulate detection of browsers. Only detects known
    /// major browser plaforms with shorctut properties and otherwise allows querying
    /// arbitrary browser versions and names. 
    ///</summary>
    public class BrowserInfo
    {
        /// <summary>
        /// Null when the instance is created outside a request; every property checks this and
        /// falls back to its default value.
        /// </summary>
        private HttpContext _context;

        public const String InternetExplorer = "IE";
        public const String InternetExplorerMobile = "IEMobile";
        public const String Firefox = "Firefox";
        public const String Chrome = "Chrome";
        public const String Safari = "Safari";
        public const String Opera = "Opera";

        private BrowserInfo(HttpContext context)
        {
            _context = context;
        }
        
        /// <summary>
        /// Builds a new wrapper on each access, so the values always reflect the request that is
        /// current at the time of the call.
        /// </summary>
        public static BrowserInfo Current 
        {
            get { return new BrowserInfo(HttpContext.Current);}
        }

        /// <summary>
        /// Determines whether this UserAgent is an Apple Mobile Device
        /// which includes iPhone, iPod Touch, and iPad. Uses the User-Agent
        /// header to determine this.
        /// </summary>
        /// <returns></returns>
        public bool IsAppleMobile
        {
            get
            {
                if (_context != null && _context.Request != null)
                {
                    // Any agent that contains both "Mobile" and "Safari" counts, not only agents
                    // that name an Apple device.
                    String agent = _context.Request.UserAgent;
                    if (agent != null)
                        return agent.Contains("Mobile") && (agent.Contains(BrowserInfo.Safari));
                }
                return false;
            }
        }

        /// <summary>
        /// This is the short cut 'Platform' property
        /// which can be compared by a number of known
        /// major platforms that are detected.
        /// </summary>
        public Platforms Platform
        {
            get { 
                if(_context != null && _context.Request != null) {
                    if(_context.Request.Browser != null) {
                           String platform = _context.Request.Browser.Platform;
                        
                           // Exact, case-sensitive match. Any other reported platform maps to Mac,
                           // and Unkown is returned only when there is no request or no browser
                           // capabilities.
                           if(platform == "WinNT")                            
                               return Platforms.WinNT;
                        
                           return Platforms.Mac;                           
                           
                       }
                   }
                return Platforms.Unkown; 
            }
        }


        /// <summary>
        /// The Browser Type - typically one of the known types for highest detection level
        /// </summary>
        /// <value>IE, Firefox or Safari</value>
        /// <returns>Returns the browser name as a string value</returns>
        public string Name
        {
            get
            {
                if (_context != null && _context.Request != null && _context.Request.Browser != null)
                {
                    return _context.Request.Browser.Browser; ;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Detects a user's culture setting on the server using the users Language and OS.
        /// Browsers format these Language identifiers in the following format:
        /// 
        /// de-at,es;q=0.8,en-us;q=0.5,en;q=0.3
        /// de-at,en-us;(list separated by ',')
        /// 
        /// and this is sometimes followed by a Q value on the primary language.
        /// http://www.gethifi.com/wiki/user-agent-language-field
        /// The method splits the first language and then tries to retrieve the culture
        /// with no exceptions to make sure we get the proper default. If a culture isn't
        /// found en-US is retrieved.
        /// </summary>
        /// <returns></returns>
        public CultureInfo Culture
        {
            get
            {
                // Returns null, not en-US, when there is no request or the browser sent no
                // Accept-Language header.
                if (_context != null && _context.Request != null && _context.Request.UserLanguages != null && _context.Request.UserLanguages.Length > 0)

                {
                    // Only the first listed language is used, and its quality suffix is dropped:
                    // "es;q=0.8" becomes "es".
                    string browserLang = _context.Request.UserLanguages[0];
                    if (browserLang != null)
                        browserLang = browserLang.Split(';')[0];

                    CultureInfo customCI = null;

                    // A code the framework does not know, such as a made-up tag, falls back to
                    // en-US.
                    if (TryGetCultureInfo(browserLang, out customCI))
                        return customCI;
                    else
                        return new CultureInfo("en-US");
                }
                return null;

            }
        }
        /// <summary>
        /// Safe culture retrieval - catches exception if an unknown culture is cased
        /// </summary>
        /// <param name="cultureCode"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static bool TryGetCultureInfo(string cultureCode, out CultureInfo culture)
        {
            culture = null;
            try
            {
                // GetCultureInfo returns cached read-only instances, so callers must clone the
                // result before changing it.
                culture = CultureInfo.GetCultureInfo(cultureCode);
                return true;
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the UTC Offset for the current culture by
        /// reading the Cookie that if available.
        /// </summary>
        /// <value>Nullable Int value for the timezone offset.</value>
        /// <returns>-480</returns>
        public Nullable<Int32> UtcOffset
        {
            get
            {
                // The cookie is expected to hold a whole number of minutes, e.g. "-480". A missing
                // cookie or a non-integer value yields null, never 0.
                if (_context != null && _context.Request != null && _context.Request.Cookies.AllKeys.Contains("timezoneoffset"))
                {
                    HttpCookie cookie = _context.Request.Cookies["timezoneoffset"];

                    int value;
                    if (cookie != null && int.TryParse(cookie.Value, out value))
                        return new Nullable<Int32>(value);
                }
                return null;
            }
        }

        /// <summary>
        /// Platform enum for a set of known platforms. WinNT - Windows, Mac - Mac (Mobile and Desktop), Unknown - unknown platform.
        /// </summary>
        /// <value>Unkown, WinNT or Mac</value>
        /// <returns></returns>
		public enum Platforms
        {
            /// <summary>
            /// The spelling "Unkown" is part of the public enum, so renaming it breaks callers.
            /// </summary>
            Unkown,
            WinNT,
            Mac
        }
    }

   
}
