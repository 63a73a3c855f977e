// Stand-in for the product's web server (its "dbquery/<Action>" endpoints): the program that runs
// the WebSqlServerStandIn until it is ended.
using System;
using System.Threading;

namespace WebSqlServer
{
    internal static class Program
    {
        /// <summary>
        /// WebSqlServer.exe [port [database]]: serves http://127.0.0.1:&lt;port&gt;/api/dbquery/
        /// (port 8090 and MariaDB database "prinenex_websql" unless given).
        /// </summary>
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string database = args.Length > 1 ? args[1] : "prinenex_websql";

            using (var server = new WebSqlServerStandIn(port, database))
            {
                Console.WriteLine("Web SQL stand-in on http://127.0.0.1:" + server.Port + "/api/dbquery/, MariaDB database " + database);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
