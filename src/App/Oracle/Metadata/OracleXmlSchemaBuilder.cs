/*
 * Reads registered XML schemas into OracleXmlSchemaModel objects, following the view reader's
 * pattern. BeforeFetch stores the database root model. Read then names each schema by its
 * SCHEMA_URL, records the qualified URL and local flag, caches the schema_clob text, and parents
 * the model to the database.
 */
using System;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;

namespace App.Oracle.Metadata {

internal class OracleXmlSchemaBuilder : MetadataReaderBase {

	private IDbObjectModel databaseModel;

	public OracleXmlSchemaBuilder() : base("XmlSchemes") {
	}

	public override void BeforeFetch() {
		base.BeforeFetch();
		databaseModel = Context.GetRootModel(DbObjectType.Database);
	}

	public override string GetQuery(string condition) {
		return this.BuildQuery("XmlSchema", condition);
	}

	public override void Read(IDataReader reader) {
		ObjectModelName name = new ObjectModelName(Context.NameConverter);
		name.Parts.Add("Name", reader.GetString(reader.GetOrdinal("SCHEMA_URL")));
		ObjectModelName objectModelName = name;
		objectModelName.RootUID = objectModelName.ParentUID = databaseModel.UID;
		OracleXmlSchemaModel oracleXmlSchemaModel = new OracleXmlSchemaModel(name, GetLocation());
		oracleXmlSchemaModel.SchemaUrl = reader.GetString(reader.GetOrdinal("QUAL_SCHEMA_URL"));
		// LOCAL counts as true only for "YES", compared case-insensitively; any other value gives
		// false.
		oracleXmlSchemaModel.IsLocal = string.Equals(reader.GetString(reader.GetOrdinal("LOCAL")), "YES", StringComparison.OrdinalIgnoreCase);
		string value = reader.GetString(reader.GetOrdinal("schema_clob"));
		oracleXmlSchemaModel.SetCachedString(134, value, Cache);
		oracleXmlSchemaModel.Parent = GetParentReference(databaseModel.Name, DbObjectType.Database);
		oracleXmlSchemaModel.Parent.Object = databaseModel;
		AddModel(oracleXmlSchemaModel);
	}

}

}
