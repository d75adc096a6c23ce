/*
 * Serves as the base for command classes, with a lazily created console writer and two switches
 * that pick how Process renders a sequence. Process prints either a reflection-driven block of
 * name/value lines per object, or CSV lines to the writer or appended to a file. ExportCSV uses
 * yield, so rows are built only as Print enumerates them, and property getters run at that moment.
 */
using SelbeLix.Common.CommandLineParser;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System.Linq;
using System.Reflection;


namespace VConnect
{
    public class CommandLineBase : ICommandLine
    {
        /// <summary>
        /// Stays null until Writer is first read or explicitly assigned.
        /// </summary>
        private TextWriter writer;

        [CommandLineSwitch]
        public bool ExportToCsv { get; set; }

        [CommandLineSwitch]
        public string ExportToFileName { get; set; }

        public List<CommandMethod> Methods { get; set; }
        public List<Switch> Switches { get; set; }
        /// <summary>
        /// The getter creates a ConsoleWriter on first read and reuses it afterwards; assigning
        /// null causes the next read to create a fresh one.
        /// </summary>
        public TextWriter Writer
        {
            get
            {
                if (writer == null)
                {
                    writer = new ConsoleWriter();
                }
                return writer;
            }
            set
            {
                writer = value;
            }
        }

        /// <param name="title">title of element</param>
        /// <param name="data">data of type T</param>
        /// <param name="ignoreProps">property name to ignore</param>
        public void Process<T>(string title, IEnumerable<T> data, params string[] ignoreProps)
        {
            // ExportToCsv alone chooses the format; ExportToFileName is consulted only in CSV
            // mode, so a file name without ExportToCsv still prints the table.
            if (ExportToCsv)
            {
                IEnumerable<string> csvStrings = this.ExportCSV(data, ignoreProps);
                if (!string.IsNullOrEmpty(ExportToFileName))
                {
                    this.Print(csvStrings, this.ExportToFileName);
                    return;
                }
                this.Print(csvStrings);
                return;
            }
            this.PrintTable<T>(title, data, ignoreProps);
        }



        public void PrintTable<T>(string title, IEnumerable<T> list, params string[] ignoreProps)
        {
            // The property array is read once per list and handed to the per-object overload, so
            // reflection is not repeated for each item. The properties come from the static type
            // T, so extra properties of derived objects are not shown.
            PropertyInfo[] typeInfoProps = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            Writer.WriteLine(title);
            foreach (T obj in list)
            {
                this.PrintTable<T>(obj, typeInfoProps, ignoreProps);
            }
        }


        /// <summary>
        /// When props is null it is fetched here. ignoreProps matches property names exactly and
        /// case-sensitively.
        /// </summary>
        public void PrintTable<T>(T listObj, PropertyInfo[] props = null, params string[] ignoreProps)
        {
            if (props == null)
            {
                props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            }
            for (int i = 0; i < props.Length; i++)
            {
                PropertyInfo prop = props[i];
                if (!ignoreProps.Contains<string>(prop.Name))
                {
                    object val = prop.GetValue(listObj);
                    // String values are quoted, so a Name of "vm1" prints as Name:\t"vm1", and
                    // both null and empty print as "".
                    if (prop.PropertyType == typeof(string))
                    {
                        Writer.WriteLine(prop.Name + ":\t\"" + ((val != null) ? val.ToString() : "") + "\"");
                    }
                    else
                    {
                        Writer.WriteLine(prop.Name + ":\t" + ((val != null) ? val.ToString() : ""));
                    }
                }
            }
            // A 70-dash separator plus Environment.NewLine inside WriteLine leaves a blank line
            // after each object.
            Writer.WriteLine(new string('-', 70) + Environment.NewLine);
        }


        public IEnumerable<string> ExportCSV<T>(IEnumerable<T> list, params string[] ignoreProps)
        {
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
            string header = "";
            for (int i = 0; i < props.Length; i++)
            {
                PropertyInfo prop = props[i];
                if (!ignoreProps.Contains<string>(prop.Name))
                {
                    // Commas go between names, placed as in the rows below. For properties A and
                    // B the header is "A,B".
                    header += prop.Name;
                    if (i < props.Length - 1)
                    {
                        header += ",";
                    }
                }
            }
            // The header is yielded before the list is read, so an empty list still produces one
            // header line.
            yield return header;
            foreach (T obj in list)
            {
                string row = "";
                for (int j = 0; j < props.Length; j++)
                {
                    PropertyInfo prop = props[j];
                    if (!ignoreProps.Contains<string>(prop.Name))
                    {
                        object propVal = prop.GetValue(obj);
                        if (prop.PropertyType == typeof(string))
                        {
                            // Worked case: properties Name (string) and Count (int) with values
                            // vm1 and 3 give the row "vm1",3, matching the header Name,Count.
                            row = row + "\"" + ((propVal != null) ? propVal.ToString() : "") + "\"";
                        }
                        else
                        {
                            row += (propVal != null ? propVal.ToString() : "");
                        }
                        if (j < props.Length - 1)
                        {
                            row += ",";
                        }
                    }
                }
                yield return row;
            }
        }

        public void Print(IEnumerable<string> rows)
        {
            foreach (string row in rows)
            {
                this.Writer.WriteLine(row);
            }
        }

        public void Print(IEnumerable<string> rows, string fileName)
        {
            // Both the start and end stamps use local time.
            this.Writer.WriteLine("Exporting to File: '{0}'. Start: {1}", fileName, DateTime.Now);
            int i = 0;
            // The StreamWriter opens in append mode, so an existing file keeps its content and
            // receives another header and rows, and a missing file is created.
            using (StreamWriter sw = new StreamWriter(fileName, true))
            {
                foreach (string row in rows)
                {
                    sw.WriteLine(row);
                    // The count includes the header line, so exporting three items reports Total
                    // Rows: 4.
                    i++;
                }
            }
            this.Writer.WriteLine("Export Completed. Total Rows: {0}, End: {1}", i, DateTime.Now);
        }

    }
}
