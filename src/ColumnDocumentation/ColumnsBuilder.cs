using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.MySql;

namespace ColumnDocumentation
{
	/// <summary>
	/// Builds the rows of a table's or view's Columns grid: one documentation model per column with
	/// its data type, nullability, default, extra attributes and description; a table's columns
	/// also show the keys and indexes they are in.
	/// </summary>
	internal class ColumnsBuilder
	{
		/// <summary>
		/// The rows of a view's columns (no key column).
		/// </summary>
		public IncludableList<IDocModel> BuildByObjectCollection(IList<IDbObjectModel> columns, DocModel owner)
		{
			return BuildByObjectCollection(columns, owner, null);
		}

		/// <summary>
		/// The rows of the columns; with a table, each row starts with the column's keys. Rows are
		/// IDocModels, so the preview wraps each and saves its description on its own.
		/// </summary>
		public IncludableList<IDocModel> BuildByObjectCollection(IList<IDbObjectModel> columns, DocModel owner, IDbObjectModel table)
		{
			IncludableList<IDocModel> rows = new IncludableList<IDocModel>(columns == null ? 0 : columns.Count);
			if (columns == null)
			{
				return rows;
			}
			foreach (ColumnModel column in columns.OfType<ColumnModel>())
			{
				rows.Add(BuildColumn(column, owner, table));
			}
			return rows;
		}

		private static DocModel BuildColumn(ColumnModel column, DocModel owner, IDbObjectModel table)
		{
			MySqlColumnModel mySqlColumn = column as MySqlColumnModel;
			DocModel row = new DocModel("Column");
			row.Id = column.UID;
			row.Name = column.Name;
			row.Owner = owner;
			((Property)row.GetProperty("Name")).Visible = true;
			if (table != null)
			{
				row.InsertProperty(0, new IncludableProperty("Key", BuildKeys(table, column.Name), PresentationType.Property, MySqlDocumenterSR.ColumnKey));
			}
			row.AddProperty(new IncludableProperty("DataType", mySqlColumn != null ? mySqlColumn.GetDataTypeText() : GetTypeName(column.DataType), PresentationType.Property, MySqlDocumenterSR.ColumnDataType));
			row.AddProperty(new IncludableProperty("Nullable", column.Nullable, PresentationType.Property, MySqlDocumenterSR.ColumnNullable));
			row.AddProperty(new IncludableProperty("Default", column.DefaultValue ?? string.Empty, PresentationType.Property, MySqlDocumenterSR.ColumnDefault));
			row.AddProperty(new IncludableProperty("Extra", GetExtra(column), PresentationType.Property, MySqlDocumenterSR.ColumnExtra));
			row.AddProperty(new IncludableProperty("Collation", mySqlColumn == null ? null : mySqlColumn.Collation, PresentationType.Property, MySqlDocumenterSR.ColumnCollation));
			row.AddMember(new IncludableProperty("Description", column.Description ?? string.Empty, PresentationType.Text, DocumenterSR.PropertyNameDescription));
			return row;
		}

		private static string GetTypeName(IDbObjectReference dataType)
		{
			if (dataType == null)
			{
				return string.Empty;
			}
			DataTypeModel type = dataType.Object as DataTypeModel;
			return type != null ? type.GetFullTypeName() : dataType.Name;
		}

		/// <summary>
		/// AUTO_INCREMENT, the generation of a generated column and ON UPDATE CURRENT_TIMESTAMP.
		/// </summary>
		private static string GetExtra(ColumnModel column)
		{
			List<string> extra = new List<string>();
			if (column.IsAutoIncrement)
			{
				extra.Add("AUTO_INCREMENT");
			}
			MySqlColumnModel mySqlColumn = column as MySqlColumnModel;
			if (mySqlColumn != null)
			{
				if (mySqlColumn.ComputedValuesStorageType != MySqlComputedValuesStorageType.None || !string.IsNullOrEmpty(mySqlColumn.ComputeExpression))
				{
					string storage = mySqlColumn.ComputedValuesStorageType == MySqlComputedValuesStorageType.Persistent ? "STORED" : "VIRTUAL";
					extra.Add(string.IsNullOrEmpty(mySqlColumn.ComputeExpression) ? storage + " GENERATED" : "AS (" + mySqlColumn.ComputeExpression + ") " + storage);
				}
				if (mySqlColumn.OnUpdateCurrentTimestamp)
				{
					extra.Add("ON UPDATE CURRENT_TIMESTAMP");
				}
			}
			return string.Join(" ", extra);
		}

		/// <summary>
		/// The keys and indexes of the table that hold the column, one entry per kind (primary key,
		/// unique key, foreign key, index), each pointing at the member of the table page that lists
		/// that kind.
		/// </summary>
		private static KeyModelReference BuildKeys(IDbObjectModel table, string column)
		{
			KeyModelReference keys = new KeyModelReference();
			List<MySqlUniqueKeyModel> uniqueKeys = table.Members.OfType<MySqlUniqueKeyModel>().Where(k => ContainsColumn(k.Columns, column)).ToList();
			AddKeys(keys, "Primary", "Keys", uniqueKeys.Where(k => k.IsPrimary).Select(k => string.Format(MySqlDocumenterSR.KeyPrimary, k.Name)));
			AddKeys(keys, "UniqueKey", "Keys", uniqueKeys.Where(k => !k.IsPrimary).Select(k => string.Format(MySqlDocumenterSR.KeyUnique, k.Name)));
			AddKeys(keys, "ForeignKey", "ForeignKeys", table.Members.OfType<MySqlForeignKeyModel>().Where(k => ContainsColumn(k.Columns, column))
				.Select(k => string.Format(MySqlDocumenterSR.KeyForeign, k.Name, k.ReferencedTable == null ? string.Empty : k.ReferencedTable.Name)));
			AddKeys(keys, "Index", "Indexes", table.Members.OfType<MySqlIndexModel>().Where(i => ContainsColumn(i.Columns, column)).Select(i => string.Format(MySqlDocumenterSR.KeyIndex, i.Name)));
			return keys;
		}

		private static void AddKeys(KeyModelReference keys, string objectType, string member, IEnumerable<string> descriptions)
		{
			List<string> descriptionList = descriptions.ToList();
			if (descriptionList.Count > 0)
			{
				keys.Keys.Add(new KeyModelInfo { ObjectType = objectType, KeyMember = member, KeyCount = descriptionList.Count, Description = string.Join(Environment.NewLine, descriptionList) });
			}
		}

		/// <summary>
		/// True when the list holds the column (an index column may carry a prefix length: "name(10)").
		/// </summary>
		internal static bool ContainsColumn(IEnumerable<string> columns, string column)
		{
			return columns.Any(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase) || c.StartsWith(column + "(", StringComparison.OrdinalIgnoreCase));
		}
	}
}
