// Stand-in for the maker's Studio shell options (Devart.Shell): option groups found by their
// [OptionGroup] attribute, their options (added by name or marked [Persistent]), defaults, the
// attributes that describe them (and the categories they are shown under), the option service that
// keeps the values in a file, and the pages of the options dialog found by their [OptionPage] attribute.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Devart.Shell
{
	public interface IOptionGroup
	{
		string Name { get; }

		IEnumerable<string> OptionNames { get; }

		bool IsOptionSupported(string name);

		object GetValue(string name);

		void SetValue(string name, object value);

		object GetDefaultValue(string name);

		void SetDefaults();
	}

	/// <summary>
	/// Decides how an options page shows and edits the options of a group.
	/// </summary>
	public interface IOptionGroupController
	{
		bool Edit(object context, IOptionGroup group, string name, IList<string> optionsToRefresh);

		object GetDefaultValue(object context, IOptionGroup group, string name);

		string GetDescription(object context, IOptionGroup group, string name);

		string GetDisplayText(object context, IOptionGroup group, string name);

		string GetName(object context, IOptionGroup group, string name);

		object GetValue(object context, IOptionGroup group, string name);

		bool HasSpecialEditor(object context, IOptionGroup group, string name);

		bool IsEnabled(object context, IOptionGroup group, string name);

		bool IsVisible(object context, IOptionGroup group, string name);

		bool OnValueChanging(object context, IOptionGroup group, string name, object newValue, IList<string> optionsToRefresh);

		bool SetValue(object context, IOptionGroup group, string name, object value, IList<string> optionsToRefresh);
	}

	/// <summary>
	/// Marks an option group class; the shell makes one when its feature is available.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class OptionGroupAttribute : Attribute
	{
		public string Name { get; set; }

		public string Feature { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class OptionGroupControllerAttribute : Attribute
	{
		public OptionGroupControllerAttribute(Type controllerType)
		{
			ControllerType = controllerType;
		}

		public Type ControllerType { get; }
	}

	/// <summary>
	/// Marks a field or property of an option group as an option kept between runs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class PersistentAttribute : Attribute
	{
	}

	/// <summary>
	/// Reads a string from a resource class's static property (or field) by name.
	/// </summary>
	public abstract class ResourceTextAttribute : Attribute
	{
		protected ResourceTextAttribute(Type resource, string key)
		{
			Resource = resource;
			Key = key;
		}

		public Type Resource { get; }

		public string Key { get; }

		public string GetText()
		{
			return Resources.ResourceStrings.GetString(Resource, Key);
		}
	}

	/// <summary>
	/// The caption of an option.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class StringResourceAttribute : ResourceTextAttribute
	{
		public StringResourceAttribute(Type resource, string key)
			: base(resource, key)
		{
		}
	}

	/// <summary>
	/// The long description of an option.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class FullDescriptionAttribute : ResourceTextAttribute
	{
		public FullDescriptionAttribute(Type resource, string key)
			: base(resource, key)
		{
		}
	}

	/// <summary>
	/// A category options of a group are shown under ([Category] on the option names it).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class CategoryInfoAttribute : Attribute
	{
		public CategoryInfoAttribute(string name, Type resource, string captionKey, string descriptionKey, int imageIndex, int order)
		{
			Name = name;
			Resource = resource;
			CaptionKey = captionKey;
			DescriptionKey = descriptionKey;
			ImageIndex = imageIndex;
			Order = order;
		}

		public string Name { get; }

		public Type Resource { get; }

		public string CaptionKey { get; }

		public string DescriptionKey { get; }

		public int ImageIndex { get; }

		public int Order { get; }

		/// <summary>
		/// This definition replaces one of the same name given by a base class.
		/// </summary>
		public bool OverrideBaseDefinition { get; set; }

		public string Caption
		{
			get { return Resources.ResourceStrings.GetString(Resource, CaptionKey) ?? Name; }
		}

		public string Description
		{
			get { return Resources.ResourceStrings.GetString(Resource, DescriptionKey); }
		}

		/// <summary>
		/// The categories of an option group class, base classes first: a class's definition of a
		/// name a base class defines replaces it only when OverrideBaseDefinition is set. Ordered by
		/// Order.
		/// </summary>
		public static IList<CategoryInfoAttribute> GetCategories(Type groupType)
		{
			var types = new List<Type>();
			for (Type type = groupType; type != null; type = type.BaseType)
			{
				types.Insert(0, type);
			}
			var categories = new Dictionary<string, CategoryInfoAttribute>(StringComparer.Ordinal);
			foreach (Type type in types)
			{
				foreach (CategoryInfoAttribute category in type.GetCustomAttributes(typeof(CategoryInfoAttribute), false))
				{
					if (!categories.ContainsKey(category.Name) || category.OverrideBaseDefinition)
					{
						categories[category.Name] = category;
					}
				}
			}
			return categories.Values.OrderBy(c => c.Order).ToList();
		}
	}

	/// <summary>
	/// Base of option groups: options added by name (AddOption) and public fields or properties
	/// marked [Persistent]. Defaults come from AddOption, ChangeDefaultValue, [DefaultValue] or the
	/// value a marked member has when the group is made.
	/// </summary>
	public abstract class OptionGroupBase : IOptionGroup
	{
		private sealed class Option
		{
			public object Value;
			public object Default;
		}

		private readonly Dictionary<string, Option> options = new Dictionary<string, Option>(StringComparer.OrdinalIgnoreCase);
		private Dictionary<string, MemberInfo> members;
		private Dictionary<string, object> memberDefaults;

		public event EventHandler<EventArgs<string>> OptionChanged;

		/// <summary>
		/// The group's name: the one its [OptionGroup] attribute gives, unless set.
		/// </summary>
		public string Name
		{
			get
			{
				if (name == null)
				{
					name = GetType().GetCustomAttribute<OptionGroupAttribute>(true)?.Name ?? GetType().Name;
				}
				return name;
			}
			set { name = value; }
		}

		private string name;

		public IEnumerable<string> OptionNames
		{
			get { return options.Keys.Concat(Members.Keys).ToList(); }
		}

		private Dictionary<string, MemberInfo> Members
		{
			get
			{
				if (members == null)
				{
					members = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);
					memberDefaults = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					foreach (MemberInfo member in GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
					{
						if ((member is FieldInfo || (member is PropertyInfo && ((PropertyInfo)member).CanWrite && ((PropertyInfo)member).GetIndexParameters().Length == 0))
							&& member.IsDefined(typeof(PersistentAttribute), true))
						{
							members[member.Name] = member;
							var defaultValue = member.GetCustomAttribute<DefaultValueAttribute>(true);
							memberDefaults[member.Name] = defaultValue != null ? defaultValue.Value : Read(member);
						}
					}
				}
				return members;
			}
		}

		/// <summary>
		/// The field or property behind a marked option, or null.
		/// </summary>
		public MemberInfo GetOptionMember(string name)
		{
			MemberInfo member;
			return Members.TryGetValue(name, out member) ? member : null;
		}

		public void AddOption(string name, object defaultValue)
		{
			options[name] = new Option { Value = defaultValue, Default = defaultValue };
		}

		public void RemoveOption(string name)
		{
			options.Remove(name);
		}

		/// <summary>
		/// Changes an option's default; the value follows while it still equals the old default.
		/// </summary>
		public void ChangeDefaultValue(string name, object defaultValue)
		{
			Option option;
			if (options.TryGetValue(name, out option))
			{
				if (Equals(option.Value, option.Default))
				{
					option.Value = defaultValue;
				}
				option.Default = defaultValue;
			}
			else if (Members.ContainsKey(name))
			{
				if (Equals(Read(Members[name]), memberDefaults[name]))
				{
					Write(Members[name], defaultValue);
				}
				memberDefaults[name] = defaultValue;
			}
			else
			{
				AddOption(name, defaultValue);
			}
		}

		public bool IsOptionSupported(string name)
		{
			return name != null && (options.ContainsKey(name) || Members.ContainsKey(name));
		}

		public virtual object GetValue(string name)
		{
			Option option;
			if (options.TryGetValue(name, out option))
			{
				return option.Value;
			}
			MemberInfo member;
			if (Members.TryGetValue(name, out member))
			{
				return Read(member);
			}
			throw new ArgumentException("The option group '" + Name + "' has no option '" + name + "'.", "name");
		}

		public virtual void SetValue(string name, object value)
		{
			Option option;
			if (options.TryGetValue(name, out option))
			{
				option.Value = Convert(value, option.Default?.GetType());
			}
			else
			{
				MemberInfo member;
				if (!Members.TryGetValue(name, out member))
				{
					throw new ArgumentException("The option group '" + Name + "' has no option '" + name + "'.", "name");
				}
				Write(member, value);
			}
			OptionChanged?.Invoke(this, new EventArgs<string>(name));
		}

		public virtual object GetDefaultValue(string name)
		{
			Option option;
			if (options.TryGetValue(name, out option))
			{
				return option.Default;
			}
			if (Members.ContainsKey(name))
			{
				return memberDefaults[name];
			}
			throw new ArgumentException("The option group '" + Name + "' has no option '" + name + "'.", "name");
		}

		public virtual void SetDefaults()
		{
			foreach (Option option in options.Values)
			{
				option.Value = option.Default;
			}
			foreach (KeyValuePair<string, MemberInfo> member in Members)
			{
				Write(member.Value, memberDefaults[member.Key]);
			}
		}

		/// <summary>
		/// The type of an option's value, or null when unknown.
		/// </summary>
		public Type GetOptionType(string name)
		{
			MemberInfo member;
			if (Members.TryGetValue(name, out member))
			{
				return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
			}
			Option option;
			return options.TryGetValue(name, out option) ? (option.Default ?? option.Value)?.GetType() : null;
		}

		private object Read(MemberInfo member)
		{
			var field = member as FieldInfo;
			return field != null ? field.GetValue(this) : ((PropertyInfo)member).GetValue(this);
		}

		private void Write(MemberInfo member, object value)
		{
			var field = member as FieldInfo;
			if (field != null)
			{
				field.SetValue(this, Convert(value, field.FieldType));
			}
			else
			{
				var property = (PropertyInfo)member;
				property.SetValue(this, Convert(value, property.PropertyType));
			}
		}

		/// <summary>
		/// Converts a value (for example a string read from the options file) to an option's type.
		/// </summary>
		public static object Convert(object value, Type type)
		{
			if (value == null || type == null || type.IsInstanceOfType(value))
			{
				return value;
			}
			var text = value as string;
			if (text != null)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(type);
				if (converter.CanConvertFrom(typeof(string)))
				{
					return converter.ConvertFromInvariantString(text);
				}
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, value);
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// An option group whose options are added by name.
	/// </summary>
	public class SimpleOptionGroup : OptionGroupBase
	{
		public SimpleOptionGroup()
		{
		}

		public SimpleOptionGroup(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// The shell's options for restoring unsaved documents after a crash.
	/// </summary>
	public class RestoreDocumentsOptionGroup : SimpleOptionGroup
	{
		public RestoreDocumentsOptionGroup()
		{
			AddOption("RestoreDocuments", true);
			AddOption("AutoSaveInterval", 60);
		}
	}

	public interface IOptionService
	{
		IList<IOptionGroup> Groups { get; }

		IOptionGroup GetOptionGroup(string name);

		object GetValue(string group, string name);

		object GetDefaultValue(string group, string name);

		void SetValue(string group, string name, object value);

		void RegisterOptionGroup(IOptionGroup group);
	}

	/// <summary>
	/// The option groups by name and the file their values are kept in (when the shell gives one).
	/// </summary>
	public class OptionService : IOptionService
	{
		private readonly Dictionary<string, IOptionGroup> groups = new Dictionary<string, IOptionGroup>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Dictionary<string, string>> stored = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

		public string StorePath { get; private set; }

		public IList<IOptionGroup> Groups
		{
			get { return groups.Values.ToList(); }
		}

		public IOptionGroup GetOptionGroup(string name)
		{
			IOptionGroup group;
			return name != null && groups.TryGetValue(name, out group) ? group : null;
		}

		public void RegisterOptionGroup(IOptionGroup group)
		{
			groups[group.Name] = group;
			Dictionary<string, string> values;
			if (stored.TryGetValue(group.Name, out values))
			{
				foreach (KeyValuePair<string, string> value in values)
				{
					if (group.IsOptionSupported(value.Key))
					{
						try
						{
							group.SetValue(value.Key, value.Value);
						}
						catch (Exception ex)
						{
							Tracer.WriteErrorLine("Option {0}.{1}: {2}", group.Name, value.Key, ex.Message);
						}
					}
				}
			}
		}

		public object GetValue(string group, string name)
		{
			return Require(group).GetValue(name);
		}

		public object GetDefaultValue(string group, string name)
		{
			return Require(group).GetDefaultValue(name);
		}

		public void SetValue(string group, string name, object value)
		{
			Require(group).SetValue(name, value);
			Save();
		}

		private IOptionGroup Require(string name)
		{
			IOptionGroup group = GetOptionGroup(name);
			if (group == null)
			{
				throw new ArgumentException("There is no option group '" + name + "'.", "group");
			}
			return group;
		}

		/// <summary>
		/// Reads the kept values; groups registered afterwards take them.
		/// </summary>
		public void Load(string storePath)
		{
			StorePath = storePath;
			stored.Clear();
			if (storePath == null || !File.Exists(storePath))
			{
				return;
			}
			try
			{
				var document = new XmlDocument();
				document.Load(storePath);
				foreach (XmlElement groupElement in document.DocumentElement.SelectNodes("group"))
				{
					var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (XmlElement option in groupElement.SelectNodes("option"))
					{
						values[option.GetAttribute("name")] = option.InnerText;
					}
					stored[groupElement.GetAttribute("name")] = values;
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteErrorLine("Options file {0}: {1}", storePath, ex.Message);
			}
		}

		/// <summary>
		/// Writes the values that differ from their defaults.
		/// </summary>
		public void Save()
		{
			if (StorePath == null)
			{
				return;
			}
			var settings = new XmlWriterSettings { Indent = true };
			try
			{
				using (XmlWriter writer = XmlWriter.Create(StorePath, settings))
				{
					writer.WriteStartElement("options");
					foreach (IOptionGroup group in groups.Values)
					{
						writer.WriteStartElement("group");
						writer.WriteAttributeString("name", group.Name);
						foreach (string name in group.OptionNames)
						{
							object value = group.GetValue(name);
							if (value == null || Equals(value, group.GetDefaultValue(name)))
							{
								continue;
							}
							writer.WriteStartElement("option");
							writer.WriteAttributeString("name", name);
							writer.WriteString(TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value));
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteErrorLine("Options file {0}: {1}", StorePath, ex.Message);
			}
		}

		private readonly List<Common.OptionGroup.OptionPageInfo> pages = new List<Common.OptionGroup.OptionPageInfo>();

		/// <summary>
		/// The pages of the options dialog, by category order and then as registered.
		/// </summary>
		public IList<Common.OptionGroup.OptionPageInfo> Pages
		{
			get { return pages.OrderBy(p => p.CategoryOrder).ToList(); }
		}

		/// <summary>
		/// Adds a page class marked [OptionPage] (a control with a constructor without arguments);
		/// a page id given twice keeps the first.
		/// </summary>
		public void RegisterPage(Type pageType)
		{
			var page = new Common.OptionGroup.OptionPageInfo(pageType);
			if (!pages.Any(p => string.Equals(p.Id, page.Id, StringComparison.OrdinalIgnoreCase)))
			{
				pages.Add(page);
			}
		}

		/// <summary>
		/// The controller an option group names with [OptionGroupController], or null.
		/// </summary>
		public static IOptionGroupController GetController(IOptionGroup group)
		{
			Type type = group.GetType().GetCustomAttribute<OptionGroupControllerAttribute>(true)?.ControllerType;
			return type == null ? null : (IOptionGroupController)Activator.CreateInstance(type, true);
		}
	}
}

namespace Devart.Shell.Common.OptionGroup
{
	using System;
	using System.Linq;

	/// <summary>
	/// A category of the options dialog that pages name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class OptionPageCategoryAttribute : Attribute
	{
		public OptionPageCategoryAttribute(string category)
		{
			Category = category;
		}

		public string Category { get; }

		/// <summary>
		/// The resource key of the caption.
		/// </summary>
		public string Name { get; set; }

		public Type Resource { get; set; }

		public int Order { get; set; }
	}

	/// <summary>
	/// A page of the options dialog (a control class) in a category.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class OptionPageAttribute : Attribute
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public Type Resource { get; set; }

		public string Category { get; set; }

		public string Feature { get; set; }
	}

	/// <summary>
	/// A page of the options dialog as the shell found it: its [OptionPage] attribute and the
	/// [OptionPageCategory] attribute of the same category on the page class.
	/// </summary>
	public sealed class OptionPageInfo
	{
		public OptionPageInfo(Type pageType)
		{
			PageType = pageType;
			var page = (OptionPageAttribute)Attribute.GetCustomAttribute(pageType, typeof(OptionPageAttribute), false);
			if (page == null)
			{
				throw new ArgumentException("The class " + pageType.FullName + " has no [OptionPage] attribute.", "pageType");
			}
			Id = page.Id ?? pageType.Name;
			Caption = Devart.Shell.Resources.ResourceStrings.GetString(page.Resource, page.Name) ?? page.Name ?? Id;
			Category = page.Category;
			var category = ((OptionPageCategoryAttribute[])Attribute.GetCustomAttributes(pageType, typeof(OptionPageCategoryAttribute), true))
				.FirstOrDefault(c => string.Equals(c.Category, page.Category, StringComparison.Ordinal));
			CategoryCaption = category == null ? Category : Devart.Shell.Resources.ResourceStrings.GetString(category.Resource, category.Name) ?? category.Name ?? Category;
			CategoryOrder = category == null ? int.MaxValue : category.Order;
		}

		public Type PageType { get; }

		public string Id { get; }

		public string Caption { get; }

		public string Category { get; }

		public string CategoryCaption { get; }

		public int CategoryOrder { get; }

		/// <summary>
		/// How the options dialog lists the page: its category and caption.
		/// </summary>
		public string Name
		{
			get { return string.IsNullOrEmpty(CategoryCaption) ? Caption : CategoryCaption + " / " + Caption; }
		}

		/// <summary>
		/// Makes the page's control.
		/// </summary>
		public System.Windows.Forms.Control CreatePage()
		{
			return (System.Windows.Forms.Control)Activator.CreateInstance(PageType, true);
		}
	}
}
