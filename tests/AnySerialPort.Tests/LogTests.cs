/*
 * Checks Logger. Write appends an entry with its level and raises EntryWritten with that same
 * entry, an enumeration started before a Write is unaffected by it, and Clear empties the log.
 */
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
            // An entry's text shows its level in square brackets before the message.
            Assert.Contains("[Alert] second", raised[1].ToString());

            // an entry written while the log is read does not break the reading
            using (var entries = logger.Entries.GetEnumerator())
            {
                Assert.True(entries.MoveNext());
                // The enumerator sees only the two entries present when it started: after "third"
                // is written it still yields "second" and then ends, without throwing.
                logger.Write("third", LogLevel.Debug);
                Assert.True(entries.MoveNext());
                Assert.False(entries.MoveNext());
            }

            logger.Clear();
            Assert.Empty(logger.Entries);
        }
    }
}
