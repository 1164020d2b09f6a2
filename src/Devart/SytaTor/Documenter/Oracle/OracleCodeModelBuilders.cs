using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Oracle;
using App.Oracle.Metadata;

namespace Devart.SytaTor.Documenter.Oracle
{
	/// <summary>
	/// The page of a stand-alone procedure: status, dates, parameters, permissions and its source
	/// as a CREATE script.
	/// </summary>
	internal class OracleProcedureModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleProcedureModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		/// <summary>
		/// ObjectType and ImageId are virtual so that OracleFunctionModelBuilder can reuse Build
		/// unchanged with another kind and image.
		/// </summary>
		protected virtual string ObjectType
		{
			get { return "Procedure"; }
		}

		protected virtual int ImageId
		{
			get { return OracleDocBuilder.ImageProcedure; }
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			// The cast throws if this builder is used for a model that is not an
			// OracleSourceObjectModel.
			OracleSourceObjectModel routine = (OracleSourceObjectModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel(ObjectType, routine, ownerModel, ImageId);
			// A null or blank status adds no row to the page.
			OracleDocBuilder.AddOptionalProperty(model, "Status", routine.Status, OracleDocumenterSR.PropertyNameStatus);
			// Unwrapped code gets no "Wrapped" property at all, rather than a false value.
			if (routine.Encrypted)
			{
				OracleDocBuilder.AddProperty(model, "Wrapped", true, OracleDocumenterSR.PropertyNameWrapped);
			}
			// A DateTime.MinValue date is shown empty.
			OracleDocBuilder.AddDates(model, routine.CreateDate, routine.ModifyDate);
			model.AddMember(new IncludableProperty("Parameters", OracleDocBuilder.BuildParameters(routine, model), PresentationType.Table, true, DocumenterSR.PropertyNameParameters));
			// AddPermissions takes the real grant path only when the model has an owner page.
			// CreateModel has set that owner from ownerModel just above; with no owner the list is
			// empty.
			OracleDocBuilder.AddPermissions(routine, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, routine, model);
			return model;
		}

		/// <summary>
		/// dependensMap is not used. Only the permission rows get dependencies.
		/// </summary>
		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			// This does nothing when the "Permissions" list is empty.
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a stand-alone function: as a procedure, with its RETURN type among the
	/// parameters.
	/// </summary>
	internal class OracleFunctionModelBuilder : OracleProcedureModelBuilder
	{
		/// <summary>
		/// Build is inherited. BuildParameters puts the RETURN value first, so it leads the
		/// parameter table.
		/// </summary>
		public OracleFunctionModelBuilder(ITextCache cache)
			: base(cache)
		{
		}

		protected override string ObjectType
		{
			get { return "Function"; }
		}

		protected override int ImageId
		{
			get { return OracleDocBuilder.ImageFunction; }
		}
	}

	/// <summary>
	/// The page of a package: status, dates, the procedures and functions it declares, its
	/// permissions and its specification and body as a CREATE script.
	/// </summary>
	internal class OraclePackageModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OraclePackageModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OraclePackageModel package = (OraclePackageModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Package", package, ownerModel, OracleDocBuilder.ImagePackage);
			OracleDocBuilder.AddOptionalProperty(model, "Status", package.Status, OracleDocumenterSR.PropertyNameStatus);
			// The body's status is shown only when a body exists. Its label is the body name plus
			// the lowercased status word, for example "Body status".
			if (package.Body != null)
			{
				OracleDocBuilder.AddOptionalProperty(model, "BodyStatus", package.Body.Status, OracleDocumenterSR.MemberNameBody + " " + OracleDocumenterSR.PropertyNameStatus.ToLowerInvariant());
			}
			if (package.Encrypted)
			{
				OracleDocBuilder.AddProperty(model, "Wrapped", true, OracleDocumenterSR.PropertyNameWrapped);
			}
			OracleDocBuilder.AddDates(model, package.CreateDate, package.ModifyDate);
			// Each routine the package declares becomes one row of the Routines table.
			model.AddMember(new IncludableProperty("Routines", new RoutineDocBuilder().CreateRoutineModels(package, model), PresentationType.Table, true, OracleDocumenterSR.MemberNameRoutines));
			OracleDocBuilder.AddPermissions(package, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, package, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of an object type (CREATE TYPE ... AS OBJECT): status, dates, permissions and its
	/// specification and body as a CREATE script.
	/// </summary>
	internal class OracleObjectTypeModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleObjectTypeModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleObjectTypeModel type = (OracleObjectTypeModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("ObjectType", type, ownerModel, OracleDocBuilder.ImageObjectType);
			OracleDocBuilder.AddOptionalProperty(model, "Status", type.Status, OracleDocumenterSR.PropertyNameStatus);
			if (type.Body != null)
			{
				OracleDocBuilder.AddOptionalProperty(model, "BodyStatus", type.Body.Status, OracleDocumenterSR.MemberNameBody + " " + OracleDocumenterSR.PropertyNameStatus.ToLowerInvariant());
			}
			OracleDocBuilder.AddDates(model, type.CreateDate, type.ModifyDate);
			OracleDocBuilder.AddPermissions(type, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, type, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a collection type: a VARRAY (CollectionType) or a nested TABLE type
	/// (UserTableType) of an element type.
	/// </summary>
	internal class OracleTypeModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;
		private readonly DbObjectType type;

		/// <summary>
		/// The type passed here, not the model, decides the kind. Only CollectionType is taken as a
		/// VARRAY; any other value is shown as TABLE.
		/// </summary>
		public OracleTypeModelBuilder(ITextCache cache, DbObjectType type)
		{
			textCache = cache;
			this.type = type;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleTypeModel collection = (OracleTypeModel)objectModel;
			bool isVarray = type == DbObjectType.CollectionType;
			// The page kind is DbObjectType.ToString(type, true), so VARRAYs and nested tables are
			// told apart by their kind name as well as by their image.
			DocModel model = OracleDocBuilder.CreateModel(DbObjectType.ToString(type, true), collection, ownerModel, isVarray ? OracleDocBuilder.ImageCollectionType : OracleDocBuilder.ImageUserTableType);
			OracleDocBuilder.AddProperty(model, "Kind", isVarray ? "VARRAY" : "TABLE", OracleDocumenterSR.PropertyNameCollectionKind);
			OracleDocBuilder.AddProperty(model, "ElementType", collection.GetElementTypeName(), OracleDocumenterSR.PropertyNameElementType);
			if (isVarray)
			{
				// A nested TABLE type has no size limit, so only a VARRAY gets "Limit".
				OracleDocBuilder.AddProperty(model, "Limit", collection.ArraySize, OracleDocumenterSR.PropertyNameLimit);
			}
			OracleDocBuilder.AddOptionalProperty(model, "Status", collection.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddDates(model, collection.CreateDate, collection.ModifyDate);
			OracleDocBuilder.AddPermissions(collection, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, collection, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a trigger: what it fires on, when and for which events, its condition, status
	/// and its CREATE TRIGGER script.
	/// </summary>
	internal class OracleTriggerModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleTriggerModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleTriggerModel trigger = (OracleTriggerModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Trigger", trigger, ownerModel, OracleDocBuilder.ImageTrigger);
			OracleDocBuilder.AddOptionalProperty(model, "TriggerOn", trigger.TriggerOn, OracleDocumenterSR.PropertyNameTriggerOn);
			// A trigger with no target, or one on the server itself, gets no "Target" row.
			if (trigger.Target != null && trigger.Target.Type != DbObjectType.Server)
			{
				// The parts of the full name are joined with dots, for example "HR" and "EMP" give
				// "HR.EMP".
				OracleDocBuilder.AddProperty(model, "Target", string.Join(".", trigger.Target.GetFullName()), OracleDocumenterSR.PropertyNameTarget);
			}
			OracleDocBuilder.AddOptionalProperty(model, "Timing", trigger.Timing, OracleDocumenterSR.PropertyNameTiming);
			OracleDocBuilder.AddOptionalProperty(model, "Level", trigger.TimingObject, OracleDocumenterSR.PropertyNameLevel);
			OracleDocBuilder.AddOptionalProperty(model, "Event", trigger.Event, OracleDocumenterSR.PropertyNameEvent);
			// A null or empty column list adds no row. The same holds for the FOLLOWS list below.
			if (trigger.UpdateColumns != null && trigger.UpdateColumns.Count > 0)
			{
				OracleDocBuilder.AddProperty(model, "UpdateColumns", string.Join(", ", trigger.UpdateColumns), OracleDocumenterSR.PropertyNameUpdateColumns);
			}
			if (trigger.FollowTriggers != null && trigger.FollowTriggers.Count > 0)
			{
				OracleDocBuilder.AddProperty(model, "Follows", string.Join(", ", trigger.FollowTriggers), OracleDocumenterSR.PropertyNameFollows);
			}
			OracleDocBuilder.AddOptionalProperty(model, "When", trigger.WhenClause, OracleDocumenterSR.PropertyNameWhen);
			OracleDocBuilder.AddOptionalProperty(model, "ActionType", trigger.ActionType, OracleDocumenterSR.PropertyNameActionType);
			OracleDocBuilder.AddOptionalProperty(model, "Status", trigger.Status, OracleDocumenterSR.PropertyNameStatus);
			// Triggers expose their dates as Created and LastModified rather than CreateDate and
			// ModifyDate.
			OracleDocBuilder.AddDates(model, trigger.Created, trigger.LastModified);
			// Trigger pages get no "Permissions" member, which is why BuildDependencies below is
			// empty.
			OracleDocBuilder.AddSqlScript(builderContext, textCache, trigger, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of a sequence: its numbers, permissions and CREATE SEQUENCE script.
	/// </summary>
	internal class OracleSequenceModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleSequenceModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleSequenceModel sequence = (OracleSequenceModel)objectModel;
			OracleSequenceBaseInfo info = sequence.SequenceBaseInfo;
			DocModel model = OracleDocBuilder.CreateModel("Sequence", sequence, ownerModel, OracleDocBuilder.ImageSequence);
			// The start value is stored under the key "NextValue", and page templates that read
			// that key depend on it.
			OracleDocBuilder.AddProperty(model, "NextValue", Number(info.Initial), OracleDocumenterSR.PropertyNameStartValue);
			OracleDocBuilder.AddProperty(model, "IncrementBy", Number(info.IncrementBy), OracleDocumenterSR.PropertyNameIncrementBy);
			OracleDocBuilder.AddProperty(model, "MinValue", Number(info.MinValue), OracleDocumenterSR.PropertyNameMinValue);
			OracleDocBuilder.AddProperty(model, "MaxValue", Number(info.MaxValue), OracleDocumenterSR.PropertyNameMaxValue);
			OracleDocBuilder.AddProperty(model, "Cycle", info.IsCycle, OracleDocumenterSR.PropertyNameCycle);
			OracleDocBuilder.AddProperty(model, "Order", info.IsOrder, OracleDocumenterSR.PropertyNameOrder);
			// Number writes decimals with the invariant culture, so 1000.5 is shown as "1000.5" on
			// any machine and never as "1000,5".
			OracleDocBuilder.AddProperty(model, "CacheSize", Number(info.CacheSize), OracleDocumenterSR.PropertyNameCacheSize);
			OracleDocBuilder.AddOptionalProperty(model, "Status", sequence.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddDates(model, sequence.CreateDate, sequence.ModifyDate);
			OracleDocBuilder.AddPermissions(sequence, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, sequence, model);
			return model;
		}

		private static string Number(decimal value)
		{
			// The decimal keeps its scale, so 20.0m gives "20.0", not "20".
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a synonym: the object it stands for (and its database link), and its CREATE
	/// SYNONYM script.
	/// </summary>
	internal class OracleSynonymModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleSynonymModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleSynonymModel synonym = (OracleSynonymModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("Synonym", synonym, ownerModel, OracleDocBuilder.ImageSynonym);
			// The "BaseObject" row is always added, with a null value when the synonym has no base
			// object.
			OracleDocBuilder.AddProperty(model, "BaseObject", synonym.BaseObject == null ? null : string.Join(".", synonym.BaseObject.GetFullName()), OracleDocumenterSR.PropertyNameBaseObject);
			// The object type row is left out when the type is null or Unknown.
			if (synonym.BaseObject != null && synonym.BaseObject.Type != null && synonym.BaseObject.Type != DbObjectType.Unknown)
			{
				OracleDocBuilder.AddProperty(model, "BaseObjectType", SytaTorUtils.GetStringResourceByType(DbObjectType.ToString(synonym.BaseObject.Type, true), false), DocumenterSR.PropertyObjectType);
			}
			OracleDocBuilder.AddOptionalProperty(model, "DatabaseLink", synonym.DbLink, OracleDocumenterSR.PropertyNameDatabaseLink);
			OracleDocBuilder.AddOptionalProperty(model, "Status", synonym.Status, OracleDocumenterSR.PropertyNameStatus);
			OracleDocBuilder.AddDates(model, synonym.CreateDate, synonym.ModifyDate);
			OracleDocBuilder.AddPermissions(synonym, model);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, synonym, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
			OracleDocBuilder.BuildPermissionDependencies(model);
		}
	}

	/// <summary>
	/// The page of a database link: whom it connects as, where to, and its CREATE DATABASE LINK
	/// script.
	/// </summary>
	internal class OracleDatabaseLinkModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleDatabaseLinkModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleDatabaseLinkModel link = (OracleDatabaseLinkModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("DatabaseLink", link, ownerModel, OracleDocBuilder.ImageDatabaseLink);
			OracleDocBuilder.AddOptionalProperty(model, "ConnectTo", link.ConnectTo, OracleDocumenterSR.PropertyNameConnectTo);
			OracleDocBuilder.AddOptionalProperty(model, "Using", link.ServiceName, OracleDocumenterSR.PropertyNameUsing);
			// A link page shows only its creation date and has no permissions, so it has no
			// dependencies either.
			OracleDocBuilder.AddProperty(model, "Created", OracleDocBuilder.Date(link.CreateDate), DocumenterSR.PropertyNameCreated);
			OracleDocBuilder.AddSqlScript(builderContext, textCache, link, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}

	/// <summary>
	/// The page of a registered XML schema: its URL, whether it is local, and the schema document.
	/// </summary>
	internal class OracleXmlSchemaModelBuilder : IModelBuilder
	{
		private readonly ITextCache textCache;

		public OracleXmlSchemaModelBuilder(ITextCache cache)
		{
			textCache = cache;
		}

		public IDocModel Build(IDbObjectModel objectModel, IDocModel ownerModel, BuilderContext builderContext)
		{
			OracleXmlSchemaModel schema = (OracleXmlSchemaModel)objectModel;
			DocModel model = OracleDocBuilder.CreateModel("XmlSchema", schema, ownerModel, OracleDocBuilder.ImageXmlSchema);
			OracleDocBuilder.AddOptionalProperty(model, "SchemaUrl", schema.SchemaUrl, OracleDocumenterSR.PropertyNameSchemaUrl);
			OracleDocBuilder.AddProperty(model, "Local", schema.IsLocal, OracleDocumenterSR.PropertyNameLocal);
			// The schema text is always a member and is empty when missing. The CREATE script is
			// added separately below.
			model.AddMember(new IncludableProperty("XmlSchemaText", schema.SchemaText ?? string.Empty, PresentationType.Script, true, OracleDocumenterSR.MemberNameXmlSchema));
			OracleDocBuilder.AddSqlScript(builderContext, textCache, schema, model);
			return model;
		}

		public void BuildDependencies(IDocModel model, IDictionary<DbObjectType, IEnumerable<IDocModel>> dependensMap)
		{
		}
	}
}
