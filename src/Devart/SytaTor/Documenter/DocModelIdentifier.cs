/*
 * Identifies a documentation object by its type and name, with value equality so it can be used as
 * a dictionary or set key.
 */
using System;

namespace Devart.SytaTor.Documenter
{
    [System.Diagnostics.DebuggerDisplay("{ObjectType}: {Name}")]
    public class DocModelIdentifier
    {
        public string ObjectType;
		public string Name;


        /// <summary>
        /// Names and types are compared ordinally, so the comparison is case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            var modelIdentifier = obj as DocModelIdentifier;
            if (modelIdentifier != null)
            {
                return (string.Equals(ObjectType, modelIdentifier.ObjectType)
                    && string.Equals(Name, modelIdentifier.Name));
            }
            return false;
        }

        /// <summary>
        /// Equal identifiers give equal hashes. Because the fields are public and mutable, an
        /// instance must not be changed while it is used as a key.
        /// </summary>
        public override int GetHashCode()
        {
            return (ObjectType + Name).GetHashCode();
        }

		public override string ToString()
		{
			return Name;
		}
    }
}
