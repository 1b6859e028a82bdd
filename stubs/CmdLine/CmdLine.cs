// Stand-in for the outside command-line library CmdLine, which no registry serves. It keeps the
// members that 005's StatusChecker and 009's WorkerLauncher use: CommandLine.Parse<T>() reads the
// process's own arguments into a new T whose properties carry [CommandLineParameter]:
//   /Name=value   sets the property whose Command is Name (names match without regard to case)
//   /Name         a bool switch alone means true
// Defaults are applied first; an unknown switch, a missing value, a bad value or a missing
// required parameter throws CommandLineException.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace CmdLine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CommandLineArgumentsAttribute : Attribute
	{
		public string Program { get; set; }
		public string Title { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CommandLineParameterAttribute : Attribute
	{
		public string Command { get; set; }
		public object Default { get; set; }
		public string Description { get; set; }
		public bool Required { get; set; }
	}

	public class CommandLineException : Exception
	{
		public CommandLineException(string message) : base(message)
		{
		}
	}

	public static class CommandLine
	{
		public static T Parse<T>() where T : new()
		{
			var result = new T();
			var parameters = typeof(T).GetProperties()
				.Select(p => new { Property = p, Attribute = p.GetCustomAttribute<CommandLineParameterAttribute>() })
				.Where(p => p.Attribute != null)
				.ToList();
			foreach (var p in parameters.Where(p => p.Attribute.Default != null))
			{
				Set(result, p.Property, p.Attribute.Default.ToString(), p.Attribute.Command);
			}
			var given = Environment.GetCommandLineArgs().Skip(1).ToList();
			foreach (var argument in given)
			{
				if (!argument.StartsWith("/"))
				{
					throw new CommandLineException("Unexpected argument: " + argument);
				}
				var at = argument.IndexOf('=');
				var name = at < 0 ? argument.Substring(1) : argument.Substring(1, at - 1);
				var parameter = parameters.FirstOrDefault(p => string.Equals(p.Attribute.Command, name, StringComparison.OrdinalIgnoreCase));
				if (parameter == null)
				{
					throw new CommandLineException("Unknown switch: /" + name);
				}
				if (at < 0 && parameter.Property.PropertyType != typeof(bool))
				{
					throw new CommandLineException("The switch /" + name + " needs a value: /" + name + "=value");
				}
				Set(result, parameter.Property, at < 0 ? "true" : argument.Substring(at + 1), name);
			}
			var missing = parameters.FirstOrDefault(p => p.Attribute.Required
				&& !given.Any(a => a.Substring(1).Split('=')[0].Equals(p.Attribute.Command, StringComparison.OrdinalIgnoreCase)));
			if (missing != null)
			{
				throw new CommandLineException("The switch /" + missing.Attribute.Command + " is required");
			}
			return result;
		}

		private static void Set(object target, PropertyInfo property, string value, string name)
		{
			try
			{
				property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex.InnerException is FormatException || ex.InnerException is OverflowException)
			{
				throw new CommandLineException("Bad value for /" + name + ": " + value);
			}
		}
	}
}
