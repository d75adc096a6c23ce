// Replacement for the maker's command-line parser, written from what the tool's files call:
// tools register with ToolUtil.AddTool, commands are public methods marked [CommandLine] and
// switches are public properties marked [CommandLineSwitch].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace SelbeLix.Common.CommandLineParser
{
    public interface ICommandLine
    {
        List<CommandMethod> Methods { get; set; }
        List<Switch> Switches { get; set; }
        TextWriter Writer { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandLineAttribute : Attribute
    {
        public string Group { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CommandLineSwitchAttribute : Attribute
    {
        public CommandLineSwitchAttribute(bool isRequired = false)
        {
            IsRequired = isRequired;
        }

        public bool IsRequired { get; }
    }

    public class CommandMethod
    {
        public ICommandLine Tool { get; set; }
        public MethodInfo Method { get; set; }
        public string Group { get; set; }
    }

    public class Switch
    {
        public PropertyInfo Property { get; set; }
        public bool IsRequired { get; set; }
    }

    /// <summary>A TextWriter that writes to Console.Out as it is at the time of each write.</summary>
    public class ConsoleWriter : TextWriter
    {
        public override Encoding Encoding => Console.Out.Encoding;

        public override void Write(char value) => Console.Out.Write(value);

        public override void Write(string value) => Console.Out.Write(value);

        public override void WriteLine(string value) => Console.Out.WriteLine(value);
    }

    public class ToolUtil
    {
        private readonly List<ICommandLine> tools = new List<ICommandLine>();

        public void AddTool(ICommandLine tool)
        {
            tool.Methods = tool.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Select(m => new { m, a = m.GetCustomAttribute<CommandLineAttribute>() })
                .Where(x => x.a != null)
                .Select(x => new CommandMethod { Tool = tool, Method = x.m, Group = x.a.Group })
                .ToList();
            tool.Switches = tool.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { p, a = p.GetCustomAttribute<CommandLineSwitchAttribute>() })
                .Where(x => x.a != null)
                .Select(x => new Switch { Property = x.p, IsRequired = x.a.IsRequired })
                .ToList();
            tools.Add(tool);
        }

        public void Main(string[] args)
        {
            if (args.Length == 0)
            {
                PrintUsage();
                return;
            }
            var command = tools.SelectMany(t => t.Methods)
                .FirstOrDefault(m => m.Method.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                Console.WriteLine("Unknown command: '{0}'", args[0]);
                PrintUsage();
                return;
            }

            var given = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var arg in args.Skip(1).Where(a => a.StartsWith("/")))
            {
                int colon = arg.IndexOf(':');
                given[colon < 0 ? arg.Substring(1) : arg.Substring(1, colon - 1)] = colon < 0 ? "true" : arg.Substring(colon + 1);
            }

            var parameters = command.Method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (given.TryGetValue(parameters[i].Name, out string text))
                {
                    values[i] = Convert(text, parameters[i].ParameterType);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    Console.WriteLine("Missing required parameter: /{0}", parameters[i].Name);
                    PrintCommand(command);
                    return;
                }
            }
            foreach (var s in command.Tool.Switches)
            {
                if (given.TryGetValue(s.Property.Name, out string text))
                {
                    s.Property.SetValue(command.Tool, Convert(text, s.Property.PropertyType));
                }
            }

            try
            {
                command.Method.Invoke(command.Tool, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return System.Convert.ChangeType(text, type);
        }

        private void PrintUsage()
        {
            Console.WriteLine("Commands:");
            foreach (var group in tools.SelectMany(t => t.Methods).GroupBy(m => m.Group))
            {
                Console.WriteLine();
                Console.WriteLine("[{0}]", group.Key);
                foreach (var command in group)
                {
                    PrintCommand(command);
                }
            }
        }

        private static void PrintCommand(CommandMethod command)
        {
            var parameters = command.Method.GetParameters().Select(p => p.HasDefaultValue
                ? string.Format("[/{0}:{1}]", p.Name, p.DefaultValue ?? "null")
                : string.Format("/{0}:<{1}>", p.Name, p.ParameterType.Name));
            Console.WriteLine("  {0} {1}", command.Method.Name, string.Join(" ", parameters));
            if (command.Tool.Switches.Count > 0)
            {
                Console.WriteLine("      Switches: {0}", string.Join(" ", command.Tool.Switches.Select(s =>
                    string.Format("/{0}{1}", s.Property.Name, s.IsRequired ? " (required)" : ""))));
            }
        }
    }
}
