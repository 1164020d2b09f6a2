/*
 * Documenter error type. The DatabaseName property is set only by the three-argument constructor;
 * every other constructor leaves it null.
 */
using Devart.Shell;
using System;

namespace Devart.SytaTor.Documenter
{
    [Serializable]
    public class DocumenterException : MessageException
    {
        public DocumenterException()
        {
        }

        public string DatabaseName
        {
            get;
            private set;
        }

        public DocumenterException(string message, Exception inner, string database)
            : base(message, inner)
        {
            DatabaseName = database;
        }

        public DocumenterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Only the message of e is kept; e is not attached as the inner exception.
        /// </summary>
        public DocumenterException(Exception e)
            : base(e.Message)
        {
        }

        public DocumenterException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
