// Stand-in for the maker's schema tools option base (Devart.SytaTor.SchemaExportOptionGroup, and
// Devart.SytaTor.SchemaTools GeneateScriptType, ErrorHandlingMode): the base of the option groups of
// script generation (generate script as, schema export, project); it gives its options their
// [DefaultValue] when made, copies them into another group and turns them into the options of the
// script generator (CreateComparisonOptions, per provider).
using System;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	/// <summary>
	/// What a schema export script holds.
	/// </summary>
	public enum GeneateScriptType
	{
		ExportAllData,
		ExportSchema,
		ScriptCreateOnly
	}

	/// <summary>
	/// What a script run does when a statement fails.
	/// </summary>
	public enum ErrorHandlingMode
	{
		Abort,
		Ignore
	}
}

namespace Devart.SytaTor
{
	/// <summary>
	/// Options of script generation kept by the shell ([Persistent] members). A new group holds the
	/// [DefaultValue] of each option, also for members without an initializer.
	/// </summary>
	public abstract class SchemaExportOptionGroup : OptionGroupBase, ICloneable
	{
		protected SchemaExportOptionGroup()
		{
			SetDefaults();
		}

		/// <summary>
		/// Copies the value of every option of this group that the target has.
		/// </summary>
		public void CopyTo(IOptionGroup target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			foreach (string name in OptionNames)
			{
				if (target.IsOptionSupported(name))
				{
					target.SetValue(name, GetValue(name));
				}
			}
		}

		public abstract object Clone();

		/// <summary>
		/// The options of the script generator filled from this group's values; null when the
		/// group has none to give.
		/// </summary>
		public abstract ISchemaComparisonOptions CreateComparisonOptions();
	}
}
