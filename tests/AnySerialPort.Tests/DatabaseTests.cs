using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.ConnectionUI;
using Xunit;

namespace AnySerialPort.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void AddStandardDataSourcesListsTheMachinesProviders()
        {
            using (var dlg = new DataConnectionDialog())
            {
                DataSource.AddStandardDataSources(dlg);

                var registered = DbProviderFactories.GetFactoryClasses().Rows.Cast<DataRow>()
                    .Select(r => (string)r["InvariantName"]);
                var listed = dlg.DataSources.SelectMany(s => s.Providers).Select(p => p.Name);
                Assert.Equal(registered, listed);
                Assert.Contains("Mono.Data.Sqlite", listed);
                Assert.NotNull(DbProviderFactories.GetFactory("Mono.Data.Sqlite"));
            }
        }
    }
}
