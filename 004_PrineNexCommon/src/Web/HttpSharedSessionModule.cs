/*
 * Uses reflection to replace the running HttpRuntime's private application id with
 * AppConfig.ApplicationName when the module initializes. Applications given the same name then
 * report one id.
 */
using System;
using System.Web;
using System.Reflection;

namespace PrineNex.Common.Web
{
	public class HttpSharedSessionModule : IHttpModule
	{
		public HttpSharedSessionModule() {}

		public void Init(HttpApplication context) 
		{
			// share the HttpSessionState object with all 
            try
            {
                string appId = AppConfig.ApplicationName;
                if (!String.IsNullOrEmpty(appId))
                { 
                    // The static field holds the runtime instance whose instance field is
                    // rewritten. If either field is absent, the exception is caught below and the
                    // id stays unchanged.
                    FieldInfo theRuntimeField = typeof(HttpRuntime).GetField("_theRuntime", BindingFlags.NonPublic | BindingFlags.Static);
                    HttpRuntime runtime = (HttpRuntime)theRuntimeField.GetValue(null);
                    FieldInfo fi = typeof(HttpRuntime).GetField("_appDomainAppId", BindingFlags.Instance | BindingFlags.NonPublic);
                    fi.SetValue(runtime, appId);
                }
            }
            catch (Exception) 
            {
            }
		}

		public void Dispose() {}
	}
}
