/*
 * Builds an OracleTableTypeModel for each row with name, status, creation and last DDL dates,
 * element type name and owner, type modifier and upper bound. It also builds a data type reference
 * for the element, with its scale, precision and length. Each model goes under the database root
 * model taken in BeforeFetch, so BeforeFetch must run before Read. An ElementTypeContext carries
 * the element type name into the reference callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.Shell;

namespace App.Oracle.Metadata
{
	
	internal class TableTypeReader : MetadataReaderBase
	{
	
		public TableTypeReader() : base(TableTypeReader.TableTypesName)
		{
		}
		
		public override string GetQuery(string objectName)
		{
			return this.BuildQuery("TableType", objectName);
		}
		
		public override void BeforeFetch()
		{
			base.BeforeFetch();
			this.databaseModel = base.Context.GetRootModel(DbObjectType.Database);
		}
		
		public override void Read(IDataReader reader)
		{
			TableTypeReader.ElementTypeContext context = new TableTypeReader.ElementTypeContext();
			OracleTableTypeModel oracleTableTypeModel = new OracleTableTypeModel(new ObjectModelName(base.Context.NameConverter), this.GetLocation());
			oracleTableTypeModel.Name = reader.GetString(reader.GetOrdinal("type_name"));
			oracleTableTypeModel.Status = reader.GetString(reader.GetOrdinal("status"));
			oracleTableTypeModel.CreateDate = reader.GetDateTime(reader.GetOrdinal("created"));
			oracleTableTypeModel.ModifyDate = reader.GetDateTime(reader.GetOrdinal("last_ddl_time"));
			context.elementTypeName = reader.GetString(reader.GetOrdinal("elem_type_name"));
			string elementTypeOwner = reader.GetString(reader.GetOrdinal("elem_type_owner"));
			// TypeName and TypeOwner are filled only when the element type has an owner. With an
			// empty or null owner both stay unset, though the name is still used for the data type
			// reference.
			if (!string.IsNullOrEmpty(elementTypeOwner))
			{
				oracleTableTypeModel.TypeName = context.elementTypeName;
				oracleTableTypeModel.TypeOwner = elementTypeOwner;
			}
			oracleTableTypeModel.TypeModification = reader.GetString(reader.GetOrdinal("elem_type_mod"));
			// upper_bound becomes ArraySize.
			oracleTableTypeModel.ArraySize = reader.GetInt32(reader.GetOrdinal("upper_bound"));
			IDbObjectReference dbObjectReference = base.Context.TypeHelper.CreateTypeReference(new List<string>
			{
context.elementTypeName
			}, null, null, new ReferenceCreator(context.CreateElementReference));
			// Scale and precision are set only when not DBNull, while LENGTH is always read. All
			// three are skipped when the reference did not resolve to a data type model.
			OracleDataTypeModel oracleDataTypeModel = (OracleDataTypeModel)dbObjectReference.Object;
			if (oracleDataTypeModel != null)
			{
				object value = reader.GetValue(reader.GetOrdinal("SCALE"));
				if (value != DBNull.Value)
				{
					oracleDataTypeModel.Scale = new int?(Convert.ToInt32(value));
				}
				value = reader.GetValue(reader.GetOrdinal("PRECISION"));
				if (value != DBNull.Value)
				{
					oracleDataTypeModel.Precision = new int?(Convert.ToInt32(value));
				}
				oracleDataTypeModel.Length = new int?(reader.GetInt32(reader.GetOrdinal("LENGTH")));
			}
			oracleTableTypeModel.DataType = dbObjectReference;
			// Root and parent UIDs both point at the database model, and the parent reference
			// names it as a Database.
			oracleTableTypeModel.RootUID = (oracleTableTypeModel.ParentUID = this.databaseModel.UID);
			oracleTableTypeModel.Parent = this.CreateLocalReference(this.databaseModel.Name, DbObjectType.Database, null);
			this.AddModel(oracleTableTypeModel, null);
		}
		
		public static string TableTypesName = "Table Types";
		private IDbObjectModel databaseModel;
		private sealed class ElementTypeContext
		{
			public ElementTypeContext()
			{
			}
			
			/// <summary>
			/// Ignores the names, span and description it receives; the reference uses the stored
			/// element type name and the requested type.
			/// </summary>
			internal IDbObjectReference CreateElementReference(IList<string> names, TextSpan span, DbObjectType type, string description)
			{
				return new DbObjectReference
				{
Name = this.elementTypeName,
Description = "DataType",
Type = type
				};
			}
			
			public string elementTypeName;
		}
	}
}
