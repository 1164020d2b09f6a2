/*
 * Accumulates the source text of object types from rows that each hold one piece, matched by NAME
 * to an object type model that is already loaded. Each row's TEXT is normalized and appended to
 * the model's current definition. The result is checked for the wrapped marker and stored back on
 * the model.
 */
namespace OracleObjectTypeSources
{
	using System.Data;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using Devart.SytaTor;
	using Devart.SytaTor.Common.Oracle;
	using Devart.SytaTor.Data.Interfaces;
	using Devart.SytaTor.DbObjectModels;
	using Devart.SytaTor.DbObjectModels.Oracle;
	using Devart.SytaTor.DbObjects.Oracle;
	using Devart.SytaTor.Documenter;
	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Resources.Oracle;
	using Devart.SytaTor.Utils;

	internal class ObjectTypeSourceReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectTypeSourceReader() : base(DbObjectType.ObjectType, "ObjectType Source Text")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("ObjectType Source Text", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			string key = dataReader.GetString(dataReader.GetOrdinal("NAME"));
			// The cast requires NAME to resolve to an object type model. Pieces are concatenated
			// in the order the rows arrive.
			OracleObjectTypeModel oracleObjectTypeModel = (OracleObjectTypeModel)base.FindModelOf(key);
			string text = oracleObjectTypeModel.DefinitionText;
			text += OracleSourceObjectUtils.NormalizeSources(dataReader.GetString(dataReader.GetOrdinal("TEXT")));
			// A case-insensitive " wrapped" followed by a space, CR or LF sets IsWrapped, and
			// later rows cannot clear it.
			Regex regex = new Regex(" wrapped[\u0020\r\n]", RegexOptions.IgnoreCase);
			oracleObjectTypeModel.IsWrapped |= regex.IsMatch(text);
			oracleObjectTypeModel.SetCachedString(2, text, this.Cache);
		}
	}
}
