/*
 * Exercises drivers and their state machines. Helpers build States from commands and a Driver with
 * fixed serial settings. Tests run a driver against a SerialDevice, poll the machine's context
 * until a marker variable appears, then call Terminate. Code generation, save and load, CommPort
 * and the script Lexer are checked on their own. MainFormTests reuses S and NewDriver.
 */
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using AnySerialPort.Log;
using AnySerialPort.StateMachine;
using AnySerialPort.StateMachine.Commands;
using Xunit;

namespace AnySerialPort.Tests
{
    public class StateMachineTests
    {
        /// <summary>
        /// The state's actions run in the order given.
        /// </summary>
        internal static State S(string name, params ICommand[] commands)
        {
            State state = new State(name);
            state.Actions.AddRange(commands);
            return state;
        }

        static CodeBlock B(params ICommand[] commands) => new CodeBlock(commands);

        /// <summary>
        /// "our" binds at global level, which lets Var read the value back from the context after
        /// the run.
        /// </summary>
        internal static AssignVariableCommand Our(string name, object value) => new AssignVariableCommand("our", name, AssignOperatorType.Assign, value);

        internal static Driver NewDriver(string port, params State[] states)
        {
            // Fixed at 9600 baud, 8 data bits, no parity, one stop bit. Tests that never run the
            // driver pass a port name that need not exist.
            Driver driver = new Driver("test") { PortName = port, BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One };
            driver.StateMachine.States.AddRange(states);
            return driver;
        }

        /// <summary>
        /// Two-space indentation, matching the expected text in the code-generation test.
        /// </summary>
        static string Code(Driver driver)
        {
            ITextWriter writer = new IndentedTextWriter(2);
            driver.StateMachine.GenerateCode(writer, c => { });
            return writer.Output;
        }

        /// <summary>
        /// Returns null for an unbound name, which lets the WaitFor loops poll for a marker
        /// variable.
        /// </summary>
        internal static object Var(Driver driver, string name) => driver.StateMachine.Context.Lookup(name);

        [Fact]
        public void DriverSendsReceivesEchoTestsAssignsAndJumps()
        {
            using (var device = new SerialDevice())
            {
                // Main sends PING and receives. IfDataCommand compares the received data with
                // "PING" and copies $DATA_PACKET into $got, then Main jumps to Second, which sets
                // $done.
                State second = S("Second", Our("$done", 1), new WaitCommand(50));
                Driver driver = NewDriver(device.Port,
                    S("Main", new SendDataCommand("PING"), new RecvDataCommand(2),
                        new IfDataCommand("PING", B(Our("$got", "$DATA_PACKET"))), new JumpStateCommand(second)),
                    second);
                int started = 0, stopped = 0, added = 0;
                driver.Started += (s, e) => started++;
                driver.Stopped += (s, e) => stopped++;
                // a new, still empty conversion row replaces nothing
                driver.DataConverter.ConversionTable.RowAdded += (s, e) => added++;
                // One NewRow call must raise RowAdded exactly once.
                driver.DataConverter.ConversionTable.NewRow();
                Assert.Equal(1, added);

                driver.Run();
                Assert.True(driver.IsRunning);
                Assert.True(SerialDevice.WaitFor(() => Var(driver, "$done") != null));
                Assert.Equal("PING", Var(driver, "$got"));
                Assert.Same(second, driver.StateMachine.CurrentState);
                // One history line per direction: a [SEND] or [RECV] tag, the time to
                // milliseconds, a tab, then the data.
                Assert.Matches(@"^\[SEND\] \d\d:\d\d:\d\d\.\d{3}\tPING\r?\n\[RECV\] \d\d:\d\d:\d\d\.\d{3}\tPING\r?\n$", driver.DataHistory);
                // Four bytes each way, the length of "PING".
                Assert.Equal(4UL, driver.SentBytes);
                Assert.Equal(4UL, driver.ReceivedBytes);

                driver.Terminate();
                // Terminate stops both the driver and its state machine before it returns, and
                // Started and Stopped each fired once.
                Assert.False(driver.IsRunning);
                Assert.False(driver.StateMachine.isRunning);
                Assert.Equal(1, started);
                Assert.Equal(1, stopped);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ManualUploadRunsItsStateAndReadsMuReturn(bool setsReturn)
        {
            using (var device = new SerialDevice())
            {
                State upload = S("ManualUpload", Our("$seen", "$BARCODE"));
                if (setsReturn)
                    upload.Actions.Add(Our("$MU_RETURN", 1));
                Driver driver = NewDriver(device.Port, S("Main", new WaitCommand(200)), upload);

                driver.Run();
                Assert.Equal(setsReturn, driver.ManualUpload("A1"));
                Assert.Equal("A1", Var(driver, "$seen"));
                Assert.Equal(!setsReturn, driver.Logger.Entries.Any(e => e.Level == LogLevel.Notice));
                driver.Terminate();
            }
        }

        [Fact]
        public void ScriptControlFlowAndScopesGiveTheirValues()
        {
            using (var device = new SerialDevice())
            {
                // Sub returns twice its first argument, so calling it with 5 stores 10 in $r.
                State sub = S("Sub", new ReturnStateCommand("$arg0 * 2"));
                State idle = S("Idle", new WaitCommand(50));
                State leave = S("Leave", new JumpStateCommand(idle));
                string file = Path.GetTempFileName();
                // Main runs, in order: a while loop counting $n to 3, an if taking its "yes"
                // branch, a call to Sub, "my $x = 7", and a call to a state that jumps to Idle.
                // After that call Main still goes on and $x still holds 7. Next comes a block
                // whose "local" $v and "my" $tmp last only inside it, then regex matches that bind
                // named groups as variables. A loop writes "x" to the file twice; the script ends
                // with a zero-length string removal and a conversion to int.
                Driver driver = NewDriver(device.Port,
                    S("Main",
                        Our("$n", 0),
                        new WhileCommand("$n < 3", B(new AssignVariableCommand("$n", AssignOperatorType.Add, 1))),
                        new IfCommand("$n == 3", B(Our("$if", "yes")), B(Our("$if", "no"))),
                        new AssignVariableCommand("our", "$r", AssignOperatorType.Assign, new CallStateCommand(sub, 5)),
                        new AssignVariableCommand("my", "$x", AssignOperatorType.Assign, 7),
                        new CallStateCommand(leave),
                        Our("$kept", "$x"),
                        Our("$v", 1),
                        B(new AssignVariableCommand("local", "$v", AssignOperatorType.Assign, 2),
                            new AssignVariableCommand("my", "$tmp", AssignOperatorType.Assign, 5),
                            Our("$copy", "$tmp + $v")),
                        new MatchStringCommand("abc1", "(?<d>[0-9])"),
                        Our("$digit", "$d"),
                        Our("$i", 0),
                        Our("$src", "a1b2"),
                        new WhileCommand("$i < 2", B(new MatchStringCommand("$src", "(?<e>[0-9])"), Our("$last", "$e"), Our("$src", "c3"),
                            new AssignVariableCommand("our", "$fh", AssignOperatorType.Assign, new FileOpenCommand(file)),
                            new FileWriteCommand("$fh", "x"),
                            new AssignVariableCommand("$i", AssignOperatorType.Add, 1))),
                        new AssignVariableCommand("our", "$rm", AssignOperatorType.Assign, new RemoveStringCommand("abc", 1, 0)),
                        Our("$z", 41.6),
                        new AssignVariableCommand("our", "$w", AssignOperatorType.Assign, new ConvertDataTypeCommand("$z", "int")),
                        Our("$done", 1),
                        new JumpStateCommand(idle)),
                    sub, idle);

                driver.Run();
                Assert.True(SerialDevice.WaitFor(() => Var(driver, "$done") != null));
                driver.Terminate();

                Assert.Equal("xx", File.ReadAllText(file));
                File.Delete(file);
                // Adding 1 to the int 0 turns $n into a double, while $kept below stays the int 7
                // because it is a plain copy.
                Assert.Equal(3d, Var(driver, "$n"));
                Assert.Equal("yes", Var(driver, "$if"));
                Assert.Equal(10d, Var(driver, "$r"));
                // The block's "local" $v = 2 gave $copy = 5 + 2 = 7. After the block, $v is back
                // to 1 and $tmp is unbound.
                Assert.Equal(1, Var(driver, "$v"));
                Assert.Null(Var(driver, "$tmp"));
                Assert.Equal(7d, Var(driver, "$copy"));
                Assert.Equal(7, Var(driver, "$kept"));
                Assert.Equal("1", Var(driver, "$digit"));
                // The loop matched "a1b2" first, then "c3" after $src was replaced, so the last
                // group value is "3".
                Assert.Equal("3", Var(driver, "$last"));
                Assert.Equal("abc", Var(driver, "$rm"));
                // Removing zero characters leaves "abc", and converting 41.6 to int gives 42,
                // which is rounding rather than truncation.
                Assert.Equal(42, Var(driver, "$w"));

                // match keeps a live Match between runs; saving must still work
                driver.SaveToFile(file);
                File.Delete(file);
                File.Delete(Path.ChangeExtension(file, ".settings"));
            }
        }

        [Fact]
        public void FailingCommandIsLoggedAndStopsTheMachine()
        {
            using (var device = new SerialDevice())
            {
                // $missing is unbound, so sending it fails. The error entry names the state, the
                // command type and the variable, and the machine stops on its own. Terminate is
                // still called.
                Driver driver = NewDriver(device.Port, S("Main", new SendDataCommand("$missing")));
                driver.Run();
                Assert.True(SerialDevice.WaitFor(() => !driver.StateMachine.isRunning));
                LogEntry error = driver.Logger.Entries.Single(e => e.Level == LogLevel.Error);
                Assert.Contains("Main", error.Message);
                Assert.Contains("SendDataCommand", error.Message);
                Assert.Contains("$missing", error.Message);
                driver.Terminate();
            }
        }

        [Fact]
        public void GenerateCodeWritesEachState()
        {
            State b = S("B", new WaitCommand(10));
            Driver driver = NewDriver("x", S("A", new SendDataCommand("hi"), new IfDataCommand("ok", B(new JumpStateCommand(b)))), b);
            b.Actions.Add(Our("$h", 1.5));
            // Expected text: two-space indent, CRLF line ends, nested blocks in braces, and a jump
            // named by its target state. The action added to b after NewDriver still shows, so the
            // driver keeps the same State objects.
            Assert.Equal("state A\r\n  send(\"hi\");\r\n  ifdata(\"ok\") {\r\n    jump(B);\r\n  }\r\nend state\r\n"
                + "state B\r\n  wait(10);\r\n  our $h = 1.5;\r\nend state\r\n", Code(driver));

            // a culture with a decimal comma still writes script numbers with a point
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // timeout, recv and assigned values are all written with a decimal point under
                // de-DE.
                Assert.Equal("state T\r\n  timeout(1.5);\r\n  recv(2.5);\r\n  our $h = 1.5;\r\nend state\r\n",
                    Code(NewDriver("x", S("T", new SetTimeoutCommand(1.5), new RecvDataCommand(2.5), Our("$h", 1.5)))));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SaveToFileThenLoadFromFileKeepsStatesCommandsAndSettings()
        {
            Driver driver = NewDriver("/tmp/ttyX", S("Main", new SendDataCommand("hi"), new RecvDataCommand(2)), S("ManualUpload"));
            driver.BaudRate = 19200;
            string file = Path.GetTempFileName();
            try
            {
                // Saving must leave no extra .tmp files behind in the temp folder. The .settings
                // file written beside the driver file is deleted in finally.
                string[] temps = Directory.GetFiles(Path.GetTempPath(), "*.tmp");
                driver.SaveToFile(file);
                Assert.Equal(temps, Directory.GetFiles(Path.GetTempPath(), "*.tmp"));
                Driver loaded = Driver.LoadFromFile(file);

                // Equal generated code shows the states and commands survived the round trip; the
                // serial settings and the Driver back-link are checked one by one.
                Assert.Equal(Code(driver), Code(loaded));
                Assert.Equal("/tmp/ttyX", loaded.PortName);
                Assert.Equal(19200, loaded.BaudRate);
                Assert.Equal(StopBits.One, loaded.StopBits);
                // The saved driver has a state named ManualUpload and reports manual upload as
                // supported, while a new Driver reports it as unsupported.
                Assert.True(loaded.IsManualUploadSupported);
                Assert.Same(loaded, loaded.StateMachine.Driver);
            }
            finally
            {
                File.Delete(file);
                File.Delete(Path.ChangeExtension(file, ".settings"));
            }
        }

        [Fact]
        public void NewDriverHasNoManualUpload()
        {
            Assert.False(new Driver().IsManualUploadSupported);
        }

        [Fact]
        public void NewDriverRunsAndStopsWithItsStateMachine()
        {
            using (var device = new SerialDevice())
            {
                Driver driver = new Driver("new") { PortName = device.Port, BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One };
                driver.Run();
                Assert.True(driver.IsRunning);
                driver.Terminate();
                Assert.False(driver.IsRunning);
            }
        }

        [Fact]
        public void HistoryFillsAgainOnARunAfterOneThatTrimmedIt()
        {
            using (var device = new SerialDevice())
            {
                Driver driver = NewDriver(device.Port, S("Main", new SendDataCommand("P")));
                int lines = 0;
                driver.DataHandled += (s, e) => lines++;
                // Main only sends "P", and the run goes on until more than 100 data lines have
                // been handled, so the history passes its 100-line limit. The second run must
                // still put new lines into the history.
                driver.MaxDataHistoryLine = 100;
                driver.Run();
                Assert.True(SerialDevice.WaitFor(() => lines > 100));
                driver.Terminate();

                driver.Run();
                Assert.True(SerialDevice.WaitFor(() => driver.DataHistory.Contains("P")));
                driver.Terminate();
            }
        }

        [Fact]
        public void CommPortMadeWithoutSettingsSendsReceivesAndOpensAgain()
        {
            // A CommPort given only a port name must open, send, receive the same text back within
            // the two-second timeout into args.Buffer, and close, twice in a row.
            using (var device = new SerialDevice())
            using (var port = new CommPort { PortName = device.Port })
            {
                for (int i = 0; i < 2; i++)
                {
                    port.Open();
                    port.Send("hi" + i);
                    var args = new RecvCommandArgs { Timeout = System.TimeSpan.FromSeconds(2) };
                    port.Recv(args);
                    Assert.Equal("hi" + i, args.Buffer);
                    port.Close();
                }
            }
        }

        [Fact]
        public void LexerTokenisesAScriptLine()
        {
            // "$x-1.5" splits into a variable, Sub and 1.5, so a minus after a value is an
            // operator. "-2" after = becomes the number -2. Numbers come out as doubles, the
            // quotes are dropped from the string, and "//" yields a Comment symbol followed by the
            // rest of the line, leading space included.
            var tokens = new Lexer("$x = $x-1.5; $y = -2; send(\"a b\") // note").Tokens;
            Assert.Equal(new object[] { "$x", Lexer.Symbol.Equal, "$x", Lexer.Symbol.Sub, 1.5d, Lexer.Symbol.Semicolon,
                "$y", Lexer.Symbol.Equal, -2d, Lexer.Symbol.Semicolon, "send", Lexer.Symbol.LParen, "a b", Lexer.Symbol.RParen, Lexer.Symbol.Comment, " note" }, tokens);
        }
    }
}
