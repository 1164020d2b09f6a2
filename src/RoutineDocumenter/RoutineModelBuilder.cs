/*
 * Builds documentation models for MySQL stored functions, following the same steps as the
 * procedure builder. It copies attributes, builds parameter models, attaches permissions and the
 * SQL script, and later resolves permission links in BuildDependencies. The object Build overload
 * accepts only a MySqlFunctionModel and tags its result "Function". The valueless template
 * overload tags its model "Procedure" and lists the same keys as the procedure template. The text
 * cache from the constructor is held for the builder's lifetime and is used only for the script
 * property.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.MySql.ModelBuilder;
using Devart.SytaTor.MySql;

namespace RoutineDocumenter
{
	internal class RoutineModelBuilder : IModelBuilder, IEmptyModelBuilder
	{
		/// <summary>
		/// Passed to AddSqlScriptProperty on each object build; it is set once in the constructor.
		/// </summary>
		private ITextCache textCache;
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RoutineModelBuilder(ITextCache textCache)
		{
			this.textCache = textCache;
		}

		/// <summary>
		/// Returns the null-valued layout. Its type name is "Procedure", while models from the
		/// other overload are typed "Function".
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDocModel Build(IDocModel owner)
		{
			DocModel docModel = new DocModel("Procedure");
			docModel.Owner = owner;
			docModel.AddProperty(new IncludableProperty("SqlAccess", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameSqlAccess));
			docModel.AddProperty(new IncludableProperty("Deterministic", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameDeterministic));
			docModel.AddProperty(new IncludableProperty("Security", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameSecurity));
			docModel.AddProperty(new IncludableProperty("Definer", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameDefiner));
			docModel.AddProperty(new IncludableProperty("SqlMode", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameSqlMode));
			docModel.AddProperty(new IncludableProperty("Language", null, PresentationType.Description, MySqlDocumenterSR.PropertyNameLanguage));
			docModel.AddProperty(new IncludableProperty("Created", null, PresentationType.Description, DocumenterSR.PropertyNameCreated));
			docModel.AddProperty(new IncludableProperty("LastModified", null, PresentationType.Description, DocumenterSR.PropertyNameLastModified));
			// Description is added after the properties here, whereas the object build adds it
			// before them.
			docModel.AddMember(new IncludableProperty("Description", null, PresentationType.Details, DocumenterSR.PropertyNameDescription));
			docModel.AddMember(new IncludableProperty("Parameters", null, PresentationType.BreadCrumbs, true, DocumenterSR.PropertyNameParameters));
			docModel.AddMember(new IncludableProperty("Permissions", null, PresentationType.BreadCrumbs, true, DocumenterSR.PropertyNamePermissions));
			docModel.AddMember(new IncludableProperty("SqlScript", null, PresentationType.Script, true, DocumenterSR.PropertyNameSqlScript));
			docModel.AddMember(new IncludableProperty("DependsOn", null, PresentationType.List, true, DocumenterSR.PropertyNameDependsOn));
			docModel.AddMember(new IncludableProperty("UsedBy", null, PresentationType.List, true, DocumenterSR.PropertyNameUsedBy));
			return docModel;
		}

		/// <summary>
		/// Fills a new "Function" model from one stored function. The owner is set before
		/// parameters are built, because those take this model as their owner.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IDocModel Build(IDbObjectModel dbObject, IDocModel owner, BuilderContext context)
		{
			// This is a direct cast: any object other than a MySqlFunctionModel throws
			// InvalidCastException before a model is created.
			MySqlFunctionModel mySqlFunctionModel = (MySqlFunctionModel)dbObject;
			DocModel docModel = new DocModel("Function");
			docModel.Id = mySqlFunctionModel.UID;
			// Apart from the cast type and the model type name, this fixed ImageId is the only
			// difference from the procedure builder's object build.
			docModel.ImageId = 1025;
			docModel.Name = mySqlFunctionModel.ModelName.Name;
			docModel.Owner = owner;
			docModel.AddMember(new IncludableProperty("Description", mySqlFunctionModel.Description, PresentationType.Details, DocumenterSR.PropertyNameDescription));
			docModel.AddProperty(new IncludableProperty("SqlAccess", mySqlFunctionModel.SqlAccess, PresentationType.Description, MySqlDocumenterSR.PropertyNameSqlAccess));
			docModel.AddProperty(new IncludableProperty("Deterministic", mySqlFunctionModel.IsDeterministic, PresentationType.Description, MySqlDocumenterSR.PropertyNameDeterministic));
			docModel.AddProperty(new IncludableProperty("Security", mySqlFunctionModel.Security, PresentationType.Description, MySqlDocumenterSR.PropertyNameSecurity));
			docModel.AddProperty(new IncludableProperty("Definer", mySqlFunctionModel.Definer, PresentationType.Description, MySqlDocumenterSR.PropertyNameDefiner));
			docModel.AddProperty(new IncludableProperty("SqlMode", mySqlFunctionModel.SqlMode, PresentationType.Description, MySqlDocumenterSR.PropertyNameSqlMode));
			docModel.AddProperty(new IncludableProperty("Language", mySqlFunctionModel.Language, PresentationType.Description, MySqlDocumenterSR.PropertyNameLanguage));
			docModel.AddProperty(new IncludableProperty("Created", mySqlFunctionModel.CreateDate, PresentationType.Description, DocumenterSR.PropertyNameCreated));
			docModel.AddProperty(new IncludableProperty("LastModified", mySqlFunctionModel.ModifyDate, PresentationType.Description, DocumenterSR.PropertyNameLastModified));
			ParameterDocumentation.ParameterDocBuilder parameterDocBuilder = new ParameterDocumentation.ParameterDocBuilder();
			// The function's members of type Parameter become child doc models owned by this
			// model, built by a fresh ParameterDocBuilder.
			docModel.AddMember(new IncludableProperty("Parameters", parameterDocBuilder.BuildByObjectCollection(mySqlFunctionModel.Members.GetMembersOfType(DbObjectType.Parameter), docModel), PresentationType.BreadCrumbs, true, DocumenterSR.PropertyNameParameters));
			// Permissions come from the function and from the object two levels up its parent
			// chain. A null Parent at either level throws here.
			MySqlModelBuilderUtils.AddPermissionProperties(mySqlFunctionModel, mySqlFunctionModel.Parent.Object.Parent.Object, docModel);
			// The script property is built from the context's container and connection support
			// plus the cached texts in textCache.
			MySqlModelBuilderUtils.AddSqlScriptProperty(context.Container, context.ConnectionSupport, textCache, mySqlFunctionModel, docModel);
			return docModel;
		}

		/// <summary>
		/// Ignores the dependencies map and only resolves permission links on a model already
		/// filled by the object Build overload.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void BuildDependencies(IDocModel docModel, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependencies)
		{
			MySqlModelBuilderUtils.BuildPermissionDependencies(docModel);
		}
	}
}
