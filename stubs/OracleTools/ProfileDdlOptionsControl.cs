// Stand-in for the maker's options page of script generation profiles (Devart.SytaTor.SchemaTools:
// ProfileDdlOptionsControl) and its option editor: the page shows the option groups it names (from
// the shell's option service), one at a time; the editor lists a group's options under the group's
// categories and edits them through the group's controller (what shows, is enabled, the special
// editors, the options to refresh), keeping the values in the shell's options file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	/// <summary>
	/// An options page that shows the option groups named by optionGroupNames. A page that works
	/// out the names itself passes null and sets the field in its constructor.
	/// </summary>
	public class ProfileDdlOptionsControl : UserControl
	{
		protected string[] optionGroupNames;
		private readonly ComboBox groupList;
		private readonly OptionGroupEditor editor;

		public ProfileDdlOptionsControl(string[] optionGroupNames)
		{
			this.optionGroupNames = optionGroupNames;
			groupList = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			editor = new OptionGroupEditor { Dock = DockStyle.Fill };
			Controls.Add(editor);
			Controls.Add(groupList);
			groupList.SelectedIndexChanged += (s, e) => editor.Group = groupList.SelectedItem as IOptionGroup;
		}

		/// <summary>
		/// The named groups the shell has, in the order named.
		/// </summary>
		public IList<IOptionGroup> OptionGroups
		{
			get
			{
				return (optionGroupNames ?? new string[0])
					.Select(name => ServiceManager.Options.GetOptionGroup(name))
					.Where(group => group != null)
					.ToList();
			}
		}

		/// <summary>
		/// Lists the groups (by their captions) when the page is first shown.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			groupList.Items.Clear();
			foreach (IOptionGroup group in OptionGroups)
			{
				groupList.Items.Add(group);
			}
			if (groupList.Items.Count > 0)
			{
				groupList.SelectedIndex = 0;
			}
		}
	}

	/// <summary>
	/// Lists the options of a group shown in the group's categories ([Category] on an option,
	/// [CategoryInfo] on the group; options without a category or not browsable are not shown) and
	/// edits them: through the group's controller when it names one.
	/// </summary>
	public class OptionGroupEditor : UserControl
	{
		private readonly DataGridView grid;
		private readonly List<string> refresh = new List<string>();
		private IOptionGroup group;
		private bool filling;

		public OptionGroupEditor()
		{
			grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				RowHeadersVisible = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
				SelectionMode = DataGridViewSelectionMode.CellSelect,
			};
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Option", HeaderText = "Option", ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", HeaderText = "Value" });
			grid.CurrentCellDirtyStateChanged += (s, e) =>
			{
				if (grid.CurrentCell is DataGridViewCheckBoxCell)
				{
					grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
				}
			};
			grid.CellValueChanged += Grid_CellValueChanged;
			grid.CellDoubleClick += Grid_CellDoubleClick;
			Controls.Add(grid);
		}

		public IOptionGroup Group
		{
			get { return group; }
			set
			{
				group = value;
				Fill();
			}
		}

		private IOptionGroupController Controller
		{
			get { return group == null ? null : OptionService.GetController(group); }
		}

		/// <summary>
		/// The options shown, by category (in the categories' order), each in the group's order.
		/// </summary>
		public IList<KeyValuePair<string, IList<string>>> GetShownOptions()
		{
			var result = new List<KeyValuePair<string, IList<string>>>();
			if (group == null)
			{
				return result;
			}
			IOptionGroupController controller = Controller;
			var shown = group.OptionNames.Where(name => Category(name) != null && Browsable(name) && (controller == null || controller.IsVisible(null, group, name))).ToList();
			IList<CategoryInfoAttribute> categories = CategoryInfoAttribute.GetCategories(group.GetType());
			var names = categories.Select(c => c.Name).Concat(shown.Select(Category).Where(c => categories.All(i => i.Name != c))).Distinct();
			foreach (string category in names)
			{
				IList<string> options = shown.Where(name => Category(name) == category).ToList();
				if (options.Count > 0)
				{
					CategoryInfoAttribute info = categories.FirstOrDefault(c => c.Name == category);
					result.Add(new KeyValuePair<string, IList<string>>(info == null ? category : info.Caption, options));
				}
			}
			return result;
		}

		/// <summary>
		/// True when the option can be changed now (the controller's rule).
		/// </summary>
		public bool IsOptionEnabled(string name)
		{
			IOptionGroupController controller = Controller;
			return controller == null || controller.IsEnabled(null, group, name);
		}

		/// <summary>
		/// Sets an option as the user would: the controller is asked first and sets it (and the
		/// options that depend on it); the values are kept in the shell's options file. False when
		/// the option cannot be changed now.
		/// </summary>
		public bool SetOptionValue(string name, object value)
		{
			if (group == null || !IsOptionEnabled(name))
			{
				return false;
			}
			IOptionGroupController controller = Controller;
			object converted = OptionGroupBase.Convert(value, Type(name));
			refresh.Clear();
			bool set = true;
			if (controller == null)
			{
				group.SetValue(name, converted);
			}
			else
			{
				set = controller.OnValueChanging(null, group, name, converted, refresh) && controller.SetValue(null, group, name, converted, refresh);
			}
			(ServiceManager.Options as OptionService)?.Save();
			Fill();
			return set;
		}

		private void Fill()
		{
			filling = true;
			try
			{
				FillRows();
			}
			finally
			{
				filling = false;
			}
		}

		private void FillRows()
		{
			grid.Rows.Clear();
			if (group == null)
			{
				return;
			}
			IOptionGroupController controller = Controller;
			foreach (KeyValuePair<string, IList<string>> category in GetShownOptions())
			{
				int header = grid.Rows.Add(category.Key, string.Empty);
				grid.Rows[header].ReadOnly = true;
				grid.Rows[header].DefaultCellStyle.Font = new Font(grid.Font, FontStyle.Bold);
				foreach (string name in category.Value)
				{
					DataGridViewRow row = new DataGridViewRow();
					object value = controller != null ? controller.GetValue(null, group, name) : group.GetValue(name);
					string text = controller == null ? null : controller.GetDisplayText(null, group, name);
					bool special = controller != null && controller.HasSpecialEditor(null, group, name);
					DataGridViewCell valueCell = value is bool && text == null && !special
						? (DataGridViewCell)new DataGridViewCheckBoxCell { Value = value }
						: new DataGridViewTextBoxCell { Value = text ?? ValueText(value) };
					row.Cells.Add(new DataGridViewTextBoxCell { Value = (controller == null ? null : controller.GetName(null, group, name)) ?? Caption(name) });
					row.Cells.Add(valueCell);
					row.Tag = name;
					grid.Rows.Add(row);
					row.Cells[0].ToolTipText = (controller == null ? null : controller.GetDescription(null, group, name)) ?? Description(name) ?? string.Empty;
					bool enabled = IsOptionEnabled(name);
					row.ReadOnly = !enabled || special;
					row.DefaultCellStyle.ForeColor = enabled ? SystemColors.ControlText : SystemColors.GrayText;
				}
			}
		}

		private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (filling || e.RowIndex < 0 || e.ColumnIndex != 1 || !(grid.Rows[e.RowIndex].Tag is string))
			{
				return;
			}
			string name = (string)grid.Rows[e.RowIndex].Tag;
			object value = grid.Rows[e.RowIndex].Cells[1].Value;
			// The rows are made again after a change, which the grid does not allow inside its event.
			BeginInvoke(new Action(() =>
			{
				try
				{
					SetOptionValue(name, value);
				}
				catch (Exception ex)
				{
					ServiceManager.Messages.ShowError(this, ex);
					Fill();
				}
			}));
		}

		private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			string name = e.RowIndex < 0 ? null : grid.Rows[e.RowIndex].Tag as string;
			IOptionGroupController controller = Controller;
			if (name == null || controller == null || !controller.HasSpecialEditor(null, group, name) || !IsOptionEnabled(name))
			{
				return;
			}
			refresh.Clear();
			if (controller.Edit(null, group, name, refresh))
			{
				(ServiceManager.Options as OptionService)?.Save();
				Fill();
			}
		}

		private MemberInfo Member(string name)
		{
			var baseGroup = group as OptionGroupBase;
			return baseGroup == null ? null : baseGroup.GetOptionMember(name);
		}

		private string Category(string name)
		{
			MemberInfo member = Member(name);
			var attribute = member == null ? null : (CategoryAttribute)Attribute.GetCustomAttribute(member, typeof(CategoryAttribute));
			return attribute == null ? null : attribute.Category;
		}

		private bool Browsable(string name)
		{
			MemberInfo member = Member(name);
			var attribute = member == null ? null : (BrowsableAttribute)Attribute.GetCustomAttribute(member, typeof(BrowsableAttribute));
			return attribute == null || attribute.Browsable;
		}

		private string Caption(string name)
		{
			MemberInfo member = Member(name);
			var attribute = member == null ? null : (StringResourceAttribute)Attribute.GetCustomAttribute(member, typeof(StringResourceAttribute));
			return (attribute == null ? null : attribute.GetText()) ?? name;
		}

		private string Description(string name)
		{
			MemberInfo member = Member(name);
			var attribute = member == null ? null : (FullDescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(FullDescriptionAttribute));
			return attribute == null ? null : attribute.GetText();
		}

		private Type Type(string name)
		{
			var baseGroup = group as OptionGroupBase;
			Type type = baseGroup == null ? null : baseGroup.GetOptionType(name);
			if (type == null)
			{
				object value = group.GetValue(name);
				type = value == null ? null : value.GetType();
			}
			return type;
		}

		private static string ValueText(object value)
		{
			return value == null ? string.Empty : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
		}
	}
}
