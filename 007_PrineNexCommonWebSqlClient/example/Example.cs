// The README's short example for the web SQL client (007), run against the web server's stand-in
// (stubs/WebSqlServer) with example.sh after `dotnet build PrineNex.sln`: a parameterised query,
// a DataSet filled through the provider's adapter (found by its name in Example.exe.config), a
// transaction that commits and one that rolls back, and a bad statement whose error comes back.
using System;
using System.Data;
using System.Data.Common;
using PrineNex.Common.WebSqlClient.Sql;

public static class Example
{
    private static DbConnection connection;

    private static DbCommand Command(string text, DbTransaction transaction = null, params object[] nameValues)
    {
        DbCommand command = connection.CreateCommand();
        command.CommandText = text;
        command.Transaction = transaction;
        for (int i = 0; i < nameValues.Length; i += 2)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = (string)nameValues[i];
            parameter.Value = nameValues[i + 1];
            command.Parameters.Add(parameter);
        }
        return command;
    }

    /// <summary>
    /// Example.exe [port]: the stand-in's port (8090 unless given); account prinenex/prinenex.
    /// </summary>
    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8090";
        connection = new IQDbConnection { ConnectionString = "Data Source=http://127.0.0.1:" + port + "/;Initial Catalog=api;User ID=prinenex;Password=prinenex" };
        connection.Open();
        Console.WriteLine("Database: " + connection.Database);

        Command("DROP TABLE IF EXISTS invoice, customer").ExecuteNonQuery();
        Command("CREATE TABLE customer (id INT PRIMARY KEY, name VARCHAR(50))").ExecuteNonQuery();
        Command("CREATE TABLE invoice (id INT PRIMARY KEY, customer INT, amount DECIMAL(10,2)) ENGINE=InnoDB").ExecuteNonQuery();
        Command("INSERT INTO customer VALUES (@a, @an), (@b, @bn)", null, "@a", 1, "@an", "Ada", "@b", 2, "@bn", "Bob").ExecuteNonQuery();

        // The commands of a transaction are sent together at Commit; a rollback sends nothing.
        DbTransaction commit = connection.BeginTransaction();
        foreach (object[] invoice in new[] { new object[] { 1, 1, 10.50m }, new object[] { 2, 1, 20m }, new object[] { 3, 2, 30.25m } })
            Command("INSERT INTO invoice VALUES (@id, @customer, @amount)", commit, "@id", invoice[0], "@customer", invoice[1], "@amount", invoice[2]).ExecuteNonQuery();
        commit.Commit();
        DbTransaction rollback = connection.BeginTransaction();
        Command("INSERT INTO invoice VALUES (@id, @customer, @amount)", rollback, "@id", 4, "@customer", 2, "@amount", 999m).ExecuteNonQuery();
        rollback.Rollback();

        Console.WriteLine("Customer 2: " + Command("SELECT name FROM customer WHERE id = @id", null, "@id", 2).ExecuteScalar());

        DbProviderFactory factory = DbProviderFactories.GetFactory("GarraTo.Common.WebSqlClient");
        DbDataAdapter adapter = factory.CreateDataAdapter();
        adapter.SelectCommand = Command("SELECT c.id, c.name, i.amount FROM customer c JOIN invoice i ON i.customer = c.id WHERE i.amount > @min ORDER BY i.id", null, "@min", 0);
        DataSet set = new DataSet();
        adapter.Fill(set);
        decimal total = 0;
        foreach (DataRow row in set.Tables[0].Rows)
        {
            Console.WriteLine("  customer " + row["id"] + " " + row["name"] + ": " + row["amount"]);
            total += (decimal)row["amount"];
        }
        Console.WriteLine("Join: " + set.Tables[0].Rows.Count + " invoices, total " + total);

        try
        {
            Command("SELECT * FROM no_such_table").ExecuteReader();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Bad statement: " + ex.GetType().FullName + ": " + ex.Message);
        }
    }
}
