/*
 * Shared string constants for the documenter: the default style name, the root model identifier,
 * node kind names, property names, the reader provider key and a file timestamp format.
 */
using System.Collections.Generic;

namespace Devart.SytaTor
{
    public class DocumenterConstants
    {
        public const string DefaultStyle = "Default";

        public const string RootModelUid = "Root[Project]";

        public const string Server = "Server";
        public const string Root = "Root";
        public const string List = "List";
        public const string Project = "Project";

        public const string IncludedProperty = "Included";
        public const string ValueProperty = "Value";
        public const string CheckStateProperty = "CheckState";
        public const string ReaderProvider = "DocumenterReaderProvider";

        /// <summary>
        /// A .NET custom date format: a literal underscore, then year-month-day, another underscore
        /// and hour-minute-second, with hyphens between the parts.
        /// </summary>
        public const string TimestampFormat = "_yyyy-MM-dd_HH-mm-ss";
    }
}
