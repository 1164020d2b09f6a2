/*
 * Common base for the metadata readers. It holds helpers that query server capabilities, build
 * object references, and turn information_schema rows into data type, source and account details.
 * Capability checks go to Context.ServerInfo on each call. The reference builders nest each
 * reference under a Database reference for its namespace.
 */
using Devart.SytaTor;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.MySql;
using Devart.SytaTor.MySql;
using Devart.Shell;
using MySqlServerReaders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Metadata.Readers
{
  internal abstract class ReaderBase : ObjectFinder
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ReaderBase(string namespaceName)
      : base(namespaceName)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    protected bool SupportsDateTimePrecision()
    {
      return Context.ServerInfo.IsPropertySupported("SupportsDateTimePrecision");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    protected bool SupportsInformationSchema()
    {
      return Context.ServerInfo.IsPropertySupported("SupportsInformationSchema");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    protected bool SupportsRolesForServerTypeOne()
    {
      // Role support is reported only for Maria servers that also report DatabaseRole.
      // SupportsRolesForServerTypeZero makes the same check for the MySql server type.
      if (((MySqlServerInformation) Context.ServerInfo).ServerType == MySqlServerType.Maria)
        return Context.ServerInfo.IsPropertySupported("DatabaseRole");
      else
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    protected bool SupportsRolesForServerTypeZero()
    {
      if (((MySqlServerInformation) Context.ServerInfo).ServerType == MySqlServerType.MySql)
        return Context.ServerInfo.IsPropertySupported("DatabaseRole");
      else
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    protected bool HasModelPropertyValue()
    {
      // True only when the model property stored under key 7 is neither null nor empty.
      return !string.IsNullOrEmpty(Context.Info.Model.Properties.GetProperty<string>(7));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected string QuoteSchemaName(string normalizedName)
    {
      // The readers' queries insert the result directly into a single-quoted SQL literal.
      return Context.NameConverter.DoubleStringQuote(normalizedName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectReference CreateObjectReference(string namespaceName, string schemaName, DbObjectType type, string description = null)
    {
      return (IDbObjectReference) new DbObjectReference()
      {
        Description = description,
        Name = schemaName,
        Location = GetServerLocation(),
        Type = type,
        Parent = CreateReference(namespaceName, DbObjectType.Database, null)
      };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectReference CreateChildReference(string namespaceName, string schemaName, string tableName, DbObjectType type, string description)
    {
      // Builds a two-level chain: the child named tableName sits under a TableSource named
      // schemaName, which sits under the Database named namespaceName.
      IDbObjectReference parent = CreateObjectReference(namespaceName, schemaName, DbObjectType.TableSource);
      return (IDbObjectReference) new DbObjectReference()
      {
        Description = description,
        Name = tableName,
        Location = GetServerLocation(),
        Parent = parent,
        Type = type
      };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IDbObjectReference CreateDataTypeReference(IDataReader reader, string columnName)
    {
      // Lowercased so that the type-name comparisons below ignore case.
      string typeName = reader.GetString(reader.GetOrdinal(columnName)).ToLowerInvariant();
      IDbObjectReference dbObjectReference = Context.TypeHelper.CreateTypeReference((IList<string>) new List<string>() { typeName }, (IList<string>) null, (IList<string>) new List<string>(), new ReferenceCreator((names, span, type, description) => new DbObjectReference() { Name = typeName, Description = "DataType", Type = type }));
      // The cast assumes the type helper resolved the name to a MySQL data type model. The
      // precision, scale and length below are set on that model.
      MySqlDataTypeModel target = (MySqlDataTypeModel) dbObjectReference.Object;
      if (typeName == "int" || typeName == "intager" || typeName == "bigint" || typeName == "mediumint" || (typeName == "smallint" || typeName == "tinyint") || typeName == "bit")
      {
        int ordinal = reader.GetOrdinal("dtd_identifier");
        // For integer types and bit, precision is the first run of digits in dtd_identifier:
        // int(11) unsigned gives 11. A missing or NULL column, or a plain bigint with no digits,
        // leaves precision unset.
        Match match = Regex.Match(ordinal == -1 || reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal), "\\d{1,}");
        if (match.Success)
          target.Precision = new int?(int.Parse(match.Value));
      }
      else
      {
        int? nullable;
        if (typeName == "time" || typeName == "date" || (typeName == "datetime" || typeName == "timestamp") || typeName == "year")
        {
          // Temporal types take datetime_precision only when the server supports it, and otherwise
          // get no precision. Every other type reads numeric_precision.
          if (SupportsDateTimePrecision())
            nullable = ObjectFinder.ReadValue<int?>(reader, "datetime_precision", new int?());
          else
            nullable = new int?();
        }
        else
          nullable = ObjectFinder.ReadValue<int?>(reader, "numeric_precision", new int?());
        if (nullable.HasValue)
          target.Precision = new int?(nullable.GetValueOrDefault());
      }
      int? nullable1 = ObjectFinder.ReadValue<int?>(reader, "numeric_scale", new int?());
      if (nullable1.HasValue)
        target.Scale = new int?(nullable1.GetValueOrDefault());
      // Length is set only when character_maximum_length exists in the result and is not NULL.
      int ordinal1 = reader.GetOrdinal("character_maximum_length");
      if (ordinal1 != -1 && !reader.IsDBNull(ordinal1))
        target.Length = new int?(reader.GetInt32(ordinal1));
      return dbObjectReference;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void ApplySourceDefinition(SourceObjectModel model, string sourceCode)
    {
      model.DefinitionText = sourceCode;
      // The whole text is stored first. Then each offset span with a positive length is copied
      // into its property: Start 10 and End 25 store the 15 characters from index 10. Empty or
      // reversed spans are skipped.
      foreach (PropertyOffset sourceOffset in Context.SourceHelper.GetSourceOffsets(model.Type, sourceCode))
      {
        int length = sourceOffset.End - sourceOffset.Start;
        if (length > 0)
        {
          string propertySource = sourceCode.Substring(sourceOffset.Start, length);
          model.Properties.SetProperty<string>(sourceOffset.PropertyKey, propertySource);
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected bool IsRoleOrLockedAccount(IDataReader reader)
    {
      // On Maria servers with roles, a row with is_role 'Y' counts as a role.
      if (SupportsRolesForServerTypeOne() && reader.GetChar(reader.GetOrdinal("is_role")) == 'Y')
        return true;
      // On MySql servers with roles, an account counts only when it is locked, its password is
      // expired and its authentication_string is empty. Every other row returns false.
      if (SupportsRolesForServerTypeZero() && reader.GetChar(reader.GetOrdinal("account_locked")) == 'Y' && reader.GetChar(reader.GetOrdinal("password_expired")) == 'Y')
        return string.IsNullOrEmpty(reader.GetString(reader.GetOrdinal("authentication_string")));
      else
        return false;
    }
  }
}
