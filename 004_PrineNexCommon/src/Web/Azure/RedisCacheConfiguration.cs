using System;

namespace PrineNex.Common.Web.Azure
{
    /// <summary>
    /// A Redis cache connection read from a "host:port,password=...,ssl=True" setting.
    /// </summary>
    public class RedisCacheConfiguration
    {
        public RedisCacheConfiguration(string configuration)
        {
            Configuration = configuration;
            Port = 6379;
            string[] parts = configuration.Split(',');
            string[] endPoint = parts[0].Trim().Split(':');
            Host = endPoint[0];
            if (endPoint.Length > 1)
                Port = int.Parse(endPoint[1]);
            for (int i = 1; i < parts.Length; i++)
            {
                int index = parts[i].IndexOf('=');
                if (index < 0)
                    continue;
                string key = parts[i].Substring(0, index).Trim().ToLower();
                string value = parts[i].Substring(index + 1).Trim();
                if (key == "password")
                    Password = value;
                else if (key == "ssl")
                    UseSsl = bool.Parse(value);
            }
        }

        public string Configuration { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public string Password { get; private set; }

        public bool UseSsl { get; private set; }
    }
}
