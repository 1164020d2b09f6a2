// Stand-in for the maker's Studio shell UI basics: view-model base and commands
// (Devart.Shell.Common) and the number editor dialog (Devart.Shell.Controls.CustomValueEditor;
// the other controls of that namespace are in stubs/DevExpress).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Devart.Shell.Common
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// A UI command (System.Windows.Input.ICommand) that can always run unless overridden.
	/// </summary>
	public abstract class CommandBase : System.Windows.Input.ICommand
	{
		public event EventHandler CanExecuteChanged;

		public virtual bool CanExecute(object parameter)
		{
			return true;
		}

		public virtual void Execute(object parameter)
		{
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A UI command made of an action and an optional check.
	/// </summary>
	public class RelayCommand : CommandBase
	{
		private readonly Action execute;
		private readonly Func<bool> canExecute;

		public RelayCommand(Action execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
			this.canExecute = canExecute;
		}

		public override bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute();
		}

		public override void Execute(object parameter)
		{
			if (CanExecute(parameter))
			{
				execute();
			}
		}
	}
}

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Asks for a whole number; Result is the number entered.
	/// </summary>
	public class CustomValueEditor : Form
	{
		private readonly NumericUpDown input;

		public CustomValueEditor(object value, string caption)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(300, 90);
			var label = new Label { Text = caption, Location = new Point(12, 12), AutoSize = true };
			input = new NumericUpDown { Location = new Point(12, 34), Width = 276, Maximum = int.MaxValue, Minimum = 0 };
			int number;
			if (value != null && int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				input.Value = Math.Max(0, number);
			}
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 60) };
			var cancel = new Button { Text = GlossaryRes.CancelButton, DialogResult = DialogResult.Cancel, Location = new Point(213, 60) };
			Controls.AddRange(new Control[] { label, input, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public bool AllowZeroValue
		{
			get { return input.Minimum == 0; }
			set { input.Minimum = value ? 0 : 1; }
		}

		public int Result
		{
			get { return (int)input.Value; }
		}
	}
}
