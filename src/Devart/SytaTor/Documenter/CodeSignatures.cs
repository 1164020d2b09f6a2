/*
 * Describes code types as plain string lists and turns a whole CodeSignatures graph into XML text
 * and back with XmlSerializer. ToString and FromString are inverses, so a round trip rebuilds
 * equal lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Devart.SytaTor.Documenter
{
    [Serializable]
    public class TypeSignature
    {
        /// <summary>
        /// All four lists start empty rather than null, so callers can add to them directly.
        /// </summary>
        public TypeSignature()
        {
            InheritInterfaces = new List<string>();
            InheritObjects = new List<string>();
            Methods = new List<string>();
            Properties = new List<string>();
        }

        public string TypeName { get; set; }

        public string Name { get; set; }

        public List<string> InheritInterfaces { get; set; }

        public List<string> InheritObjects { get; set; }

        public List<string> Methods { get; set; }

        public List<string> Properties { get; set; }
    }

    [Serializable]
    public class CodeSignatures
    {
        /// <summary>
        /// ExceptionMessages is not set here, so it stays null until it is assigned or filled by
        /// deserialization.
        /// </summary>
        public CodeSignatures()
        {
            ReferenceAssemblies = new List<string>();
            TypeSignatureList = new List<TypeSignature>();
        }

        public List<string> ReferenceAssemblies { get; set; }

        public List<TypeSignature> TypeSignatureList { get; set; }
        public List<string> ExceptionMessages { get; set; }

        public override string ToString()
        {
            // XmlSerializer needs the public parameterless constructors and public get/set
            // properties these classes declare.
            var xmlSerializer = new XmlSerializer(typeof(CodeSignatures));
            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Expects XML in the form that ToString writes; malformed text makes Deserialize throw.
        /// </summary>
        public static CodeSignatures FromString(string code)
        {
            var xmlSerializer = new XmlSerializer(typeof(CodeSignatures));
            using (StringReader textWriter = new StringReader(code))
            {
                return (CodeSignatures)xmlSerializer.Deserialize(textWriter);
            }
        }
    }
}
