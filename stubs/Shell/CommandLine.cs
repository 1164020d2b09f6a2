// Stand-in for the maker's Studio shell console mode (Devart.Shell): command-line providers and
// their base classes, options, output, errors with exit codes, the parameter holders and the
// generators that write a command line back from them.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Devart.Shell
{
	/// <summary>
	/// Marks the class (registered in a provider's container as ICommandLineProvider) that runs the
	/// named command line argument, for example "document" for /document.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class CommandLineProviderAttribute : Attribute
	{
		public CommandLineProviderAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }

		/// <summary>
		/// The feature the command needs; without it the command is not offered.
		/// </summary>
		public string Feature { get; set; }
	}

	public enum CommandLineOutputFormatType
	{
		/// <summary>
		/// Plain text for the console.
		/// </summary>
		Console,

		/// <summary>
		/// Text for a file or another program.
		/// </summary>
		Text,
	}

	public interface ICommandLineOption
	{
		string Name { get; }

		string Value { get; }
	}

	public interface ICommandLine
	{
		/// <summary>
		/// The command, for example "document".
		/// </summary>
		string Argument { get; }

		IList<ICommandLineOption> Options { get; }

		/// <summary>
		/// Words that are not options (no leading '/').
		/// </summary>
		IList<string> Values { get; }

		bool IsHelpRequested { get; }
	}

	public interface IOutput
	{
		void WriteMessage(string message);

		void WriteProgress(string text, string name);

		void WriteError(string message);
	}

	public interface ICommandLineProvider
	{
		IOutput Output { get; set; }

		string OperationDescription { get; }

		IDictionary<string, string> GetArgumentsDescription();

		IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType);

		void ReadOption(string argument, ICommandLineOption option);

		/// <summary>
		/// Runs the command after its options were read; returns the exit code.
		/// </summary>
		int DoWork(ICommandLine commandLine);
	}

	/// <summary>
	/// A command-line error; the process ends with ExitCode.
	/// </summary>
	[Serializable]
	public class CommandLineException : Exception
	{
		public CommandLineException(int exitCode, string message)
			: base(message)
		{
			ExitCode = exitCode;
		}

		public CommandLineException(int exitCode, string message, Exception innerException)
			: base(message, innerException)
		{
			ExitCode = exitCode;
		}

		public int ExitCode { get; }
	}

	/// <summary>
	/// A wrong option or option value (exit code 15).
	/// </summary>
	[Serializable]
	public class CommandLineUsageException : CommandLineException
	{
		public const int UsageExitCode = 15;

		public CommandLineUsageException(string message)
			: base(UsageExitCode, message)
		{
		}
	}

	public sealed class CommandLineOption : ICommandLineOption
	{
		public CommandLineOption(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }

		public string Value { get; }

		public override string ToString()
		{
			return "/" + Name + (Value == null ? string.Empty : ":" + Value);
		}
	}

	/// <summary>
	/// A parsed command line: "/argument /name:value /name:"quoted value" ...". Values may hold
	/// ':' (paths); surrounding double quotes are taken off.
	/// </summary>
	public sealed class CommandLine : ICommandLine
	{
		private readonly List<ICommandLineOption> options = new List<ICommandLineOption>();
		private readonly List<string> values = new List<string>();

		public string Argument { get; private set; }

		public IList<ICommandLineOption> Options
		{
			get { return options; }
		}

		public IList<string> Values
		{
			get { return values; }
		}

		public bool IsHelpRequested { get; private set; }

		/// <summary>
		/// A switch starts with '/' or '-' followed by a name (letters, digits, '_', '-', or '?'),
		/// optionally ":value"; "/home/user/file.ddoc" is a path, not a switch.
		/// </summary>
		public static bool IsSwitch(string token)
		{
			if (string.IsNullOrEmpty(token) || token.Length < 2 || (token[0] != '/' && token[0] != '-'))
			{
				return false;
			}
			string body = token.Substring(1);
			int colon = body.IndexOf(':');
			string name = colon < 0 ? body : body.Substring(0, colon);
			if (name == "?")
			{
				return true;
			}
			if (name.Length == 0 || !char.IsLetter(name[0]))
			{
				return false;
			}
			foreach (char c in name)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '-')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The name of a switch token without its prefix and value, or null for a plain word.
		/// </summary>
		public static string SwitchName(string token)
		{
			if (!IsSwitch(token))
			{
				return null;
			}
			string body = token.Substring(1);
			int colon = body.IndexOf(':');
			return (colon < 0 ? body : body.Substring(0, colon)).Trim();
		}

		public static bool IsHelp(string token)
		{
			string name = SwitchName(token);
			return name == "?" || string.Equals(name, "help", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads the tokens; the first switch is the argument (the command).
		/// </summary>
		public static CommandLine Parse(IEnumerable<string> args)
		{
			var commandLine = new CommandLine();
			foreach (string raw in args ?? Enumerable.Empty<string>())
			{
				string token = raw?.Trim();
				if (string.IsNullOrEmpty(token))
				{
					continue;
				}
				if (!IsSwitch(token))
				{
					commandLine.values.Add(Unquote(token));
					continue;
				}
				if (IsHelp(token))
				{
					commandLine.IsHelpRequested = true;
					continue;
				}
				string body = token.Substring(1);
				int colon = body.IndexOf(':');
				string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
				string value = colon < 0 ? null : Unquote(body.Substring(colon + 1));
				if (commandLine.Argument == null)
				{
					commandLine.Argument = name;
				}
				else
				{
					commandLine.options.Add(new CommandLineOption(name, value ?? string.Empty));
				}
			}
			return commandLine;
		}

		private static string Unquote(string value)
		{
			value = value.Trim();
			if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
			{
				value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
			}
			return value;
		}
	}

	/// <summary>
	/// Writes messages and progress to one writer and errors to another.
	/// </summary>
	public class TextOutput : IOutput
	{
		private readonly TextWriter output;
		private readonly TextWriter error;

		public TextOutput(TextWriter output, TextWriter error)
		{
			this.output = output;
			this.error = error ?? output;
		}

		public void WriteMessage(string message)
		{
			output.WriteLine(message);
			output.Flush();
		}

		public void WriteProgress(string text, string name)
		{
			output.WriteLine(text);
			output.Flush();
		}

		public void WriteError(string message)
		{
			error.WriteLine(message);
			error.Flush();
		}
	}

	/// <summary>
	/// Base of command-line providers: reads options, checks them and runs the command. DoWork
	/// calls PrepareConnections, BeforeDoWork, CheckForRequiredOptions (a missing option ends the
	/// run with code 12) and DoWorkInternal, in that order.
	/// </summary>
	public abstract class BaseCommandLineProvider : ICommandLineProvider
	{
		public const int MissingOptionExitCode = 12;

		public IOutput Output { get; set; }

		public virtual string OperationDescription
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// "y", "yes", "true", "1", "on" are true; "n", "no", "false", "0", "off" are false; anything
		/// else is null.
		/// </summary>
		public static bool? ConvertToBool(string value)
		{
			switch ((value ?? string.Empty).Trim().ToLowerInvariant())
			{
				case "y":
				case "yes":
				case "true":
				case "1":
				case "on":
					return true;
				case "n":
				case "no":
				case "false":
				case "0":
				case "off":
					return false;
				default:
					return null;
			}
		}

		/// <summary>
		/// The arguments (commands) this provider runs, with their descriptions.
		/// </summary>
		public virtual IDictionary<string, string> GetArgumentsDescription()
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			var attribute = (CommandLineProviderAttribute)Attribute.GetCustomAttribute(GetType(), typeof(CommandLineProviderAttribute));
			if (attribute != null)
			{
				result.Add(attribute.Name, OperationDescription);
			}
			return result;
		}

		public virtual IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType)
		{
			return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads one option; the base knows none.
		/// </summary>
		public virtual void ReadOption(string argument, ICommandLineOption option)
		{
			throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, option.Name));
		}

		/// <summary>
		/// Throws when the option is not one GetOptionsDescription lists for the argument.
		/// </summary>
		public virtual void ValidateOption(string argument, string optionName)
		{
			IDictionary<string, string> known = GetOptionsDescription(argument, CommandLineOutputFormatType.Console);
			if (!known.Keys.Any(k => string.Equals(k, optionName, StringComparison.OrdinalIgnoreCase)))
			{
				throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineUnknownSwitch, optionName));
			}
		}

		/// <summary>
		/// Names the first required option that was not given, or null.
		/// </summary>
		protected virtual string CheckForRequiredOptions(string argument)
		{
			return null;
		}

		protected virtual void PrepareConnections()
		{
		}

		protected virtual void BeforeDoWork(ICommandLine commandLine)
		{
			if (Output == null)
			{
				Output = new TextOutput(Console.Out, Console.Error);
			}
		}

		protected abstract int DoWorkInternal(ICommandLine commandLine);

		public int DoWork(ICommandLine commandLine)
		{
			PrepareConnections();
			BeforeDoWork(commandLine);
			string missing = CheckForRequiredOptions(commandLine.Argument);
			if (missing != null)
			{
				throw new CommandLineException(MissingOptionExitCode, string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineRequiredOption, missing));
			}
			return DoWorkInternal(commandLine);
		}
	}

	/// <summary>
	/// A provider that works on a database connection: /connection (a connection string) and
	/// /password (put into the connection string).
	/// </summary>
	public abstract class ConnectableCommandLineProvider : BaseCommandLineProvider
	{
		private string password;

		protected ConnectableCommandLineProvider(Guid providerId)
		{
			ProviderId = providerId;
		}

		public Guid ProviderId { get; }

		/// <summary>
		/// The connection string the /connection option gave (with /password merged in).
		/// </summary>
		public string ConnectionString { get; protected set; }

		/// <summary>
		/// A connection string that comes from a project rather than from /connection.
		/// </summary>
		public string ProjectConnectionString { get; protected set; }

		public override IDictionary<string, string> GetOptionsDescription(string argument, CommandLineOutputFormatType formatType)
		{
			IDictionary<string, string> result = base.GetOptionsDescription(argument, formatType);
			result.Add("connection", ShellSR.ConnectionCommandLineParameterDescription);
			result.Add("password", ShellSR.PasswordCommandLineParameterDescription);
			return result;
		}

		public override void ReadOption(string argument, ICommandLineOption option)
		{
			switch (option.Name.ToLowerInvariant())
			{
				case "connection":
					ValidateOption(argument, "connection");
					ConnectionString = option.Value;
					break;
				case "password":
					ValidateOption(argument, "password");
					password = option.Value;
					break;
				default:
					base.ReadOption(argument, option);
					break;
			}
		}

		/// <summary>
		/// Puts the /password value into the connection string.
		/// </summary>
		protected override void PrepareConnections()
		{
			if (string.IsNullOrEmpty(ConnectionString) || password == null)
			{
				return;
			}
			try
			{
				var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
				var text = new StringBuilder();
				foreach (string key in builder.Keys)
				{
					if (!string.Equals(key, "password", StringComparison.OrdinalIgnoreCase) && !string.Equals(key, "pwd", StringComparison.OrdinalIgnoreCase))
					{
						DbConnectionStringBuilder.AppendKeyValuePair(text, OriginalKey(key), Convert.ToString(builder[key], CultureInfo.InvariantCulture));
					}
				}
				DbConnectionStringBuilder.AppendKeyValuePair(text, "Password", password);
				ConnectionString = text.ToString();
			}
			catch (ArgumentException ex)
			{
				throw new CommandLineException(15, ex.Message, ex);
			}
		}

		/// <summary>
		/// The key as the user wrote it (the builder lowers keys).
		/// </summary>
		private string OriginalKey(string key)
		{
			int index = ConnectionString.IndexOf(key, StringComparison.OrdinalIgnoreCase);
			return index < 0 ? key : ConnectionString.Substring(index, key.Length);
		}
	}

	/// <summary>
	/// The options of a command as values, for the command-line editor.
	/// </summary>
	public class BaseCommandLineParameters
	{
		public string OutputFile { get; set; }
	}

	public class ConnectableCommandLineParameters : BaseCommandLineParameters
	{
		/// <summary>
		/// The connection the command works on.
		/// </summary>
		public Devart.SytaTor.IDataConnectionSupport Connection { get; set; }

		public string Password { get; set; }
	}

	/// <summary>
	/// Writes a command line ("/argument /name:value ...") from parameters, one attribute (option)
	/// at a time.
	/// </summary>
	public class BaseCommandLineGenerator
	{
		public BaseCommandLineGenerator(IIocContainer container, BaseCommandLineParameters parameters)
		{
			Container = container;
			Parameters = parameters;
		}

		public IIocContainer Container { get; }

		public BaseCommandLineParameters Parameters { get; }

		public string GetCommandLineText(IEnumerable<string> attributeNames)
		{
			var sb = new StringBuilder();
			foreach (string name in attributeNames)
			{
				AppendAttributeText(sb, name);
			}
			return sb.ToString().TrimEnd();
		}

		protected virtual void AppendAttributeText(StringBuilder sb, string attributeName)
		{
			if (string.Equals(attributeName, "outputfile", StringComparison.OrdinalIgnoreCase))
			{
				AppendFileAttributeText(sb, attributeName);
			}
		}

		protected void AppendFormatedAttributeText(StringBuilder sb, string attributeName, string value)
		{
			AppendFormatedAttributeText(sb, attributeName, value, false);
		}

		/// <summary>
		/// Writes /name, or /name:value; quote puts the value in double quotes.
		/// </summary>
		protected void AppendFormatedAttributeText(StringBuilder sb, string attributeName, string value, bool quote)
		{
			sb.Append('/').Append(attributeName);
			if (value != null)
			{
				sb.Append(':');
				if (quote || value.IndexOfAny(new[] { ' ', '\t', '"' }) >= 0)
				{
					sb.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
				}
				else
				{
					sb.Append(value);
				}
			}
			sb.Append(' ');
		}

		/// <summary>
		/// Writes a path option, quoted; nothing when there is no path.
		/// </summary>
		protected void AppendFileAttributeText(StringBuilder sb, string attributeName)
		{
			string path = GetFileAttributeValue(attributeName);
			if (!string.IsNullOrEmpty(path))
			{
				AppendFormatedAttributeText(sb, attributeName, path, true);
			}
		}

		protected virtual string GetFileAttributeValue(string optionName)
		{
			if (string.Equals(optionName, "outputfile", StringComparison.OrdinalIgnoreCase))
			{
				return Parameters.OutputFile;
			}
			return null;
		}
	}
}

namespace Devart.SytaTor.ConsoleMode
{
	using Devart.Shell;

	/// <summary>
	/// Adds /connection and /password to the generated command line.
	/// </summary>
	public class ConnectableCommandLineGenerator : BaseCommandLineGenerator
	{
		public ConnectableCommandLineGenerator(IIocContainer container, ConnectableCommandLineParameters parameters)
			: base(container, parameters)
		{
		}

		protected override void AppendAttributeText(StringBuilder sb, string attributeName)
		{
			var parameters = (ConnectableCommandLineParameters)Parameters;
			switch (attributeName.ToLowerInvariant())
			{
				case "connection":
					if (parameters.Connection != null)
					{
						AppendFormatedAttributeText(sb, attributeName, parameters.Connection.ConnectionString, true);
					}
					break;
				case "password":
					if (!string.IsNullOrEmpty(parameters.Password))
					{
						AppendFormatedAttributeText(sb, attributeName, parameters.Password, true);
					}
					break;
				default:
					base.AppendAttributeText(sb, attributeName);
					break;
			}
		}
	}
}
