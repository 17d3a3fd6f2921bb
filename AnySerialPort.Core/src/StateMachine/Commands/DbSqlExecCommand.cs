/*
 * State-machine command that runs one SQL statement without reading results, on a fresh connection
 * built from the driver's provider factory and connection string. The statement text comes from
 * evaluating a typed expression against the state machine's context at run time. When an
 * AssignVariableCommand is the sender, the affected-row count is pushed onto the state machine's
 * ReturnTable; otherwise the count is dropped. Database errors are logged at Alert level rather
 * than thrown.
 */
using System;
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
    /// SQL execute command
    /// </summary>
    [Serializable()]
    public sealed class DbSqlExecCommand : CommandBase
    {
        TypedExpression sql;

        /// <summary>
        /// Initializes a new instance of the <see cref="DbSqlExecCommand"/> class
        /// </summary>
        /// <param name="sql">An expression yielding the SQL statement to run.</param>
        public DbSqlExecCommand(string sql)
        {
            this.sql = new TypedExpression(sql);
        }

        protected override void InnerExecute(object sender, StateMachine sm)
        {
            DbProviderFactory factory = sm.Driver.DbProviderFactory;

            // Without a configured provider the command does nothing, not even logging.
            if (factory == null)
                return;

            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = sm.Driver.DbConnectionString;
                try
                {
                    connection.Open();

                    // A database error while executing is logged with its own message; any other
                    // failure is left to the state machine.
                    try
                    {
                        using (DbCommand command = factory.CreateCommand())
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = sql.GetValue<string>(sm.Context);
                            command.Connection = connection;

                            // ADO.NET reports -1 here for statements that do not affect rows, such
                            // as DDL.
                            int rows = command.ExecuteNonQuery();
                            if (sender is AssignVariableCommand)
                                sm.ReturnTable.Push(new ReturnTableItem(this, rows));
                        }
                    }
                    catch (DbException se)
                    {
                        sm.Driver.Logger.Write(se.Message, LogLevel.Alert);
                    }
                }
                catch (DbException)
                {
                    // Reached by database failures outside the inner try, such as Open, so the
                    // message is about connecting.
                    sm.Driver.Logger.Write(Locale.GetString("ERR_UNABLE_TO_CONNECT"), LogLevel.Alert);
                }

            }


        }

        protected override void InnerGenerateCode(ITextWriter writer, CodeGenerationEventHandler callback)
        {
            // Writes the statement back as sql_exec(...) using the expression's string form.
            writer.Write(String.Format("sql_exec({0})", sql));
        }
    }
}
