using System.Collections.Generic;
using System.IO;
using Xunit;

namespace VConnect.Tests
{
    public class OutputTests
    {
        public class Row
        {
            public string Name { get; set; }
            public int Size { get; set; }
        }

        private static readonly List<Row> Rows = new List<Row> { new Row { Name = "a", Size = 1 }, new Row { Name = "b", Size = 2 } };

        [Fact]
        public void ProcessPrintsATableByDefault()
        {
            var output = new StringWriter();
            new CommandLineBase { Writer = output }.Process("Rows", Rows);
            Assert.StartsWith("Rows", output.ToString());
            Assert.Contains("Name:\t\"b\"", output.ToString());
            Assert.Contains("Size:\t2", output.ToString());
        }

        [Fact]
        public void ProcessWritesCsvWithAHeaderLikeItsRows()
        {
            var output = new StringWriter();
            new CommandLineBase { Writer = output, ExportToCsv = true }.Process("Rows", Rows);
            Assert.Equal("Name,Size\n\"a\",1\n\"b\",2\n", output.ToString().Replace("\r", ""));
        }

        [Fact]
        public void ProcessAppendsCsvToTheExportFile()
        {
            string file = Path.Combine(Tool.TempFolder(), "rows.csv");
            var output = new StringWriter();
            new CommandLineBase { Writer = output, ExportToCsv = true, ExportToFileName = file }.Process("Rows", Rows);
            Assert.Contains("Total Rows: 3", output.ToString());
            Assert.Equal(new[] { "Name,Size", "\"a\",1", "\"b\",2" }, File.ReadAllLines(file));
        }

        [Fact]
        public void CsvHeaderNamesTheProperties()
        {
            Assert.Equal("Name,Size", ObjectHelper.GetCsvHeader(Rows[0]));
        }
    }
}
