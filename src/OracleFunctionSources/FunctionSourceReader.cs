/*
 * Rebuilds each function's source text from rows that each carry one piece of it, keyed by
 * function name. Every row appends its normalized TEXT to the model's current definition. The
 * joined text is then checked for the wrapped marker and stored back on the model.
 */
namespace OracleFunctionSources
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

	internal class FunctionSourceReader : ObjectReaderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FunctionSourceReader() : base(DbObjectType.Function, "Function Source Text")
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string locationID)
		{
			return base.BuildQuery("Function Source Text", locationID);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader dataReader)
		{
			string key = dataReader.GetString(dataReader.GetOrdinal("NAME"));
			// The cast expects NAME to resolve to a function model that is already loaded into the
			// context.
			OracleFunctionModel oracleFunctionModel = (OracleFunctionModel)base.FindModelOf(key);
			string text = oracleFunctionModel.DefinitionText;
			text += OracleSourceObjectUtils.NormalizeSources(dataReader.GetString(dataReader.GetOrdinal("TEXT")));
			// Matches " wrapped" followed by a space, carriage return or line feed, ignoring case,
			// over the joined text. The |= keeps the flag set once any row has matched. Example:
			// "f wrapped\n" matches, and "f wrappedx" does not.
			Regex regex = new Regex(" wrapped[\u0020\r\n]", RegexOptions.IgnoreCase);
			oracleFunctionModel.IsWrapped |= regex.IsMatch(text);
			oracleFunctionModel.SetCachedString(2, text, this.Cache);
		}
	}
}
