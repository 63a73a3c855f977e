// The README's short example for the base library (004): reads settings.xml through AppConfig,
// formats a nested exception, writes one SQL template for each DBMS and round-trips an object
// through BinaryUtils. Run it with example.sh after `dotnet build PrineNex.sln`.
using System;
using System.IO;
using PrineNex.Common;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Utils;

[Serializable]
public class Note
{
    public string Text;
}

public static class Example
{
    public static void Main()
    {
        string root = Path.Combine(Path.GetTempPath(), "prinenex-example");
        Directory.CreateDirectory(Path.Combine(root, "configuration"));
        File.WriteAllText(Path.Combine(root, "configuration", "settings.xml"),
            "<ConfigurationSettings><add name=\"WebServiceURL\" value=\"http://localhost:8080/\" /></ConfigurationSettings>");
        AppConfig.SetApplicationPath(root);
        Console.WriteLine("WebServiceURL from settings.xml: " + AppConfig.WebServiceUrl);

        foreach (DBMSType type in new[] { DBMSType.MSSQL, DBMSType.MYSQL, DBMSType.ORACLE_DIRECT })
        {
            AppConfig.SetDbType(type);
            Console.WriteLine(type + ": " + "SELECT $Name$ FROM $Task$ WHERE $Id$ = #@#id".ToSQLQuery());
        }

        byte[] data = new Note { Text = "hello" }.SerializeObject(Serializer.Binary);
        Console.WriteLine("Round trip: " + data.DeserializeObject<Note>(Serializer.Binary).Text);

        try
        {
            throw new InvalidOperationException("outer failure", new FileNotFoundException("inner failure", "missing.dll"));
        }
        catch (Exception ex)
        {
            Console.WriteLine(ExceptionFormatter.Format(ex));
        }
    }
}
