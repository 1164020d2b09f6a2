/*
 * Loads Oracle array types as items under the database model, one per row. BeforeFetch caches the
 * database root model, and Read uses it for the UID and parent links, so BeforeFetch must run
 * before any row is read. Each row supplies the type's status and dates, its element type and size
 * limit, and a data type reference. The reference's resolved model takes the element's scale,
 * precision and length.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata
{
	internal class OracleArrayTypeReader : MetadataReaderBase
	{
		public static string ArrayTypesTitle = "Array Types";

		/// <summary>
		/// Set in BeforeFetch and used by every Read; it stays null until BeforeFetch runs.
		/// </summary>
		private IDbObjectModel databaseModel;

		public OracleArrayTypeReader() : base(ArrayTypesTitle)
		{
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery("ArrayType", objectName);
		}

		public override void BeforeFetch()
		{
			base.BeforeFetch();

			databaseModel = Context.GetRootModel(DbObjectType.Database);
		}

		public override void Read(IDataReader dr)
		{
			string arrayElementTypeName = null;
			OracleArrayTypeModel arrayModel = new OracleArrayTypeModel(new ObjectModelName(Context.NameConverter), GetConstraintReferenceCreator());
			arrayModel.Name = dr.GetString(dr.GetOrdinal("type_name"));

			arrayModel.Status = dr.GetString(dr.GetOrdinal("status"));
			arrayModel.CreateDate = dr.GetDateTime(dr.GetOrdinal("created"));
			arrayModel.ModifyDate = dr.GetDateTime(dr.GetOrdinal("last_ddl_time"));

			arrayElementTypeName = dr.GetString(dr.GetOrdinal("elem_type_name"));
			string arrayElementTypeOwner = dr.IsDBNull(dr.GetOrdinal("elem_type_owner")) ? null : dr.GetString(dr.GetOrdinal("elem_type_owner"));

			// The element type's name and owner are stored only when an owner is given. Without an
			// owner, the name still feeds the data type reference below.
			if (!string.IsNullOrEmpty(arrayElementTypeOwner))
			{
				arrayModel.TypeName = arrayElementTypeName;
				arrayModel.TypeOwner = arrayElementTypeOwner;
			}

			arrayModel.TypeModification = dr.GetString(dr.GetOrdinal("elem_type_mod"));
			arrayModel.ArraySize = dr.GetInt32(dr.GetOrdinal("upper_bound"));

			IDbObjectReference dataTypeReference = Context.TypeHelper.CreateTypeReference(new List<string> { arrayElementTypeName }, null, null, new ReferenceCreator((names, span, type, description) => new DbObjectReference { Name = arrayElementTypeName, Description = "DataType", Type = type }));

			OracleDataTypeModel arrayElementDataType = (OracleDataTypeModel)dataTypeReference.Object;
			// When the element type resolves to no model, scale, precision and length are skipped,
			// but the reference is still assigned. Scale and precision are set only when not null,
			// while LENGTH is read without a null check.
			if (arrayElementDataType != null)
			{
				object scaleObj = dr.GetValue(dr.GetOrdinal("SCALE"));
				if (scaleObj != DBNull.Value)
				{
					arrayElementDataType.Scale = Convert.ToInt32(scaleObj);
				}
				scaleObj = dr.GetValue(dr.GetOrdinal("PRECISION"));
				if (scaleObj != DBNull.Value)
				{
					arrayElementDataType.Precision = Convert.ToInt32(scaleObj);
				}
				arrayElementDataType.Length = dr.GetInt32(dr.GetOrdinal("LENGTH"));
			}
			arrayModel.DataType = dataTypeReference;

			// Root and parent UID both point at the database, making the array type a direct child
			// of it.
			arrayModel.RootUID = arrayModel.ParentUID = databaseModel.UID;
			arrayModel.Parent = GetServerObject(databaseModel.Name, DbObjectType.Database);

			AddItem(arrayModel);
		}
	}
}
