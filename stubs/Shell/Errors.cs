// Stand-in for the maker's Studio shell error list (Devart.Shell): errors that documents report,
// their providers and text positions, and the error list service with its tool window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Devart.Shell
{
	public enum ErrorCategory
	{
		Error,
		Warning,
		Message,
	}

	/// <summary>
	/// A span of text by line and column (0-based); Empty is no span.
	/// </summary>
	public struct TextSpan : IEquatable<TextSpan>
	{
		public static readonly TextSpan Empty = new TextSpan(-1, -1, -1, -1);

		public TextSpan(int startLine, int startColumn, int endLine, int endColumn)
		{
			StartLine = startLine;
			StartColumn = startColumn;
			EndLine = endLine;
			EndColumn = endColumn;
		}

		public int StartLine { get; }

		public int StartColumn { get; }

		public int EndLine { get; }

		public int EndColumn { get; }

		public bool IsEmpty
		{
			get { return Equals(Empty); }
		}

		public bool Equals(TextSpan other)
		{
			return StartLine == other.StartLine && StartColumn == other.StartColumn && EndLine == other.EndLine && EndColumn == other.EndColumn;
		}

		public override bool Equals(object obj)
		{
			return obj is TextSpan && Equals((TextSpan)obj);
		}

		public override int GetHashCode()
		{
			return (StartLine * 397) ^ (StartColumn * 31) ^ (EndLine * 17) ^ EndColumn;
		}

		public override string ToString()
		{
			return IsEmpty ? "(empty)" : string.Format("({0},{1})-({2},{3})", StartLine, StartColumn, EndLine, EndColumn);
		}
	}

	/// <summary>
	/// A mark an error puts on a document's text.
	/// </summary>
	public interface ITextMarker
	{
		TextSpan Span { get; }
	}

	public interface IError
	{
		ErrorCategory Category { get; }

		string Description { get; }

		int Line { get; }

		int Column { get; }

		string Location { get; }

		string Moniker { get; }

		Guid EditorFactoryId { get; }

		IErrorProvider ErrorProvider { get; }

		TextSpan Span { get; }

		List<ITextMarker> Markers { get; }
	}

	public interface IErrorProvider
	{
		IError AddError(ErrorCategory category, string description, string help, object tag);

		bool CanNavigate(IError error);

		void NavigateToError(IError error);

		void OnRemoveError(IError error);
	}

	public interface IErrorListService
	{
		IList<IError> Errors { get; }

		/// <summary>
		/// The error list tool window, when the shell has one.
		/// </summary>
		IToolWindow Window { get; }

		event EventHandler ErrorsChanged;

		void Add(IError error);

		void RemoveErrors(string moniker);

		void RemoveErrors(Predicate<IError> match);
	}

	/// <summary>
	/// Keeps the errors; the error list window shows them. Removing an error tells its provider.
	/// </summary>
	public class ErrorListService : IErrorListService
	{
		private readonly List<IError> errors = new List<IError>();

		public IList<IError> Errors
		{
			get
			{
				lock (errors)
				{
					return errors.ToArray();
				}
			}
		}

		public IToolWindow Window
		{
			get { return ServiceManager.Windows?.FindToolWindow(ShellToolWindows.ErrorList); }
		}

		public event EventHandler ErrorsChanged;

		public void Add(IError error)
		{
			if (error == null)
			{
				return;
			}
			lock (errors)
			{
				errors.Add(error);
			}
			Tracer.WriteErrorLine("{0}: {1}", error.Category, error.Description);
			OnChanged();
		}

		public void RemoveErrors(string moniker)
		{
			RemoveErrors(e => string.Equals(e.Moniker, moniker, StringComparison.OrdinalIgnoreCase));
		}

		public void RemoveErrors(Predicate<IError> match)
		{
			List<IError> removed;
			lock (errors)
			{
				removed = errors.Where(e => match(e)).ToList();
				errors.RemoveAll(match);
			}
			foreach (IError error in removed)
			{
				error.ErrorProvider?.OnRemoveError(error);
			}
			if (removed.Count > 0)
			{
				OnChanged();
			}
		}

		private void OnChanged()
		{
			EventHandler handler = ErrorsChanged;
			if (handler == null)
			{
				return;
			}
			if (ServiceManager.SyncInvoke != null && ServiceManager.SyncInvoke.InvokeRequired)
			{
				ServiceManager.SyncInvoke.BeginInvoke(handler, new object[] { this, EventArgs.Empty });
			}
			else
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// The error list window: category, description and location of each error; a double click
	/// goes to the error when its provider can.
	/// </summary>
	internal sealed class ErrorListControl : ListView
	{
		private readonly IErrorListService service;

		public ErrorListControl(IErrorListService service)
		{
			this.service = service;
			View = View.Details;
			FullRowSelect = true;
			Dock = DockStyle.Fill;
			Columns.Add("Category", 80);
			Columns.Add("Description", 500);
			Columns.Add("Location", 200);
			service.ErrorsChanged += OnErrorsChanged;
			Fill();
		}

		private void OnErrorsChanged(object sender, EventArgs e)
		{
			if (!IsDisposed)
			{
				Fill();
			}
		}

		private void Fill()
		{
			BeginUpdate();
			Items.Clear();
			foreach (IError error in service.Errors)
			{
				var item = new ListViewItem(new[] { error.Category.ToString(), error.Description ?? string.Empty, error.Location ?? error.Moniker ?? string.Empty }) { Tag = error };
				Items.Add(item);
			}
			EndUpdate();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			var error = SelectedItems.Count > 0 ? SelectedItems[0].Tag as IError : null;
			if (error?.ErrorProvider != null && error.ErrorProvider.CanNavigate(error))
			{
				error.ErrorProvider.NavigateToError(error);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				service.ErrorsChanged -= OnErrorsChanged;
			}
			base.Dispose(disposing);
		}
	}
}
