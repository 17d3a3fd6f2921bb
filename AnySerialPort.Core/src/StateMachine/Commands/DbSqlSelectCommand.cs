/*
 * State-machine command that runs a SQL query and hands every result row back to a variable
 * assignment. It refuses to run unless an AssignVariableCommand is the sender. It then opens a
 * fresh connection from the driver's provider factory and connection string, evaluates the query
 * expression against the state machine's context, and reads the first result set in full. The rows
 * are pushed onto the ReturnTable as an array of object arrays. A missing provider or a logged
 * database error leaves nothing pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;

using AnySerialPort;
using AnySerialPort.Localization;
using AnySerialPort.Log;

namespace AnySerialPort.StateMachine.Commands
{
    /// <summary>
    /// SQL select command
    /// </summary>
    [Serializable()]
    public sealed class DbSqlSelectCommand : CommandBase
    {
        TypedExpression sql;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbSqlSelectCommand"/> class
        /// </summary>
        /// <param name="sql">An expression yielding the SQL query to run.</param>
        public DbSqlSelectCommand(string sql)
        {
            this.sql = new TypedExpression(sql);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            // Checked before any connection is made, so misuse fails even when no database is
            // configured.
            if (!(sender is AssignVariableCommand))
                throw new ArgumentException("sql_select command must be assigned to a variable");

            DbProviderFactory factory = sm.Driver.DbProviderFactory;

            if (factory == null)
                return;

            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = sm.Driver.DbConnectionString;
                try
                {
                    connection.Open();

                    // A database error while querying is logged with its own message; any other
                    // failure is left to the state machine.
                    try
                    {
                        using (DbCommand command = factory.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = sql.GetValue<string>(sm.Context);
                            command.Connection = connection;

                            using (DbDataReader reader = command.ExecuteReader())
                            {
                                if (sender is AssignVariableCommand)
                                {
                                    List<object[]> buffer = new List<object[]>();
                                    object[] entry = null;
                                    while (reader.Read())
                                    {
                                        // A new array is needed for each row because buffer keeps
                                        // a reference to every one; reusing a single array would
                                        // leave every entry showing the last row.
                                        entry = new object[reader.FieldCount];
                                        for (int i = 0; i < reader.FieldCount; ++i)
                                        {
                                            // DBNull cells become empty strings; other values keep
                                            // the type the provider returned.
                                            if (reader[i] == DBNull.Value)
                                                entry[i] = "";
                                            else
                                                entry[i] = reader[i];
                                        }
                                        buffer.Add(entry);
                                    }
                                    // For example, two rows of three columns push an object[2][]
                                    // whose entries each hold three values in column order, and a
                                    // query with no rows pushes an empty array.
                                    sm.ReturnTable.Push(new ReturnTableItem(this, buffer.ToArray()));
                                }
                            }
                        }
                    }
                    catch (DbException se)
                    {
                        sm.Driver.Logger.Write(se.Message, LogLevel.Alert);
                    }
                }
                catch (DbException)
                {
                    sm.Driver.Logger.Write(Locale.GetString("ERR_UNABLE_TO_CONNECT"), LogLevel.Alert);
                }

            }


        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // Writes the query back as sql_select(...) using the expression's string form.
            writer.Write(String.Format("sql_select({0})", sql));
        }
    }
}
