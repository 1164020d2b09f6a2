/*
 * Gathers the source text of procedures, functions, object types or packages, which arrives as
 * several rows per object. Consecutive rows for the same model are appended to one buffer. The
 * buffer is written to the model's cached Description when the model changes, and once more in
 * AfterFetch. The code also stores whether any row looked wrapped, as the Encrypted property.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjects.Oracle;

namespace App.Oracle.Metadata
{
	internal class SourceTextReader : CollectionReaderBase
	{
		private IDbObjectModel currentObject;
		private bool currentObjectIsWrapped;
		private readonly StringBuilder source = new StringBuilder();
		/// <summary>
		/// Matches the word "wrapped" preceded by a space and followed by a space, CR or LF,
		/// ignoring case.
		/// </summary>
		private readonly Regex wraped = new Regex(" wrapped[ \r\n]", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		public SourceTextReader(DbObjectType type)
			: base(type, GetName(type))
		{
		}

		private static string GetName(DbObjectType type)
		{
			if (type == DbObjectType.Procedure)
				return "Procedure Source Text";
			if (type == DbObjectType.Function)
				return "Function Source Text";
			if (type == DbObjectType.ObjectType)
				return "ObjectType Source Text";
			if (type == DbObjectType.Package)
				return "Package Source Text";

			// Only the four listed types have a name; any other type throws when the reader is
			// constructed.
			throw new ArgumentOutOfRangeException(nameof(type));
		}

		public override string GetQuery(string objectName)
		{
			return BuildQuery(Name, objectName);
		}

		public override void Read(IDataReader dr)
		{
			string name = dr.GetString(dr.GetOrdinal("NAME"));
			IDbObjectModel objectModel = FindModel(name);

			// Rows for one object must come together, because a change of model flushes the
			// buffer. A later run of rows for the same object would be flushed on its own.
			if (!ReferenceEquals(currentObject, objectModel))
			{
				FlushCurrentObject();
				currentObject = objectModel;
			}

			// Rows whose name matches no model are dropped, since currentObject is then null.
			if (currentObject != null)
			{
				string objText = dr.GetString(dr.GetOrdinal("TEXT"));
				// Once any row matches, the flag stays true for the rest of that object.
				currentObjectIsWrapped = currentObjectIsWrapped || wraped.IsMatch(objText);
				source.Append(OracleSourceObjectUtils.NormalizeSources(objText));
			}
		}		

		public override void AfterFetch()
		{
			base.AfterFetch();

			// Without this flush the last object's text would stay in the buffer and never reach
			// its model.
			FlushCurrentObject();
		}

		private void FlushCurrentObject()
		{
			if (currentObject is null)
				return;

			currentObject.SetCachedString(DbObjectModelPropertyID.Description, source.ToString(), Cache);
			currentObject.Properties.SetProperty(ObjectModelPropertyID.Encrypted, currentObjectIsWrapped);

			// Resetting both fields keeps one object's text and flag from carrying into the next
			// object.
			source.Clear();
			currentObjectIsWrapped = false;
		}
	}
}
