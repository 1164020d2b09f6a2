/*
 * Oracle variant of DocModelUtils: it keeps the base script options, then sets the
 * UseSchemaNamePrefix option to true.
 */
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Utils;
using Devart.Shell;

namespace App.Oracle.Metadata {

internal class OracleDocModelUtils : DocModelUtils {

	public OracleDocModelUtils(IIocContainer container) : base(container) {
	}

	public override void TuneDocModelSqlScriptOption(ISchemaComparisonOptions options) {
		base.TuneDocModelSqlScriptOption(options);
		((IOptionGroup)options).SetValue("UseSchemaNamePrefix", true);
	}

}

}
