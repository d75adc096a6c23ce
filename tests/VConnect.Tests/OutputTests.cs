/*
 * Exercises CommandLineBase.Process and ObjectHelper directly, with a StringWriter in place of the
 * console so the output can be compared. The tests cover the default table layout, CSV written to
 * the writer, CSV written to a file, CSV header names, and how a list-of-strings column prints in
 * a table.
 */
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
            public string Owner { get; set; }
        }

        /// <summary>
        /// Tagged has a list property and a dictionary property. The header test expects the list
        /// in the CSV header and the dictionary left out.
        /// </summary>
        public class Tagged
        {
            public string Name { get; set; }
            public List<string> Labels { get; set; }
            public Dictionary<string, string> Tags { get; set; }
        }

        private static readonly List<Row> Rows = new List<Row> { new Row { Name = "a", Size = 1, Owner = "x" }, new Row { Name = "b", Size = 2, Owner = "y" } };

        [Fact]
        public void ProcessPrintsATableByDefault()
        {
            var output = new StringWriter();
            // Without ExportToCsv, Process prints the title first and then each row as name and
            // value pairs, with strings quoted.
            new CommandLineBase { Writer = output }.Process("Rows", Rows);
            Assert.StartsWith("Rows", output.ToString());
            Assert.Contains("Name:\t\"b\"", output.ToString());
            Assert.Contains("Size:\t2", output.ToString());
        }

        [Fact]
        public void ProcessWritesCsvWithAHeaderLikeItsRowsAndLeavesOutIgnoredProperties()
        {
            var output = new StringWriter();
            // 'Size' is passed as a property to ignore, so both the header and the rows omit it.
            // String values are quoted; numbers are not.
            new CommandLineBase { Writer = output, ExportToCsv = true }.Process("Rows", Rows, "Size");
            Assert.Equal("Name,Owner\n\"a\",\"x\"\n\"b\",\"y\"\n", output.ToString().Replace("\r", ""));
        }

        [Fact]
        public void ProcessAppendsCsvToTheExportFile()
        {
            string file = Path.Combine(Tool.TempFolder(), "rows.csv");
            var output = new StringWriter();
            new CommandLineBase { Writer = output, ExportToCsv = true, ExportToFileName = file }.Process("Rows", Rows);
            // With a file name, the header and both rows go to the file and the writer gets a
            // total; 3 matches the three lines written.
            Assert.Contains("Total Rows: 3", output.ToString());
            Assert.Equal(new[] { "Name,Size,Owner", "\"a\",1,\"x\"", "\"b\",2,\"y\"" }, File.ReadAllLines(file));
        }

        [Fact]
        public void CsvHeaderNamesTheProperties()
        {
            Assert.Equal("Name,Size,Owner", ObjectHelper.GetCsvHeader(Rows[0]));
            Assert.Equal("Name,Labels", ObjectHelper.GetCsvHeader(new Tagged()));
        }

        [Fact]
        public void TableRowsListTheElementsOfAListOfStrings()
        {
            var output = new StringWriter();
            ObjectHelper.PrintTable(output, new List<Tagged> { new Tagged { Name = "a", Labels = new List<string> { "x", "y" } }, new Tagged { Name = "b" } }, "Name", "Labels");
            // List elements are joined with ', ', and a null list prints as an empty cell after
            // the tab.
            Assert.Contains("\na\tx, y\nb\t\n", output.ToString().Replace("\r", ""));
        }
    }
}
