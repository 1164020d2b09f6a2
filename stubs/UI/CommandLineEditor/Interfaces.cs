// Stand-in for the maker's command-line settings editor framework
// (Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces): the converters that move one attribute
// (command-line option) value between the editor and the command's parameters.
using System.Collections.ObjectModel;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces
{
	/// <summary>
	/// Reads an attribute's value from the model's parameters and writes an edited value back.
	/// </summary>
	public interface IAttributeValueConverter
	{
		object GetValueFromModel(CmdEditorBuilderModel model);

		void SetValueToModel(CmdEditorBuilderModel model, object value);
	}

	/// <summary>
	/// A value picked in a dialog (a file, a folder, a connection).
	/// </summary>
	public interface IAttributeDialogValueConverter : IAttributeValueConverter
	{
		/// <summary>
		/// Shows the dialog; true with the picked value, false when it was cancelled.
		/// </summary>
		bool GetDialogValue(out object newValue, CmdEditorBuilderModel model);
	}

	/// <summary>
	/// A value picked from a list; each item's Key is the value written to the model.
	/// </summary>
	public interface IAttributeEnumerableValueConverter : IAttributeValueConverter
	{
		ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model);
	}
}
