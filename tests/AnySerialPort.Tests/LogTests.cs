using System.Collections.Generic;
using System.Linq;
using AnySerialPort.Log;
using Xunit;

namespace AnySerialPort.Tests
{
    public class LogTests
    {
        [Fact]
        public void WriteKeepsOrderAndLevelsRaisesEventAndClearEmpties()
        {
            var logger = new Logger();
            var raised = new List<LogEntry>();
            logger.EntryWritten += (s, e) => raised.Add(e.Entry);

            logger.Write("first", LogLevel.Debug);
            logger.Write("second", LogLevel.Alert);

            Assert.Equal(new[] { "first", "second" }, logger.Entries.Select(e => e.Message));
            Assert.Equal(new[] { LogLevel.Debug, LogLevel.Alert }, logger.Entries.Select(e => e.Level).ToArray());
            Assert.Equal(logger.Entries.ToList(), raised);
            Assert.Contains("[Alert] second", raised[1].ToString());

            logger.Clear();
            Assert.Empty(logger.Entries);
        }
    }
}
