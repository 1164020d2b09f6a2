/*
 * Adapts an exception into the shell's IError so it can be listed with other errors under a given
 * category. The constructor stores the exception and builds Description from its message chain.
 * The position members report no location (Line and Column are -1 and Span is empty).
 * EditorFactoryId, ErrorProvider, Location and Moniker are plain settable values that stay at
 * their defaults until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart;
using Devart.SytaTor.Repository;
using Devart.Shell;

namespace Documenter.Html
{
    internal class ShellError : IError
    {
        private string locationField;
        public ShellError(ErrorCategory category, Exception exception)
        {
            Guard.ArgumentNotNull(exception, nameof(exception));
            this.Category = category;
            this.SetException(exception);
            // The exception must be non-null, because both branches read it.
            if (this.GetException().InnerException == null)
            {
                this.Description = this.GetException().Message;
                return;
            }
            StringBuilder stringBuilder = new StringBuilder(this.GetException().Message);
            Exception innerException = this.GetException().InnerException;
            // Appends each inner message on its own line down to the innermost one; for example,
            // "Build failed" wrapping "File locked" gives "Build failed", a newline, then "File
            // locked".
            do
            {
                stringBuilder.AppendLine().Append(innerException.Message);
                innerException = innerException.InnerException;
            }
            while (innerException != null);
            this.Description = stringBuilder.ToString();
        }

        /// <summary>
        /// Backing store for the wrapped exception, set only by the constructor through
        /// SetException.
        /// </summary>
        private Exception field;

        public System.Exception GetException()
        {
            return this.field;
        }

        private void SetException(System.Exception value)
        {
            this.field = value;
        }

        public ErrorCategory Category { get; private set; }

        /// <summary>
        /// This value and Line return -1 to mark that no source position is known.
        /// </summary>
        public int Column
        {
            get
            {
                return -1;
            }
        }

        private string descriptionField;

        public string Description
        {
            get
            {
                return this.descriptionField;
            }

            private set
            {
                this.descriptionField = value;
            }
        }

        private Guid editorFactoryIdField;

        public Guid EditorFactoryId
        {
            get
            {
                return this.editorFactoryIdField;
            }

            set
            {
                this.editorFactoryIdField = value;
            }
        }

        private IErrorProvider errorProviderField;

        public IErrorProvider ErrorProvider
        {
            get
            {
                return this.errorProviderField;
            }

            set
            {
                this.errorProviderField = value;
            }
        }

        public int Line
        {
            get
            {
                return -1;
            }
        }

        public string Location
        {
            get
            {
                return this.locationField;
            }

            set
            {
                this.locationField = value;
            }
        }

        /// <summary>
        /// Reading Markers always throws NotSupportedException, so callers must not enumerate it
        /// for this error type.
        /// </summary>
        public List<ITextMarker> Markers
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        private string monikerField;

        public string Moniker
        {
            get
            {
                return this.monikerField;
            }

            set
            {
                this.monikerField = value;
            }
        }

        public TextSpan Span
        {
            get
            {
                return TextSpan.Empty;
            }
        }
    }
}
