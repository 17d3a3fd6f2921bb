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
        internal static State S(string name, params ICommand[] commands)
        {
            State state = new State(name);
            state.Actions.AddRange(commands);
            return state;
        }

        static CodeBlock B(params ICommand[] commands) => new CodeBlock(commands);

        internal static AssignVariableCommand Our(string name, object value) => new AssignVariableCommand("our", name, AssignOperatorType.Assign, value);

        internal static Driver NewDriver(string port, params State[] states)
        {
            Driver driver = new Driver("test") { PortName = port, BaudRate = 9600, DataBits = 8, Parity = Parity.None, StopBits = StopBits.One };
            driver.StateMachine.States.AddRange(states);
            return driver;
        }

        static string Code(Driver driver)
        {
            ITextWriter writer = new IndentedTextWriter(2);
            driver.StateMachine.GenerateCode(writer, c => { });
            return writer.Output;
        }

        internal static object Var(Driver driver, string name) => driver.StateMachine.Context.Lookup(name);

        [Fact]
        public void DriverSendsReceivesEchoTestsAssignsAndJumps()
        {
            using (var device = new SerialDevice())
            {
                State second = S("Second", Our("$done", 1), new WaitCommand(50));
                Driver driver = NewDriver(device.Port,
                    S("Main", new SendDataCommand("PING"), new RecvDataCommand(2),
                        new IfDataCommand("PING", B(Our("$got", "$DATA_PACKET"))), new JumpStateCommand(second)),
                    second);
                int started = 0, stopped = 0;
                driver.Started += (s, e) => started++;
                driver.Stopped += (s, e) => stopped++;

                driver.Run();
                Assert.True(driver.IsRunning);
                Assert.True(SerialDevice.WaitFor(() => Var(driver, "$done") != null));
                Assert.Equal("PING", Var(driver, "$got"));
                Assert.Same(second, driver.StateMachine.CurrentState);
                Assert.Matches(@"^\[SEND\] \d\d:\d\d:\d\d\.\d{3}\tPING\r?\n\[RECV\] \d\d:\d\d:\d\d\.\d{3}\tPING\r?\n$", driver.DataHistory);
                Assert.Equal(4UL, driver.SentBytes);
                Assert.Equal(4UL, driver.ReceivedBytes);

                driver.Terminate();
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
                State sub = S("Sub", new ReturnStateCommand("$arg0 * 2"));
                State idle = S("Idle", new WaitCommand(50));
                Driver driver = NewDriver(device.Port,
                    S("Main",
                        Our("$n", 0),
                        new WhileCommand("$n < 3", B(new AssignVariableCommand("$n", AssignOperatorType.Add, 1))),
                        new IfCommand("$n == 3", B(Our("$if", "yes")), B(Our("$if", "no"))),
                        new AssignVariableCommand("our", "$r", AssignOperatorType.Assign, new CallStateCommand(sub, 5)),
                        Our("$v", 1),
                        B(new AssignVariableCommand("local", "$v", AssignOperatorType.Assign, 2),
                            new AssignVariableCommand("my", "$tmp", AssignOperatorType.Assign, 5),
                            Our("$copy", "$tmp + $v")),
                        new MatchStringCommand("abc1", "(?<d>[0-9])"),
                        Our("$digit", "$d"),
                        Our("$z", 41.6),
                        new AssignVariableCommand("our", "$w", AssignOperatorType.Assign, new ConvertDataTypeCommand("$z", "int")),
                        Our("$done", 1),
                        new JumpStateCommand(idle)),
                    sub, idle);

                driver.Run();
                Assert.True(SerialDevice.WaitFor(() => Var(driver, "$done") != null));
                driver.Terminate();

                Assert.Equal(3d, Var(driver, "$n"));
                Assert.Equal("yes", Var(driver, "$if"));
                Assert.Equal(10d, Var(driver, "$r"));
                Assert.Equal(1, Var(driver, "$v"));
                Assert.Null(Var(driver, "$tmp"));
                Assert.Equal(7d, Var(driver, "$copy"));
                Assert.Equal("1", Var(driver, "$digit"));
                Assert.Equal(42, Var(driver, "$w"));

                // match keeps a live Match between runs; saving must still work
                string file = Path.GetTempFileName();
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
            Assert.Equal("state A\r\n  send(\"hi\");\r\n  ifdata(\"ok\") {\r\n    jump(B);\r\n  }\r\nend state\r\n"
                + "state B\r\n  wait(10);\r\nend state\r\n", Code(driver));
        }

        [Fact]
        public void SaveToFileThenLoadFromFileKeepsStatesCommandsAndSettings()
        {
            Driver driver = NewDriver("/tmp/ttyX", S("Main", new SendDataCommand("hi"), new RecvDataCommand(2)), S("ManualUpload"));
            driver.BaudRate = 19200;
            string file = Path.GetTempFileName();
            try
            {
                driver.SaveToFile(file);
                Driver loaded = Driver.LoadFromFile(file);

                Assert.Equal(Code(driver), Code(loaded));
                Assert.Equal("/tmp/ttyX", loaded.PortName);
                Assert.Equal(19200, loaded.BaudRate);
                Assert.Equal(StopBits.One, loaded.StopBits);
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
        public void LexerTokenisesAScriptLine()
        {
            var tokens = new Lexer("$x = $x-1; send(\"a b\") // note").Tokens;
            Assert.Equal(new object[] { "$x", Lexer.Symbol.Equal, "$x", -1d, Lexer.Symbol.Semicolon,
                "send", Lexer.Symbol.LParen, "a b", Lexer.Symbol.RParen, Lexer.Symbol.Comment, " note" }, tokens);
        }
    }
}
