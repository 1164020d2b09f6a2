using System;
using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Documenter.Html;

namespace Devart.SytaTor.Documenter.ModelBuilder
{
	/// <summary>
	/// What the providers' model builders share: the "SqlScript" member of an object's page, made
	/// from the CREATE statement of the object.
	/// </summary>
	public static class ModelBuilderUtils
	{
		/// <summary>
		/// The CREATE statement of the object: its model turned into a script object by the
		/// provider's IDbObjectTransformer. Empty when the provider container has no transformer.
		/// </summary>
		public static string GetDbObjectModelDdlScript(IIocContainer container, IServerInformation serverInformation, IDbObjectModel dbObjectModel)
		{
			if (dbObjectModel == null)
			{
				throw new ArgumentNullException("dbObjectModel");
			}
			if (container == null || !container.IsRegistered<IDbObjectTransformer>())
			{
				return string.Empty;
			}
			IDbObject dbObject = container.Resolve<IDbObjectTransformer>().ToDbObjectFromModel(container, dbObjectModel, serverInformation);
			return dbObject == null ? string.Empty : dbObject.GetDdlText((IOptionGroup)null);
		}

		/// <summary>
		/// Adds the script as the model's "SqlScript" member; the text is kept in the text cache.
		/// </summary>
		public static void AddSqlScriptProperty(ITextCache cache, DocModel model, string script)
		{
			object value = cache == null ? (object)(script ?? string.Empty) : new CachedTextReference(cache, model, script ?? string.Empty);
			model.AddMember(new IncludableProperty("SqlScript", value, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
		}

		/// <summary>
		/// Adds the CREATE statement of the object as the model's "SqlScript" member.
		/// </summary>
		public static void AddSqlScriptProperty(IIocContainer container, IDataConnectionSupport connectionSupport, ITextCache cache, IDbObjectModel dbObjectModel, DocModel model)
		{
			AddSqlScriptProperty(cache, model, GetDbObjectModelDdlScript(container, connectionSupport == null ? null : connectionSupport.ServerInformation, dbObjectModel));
		}
	}
}
