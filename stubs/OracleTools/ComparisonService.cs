// Stand-in for the maker's schema comparison engine services (Devart.SytaTor.Compare:
// IComparisonService and the options of script generation) and their registration in the Oracle
// provider container: the options are set by name, hold the option groups registered with them,
// and are an option group themselves (IOptionGroup), so the script generator reads them by name.
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor.Compare
{
	/// <summary>
	/// The comparison engine of a provider; Container resolves its services (ISchemaComparisonOptions).
	/// </summary>
	public interface IComparisonService
	{
		IIocContainer Container { get; }
	}

	/// <summary>
	/// The comparison engine of a provider works in the provider's container.
	/// </summary>
	public class ComparisonService : IComparisonService
	{
		public ComparisonService(IIocContainer container)
		{
			Container = container;
		}

		public IIocContainer Container { get; private set; }
	}

	/// <summary>
	/// Options of script generation and comparison by name. An option an option group registered
	/// here holds is read and set in that group; any other name is kept here.
	/// </summary>
	public class ComparisonOptions : ISchemaComparisonOptions, IOptionGroup
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly List<IOptionGroup> groups = new List<IOptionGroup>();

		public string Name
		{
			get { return "SchemaComparison"; }
		}

		public IEnumerable<string> OptionNames
		{
			get { return groups.SelectMany(g => g.OptionNames).Concat(values.Keys).Distinct(StringComparer.OrdinalIgnoreCase).ToList(); }
		}

		public void RegisterOptionGroup(object optionGroup)
		{
			var group = optionGroup as IOptionGroup;
			if (group == null)
			{
				throw new ArgumentException("Only an option group (IOptionGroup) can be registered.", "optionGroup");
			}
			groups.Add(group);
		}

		public bool IsOptionSupported(string name)
		{
			return name != null && (values.ContainsKey(name) || FindGroup(name) != null);
		}

		public object GetValue(string name)
		{
			IOptionGroup group = FindGroup(name);
			if (group != null)
			{
				return group.GetValue(name);
			}
			object value;
			return values.TryGetValue(name, out value) ? value : null;
		}

		public void SetValue(string name, object value)
		{
			IOptionGroup group = FindGroup(name);
			if (group != null)
			{
				group.SetValue(name, value);
			}
			else
			{
				values[name] = value;
			}
		}

		/// <summary>
		/// A registered group's default; null for a name kept here.
		/// </summary>
		public object GetDefaultValue(string name)
		{
			IOptionGroup group = FindGroup(name);
			return group == null ? null : group.GetDefaultValue(name);
		}

		public void SetDefaults()
		{
			values.Clear();
			foreach (IOptionGroup group in groups)
			{
				group.SetDefaults();
			}
		}

		private IOptionGroup FindGroup(string name)
		{
			return name == null ? null : groups.FirstOrDefault(g => g.IsOptionSupported(name));
		}
	}
}

namespace Devart.SytaTor.Oracle
{
	/// <summary>
	/// The Oracle comparison engine's registration (in the Oracle provider container, which the
	/// shell gives the registrations of this namespace): the comparison service and its options.
	/// </summary>
	[IocRegistration]
	public class OracleComparisonRegistration : IIocModuleRegistration
	{
		public void Register(IIocContainerBuilder builder)
		{
			builder.RegisterSingletone<ComparisonService, IComparisonService>();
			builder.Register<ComparisonOptions, ISchemaComparisonOptions>();
		}
	}
}
