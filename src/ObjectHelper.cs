/*
 * Turns objects into text by reflecting over their public instance properties: a "Name: value"
 * line per property, a comma-separated header of property names, or one row holding only the
 * values of requested properties, joined with a chosen separator. PrintTable builds a
 * tab-separated table from such rows, framed by dash rules as long as the header.
 * Dictionary<string, string> properties are always left out, and List<string> values are joined
 * with ", ". No state is shared between calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VConnect
{
    public class ObjectHelper
    {
        public static string GetList(object obj)
        {
            if (obj == null)
            {
                return "";
            }

            var str = new StringBuilder();

            // Properties are written in the order GetProperties returns them.
            var properties = obj.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public)
                .ToList();

            for (var i = 0; i < properties.Count; i++)
            {
                if (properties[i].PropertyType == typeof (Dictionary<string, string>))
                {
                    continue;
                }

                // A null list prints as an empty value, for example "Tags: ".
                if (properties[i].PropertyType == typeof(List<string>))
                {
                    var parameterData = properties[i].GetValue(obj) as List<string> ?? new List<string>();
                    str.AppendLine(properties[i].Name + ": " + string.Join(", ", parameterData));
                    continue;
                }

                // String concatenation turns a null value into nothing, giving "Name: ".
                str.AppendLine(properties[i].Name + ": " + properties[i].GetValue(obj));
            }

            return str.ToString();
        }

        public static void PrintTable<T>(TextWriter writer, List<T> obj, params string[] propertyNames)
        {
            // The rule length comes from the header's character count. For example, the names "Id"
            // and "Name" give "Id\tName", which is 7 characters, so each rule is 7 dashes even
            // though the tab may display wider.
            var header = string.Join("\t", propertyNames);
            // Colours are set on System.Console rather than on writer, so they only show when
            // writer's output reaches the console.
            System.Console.ForegroundColor = System.ConsoleColor.DarkYellow;
            writer.WriteLine(new string('-', header.Length));
            System.Console.ForegroundColor = System.ConsoleColor.DarkGreen;
            writer.WriteLine(header);
            System.Console.ForegroundColor = System.ConsoleColor.DarkYellow;
            writer.WriteLine(new string('-', header.Length));
            System.Console.ResetColor();
            foreach (var o in obj)
            {
                // Each row holds only the requested columns, in the order propertyNames lists
                // them.
                writer.WriteLine(GetCsvInternal(o, "\t", propertyNames));
            }
            System.Console.ForegroundColor = System.ConsoleColor.DarkYellow;
            writer.WriteLine(new string('-', header.Length));
            System.Console.ResetColor();
        }

        public static string GetCsv(object obj, params string[] propertyNames)
        {
            return GetCsvInternal(obj, ",", propertyNames);
        }

        public static string GetCsvInternal(object obj, string separator, params string[] propertyNames)
        {
            if (obj == null)
            {
                return "";
            }

            var str = new StringBuilder();

            // Indexers are filtered out because GetValue(obj) without index arguments throws for
            // them.
            var properties = obj.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public)
                .Where(p=>!p.GetIndexParameters().Any())
                .ToList();

            var count = 0;
            foreach (var propertyName in propertyNames)
            {
                // Names match case-sensitively, and a name with no matching property adds nothing.
                var property = properties.FirstOrDefault(p => p.Name == propertyName);
                if (property == null)
                {
                    continue;
                }

                if (property.PropertyType == typeof(Dictionary<string, string>))
                {
                    continue;
                }
                // A List<string> value is written as its elements joined by ", ", as GetList does.
                if (property.PropertyType == typeof (List<string>))
                {
                    str.Append(string.Join(", ", property.GetValue(obj) as List<string> ?? new List<string>()));
                }
                else
                {
                    // Formatting with "{0}" renders a null value as an empty string.
                    str.Append(string.Format("{0}", property.GetValue(obj)));
                }
                // With the names A, B and C all found, count is 0 and then 1 before each check,
                // both below 2, so separators follow only A and B, giving "a,b,c".
                if (count ++ < propertyNames.Length - 1)
                {
                    str.Append(separator);
                }
            }

            return str.ToString();
        }

        /// <summary>
        /// Unlike GetCsvInternal, this lists every non-dictionary property rather than a chosen
        /// subset.
        /// </summary>
        public static string GetCsvHeader(object obj)
        {
            if (obj == null)
            {
                return "";
            }

            var str = new StringBuilder();

            var properties = obj.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public)
                .ToList();

            for (var i = 0; i < properties.Count; i++)
            {
                if (properties[i].PropertyType == typeof(Dictionary<string, string>))
                {
                    continue;
                }
                // A comma goes before every name but the first written, so skipped dictionaries
                // leave none behind.
                if (str.Length > 0)
                {
                    str.Append(",");
                }

                str.Append(properties[i].Name);
            }

            return str.ToString();
        }
    }
}
