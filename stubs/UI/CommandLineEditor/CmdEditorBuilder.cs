// Stand-in for the maker's command-line settings editor framework
// (Devart.SytaTor.UI.CommadLineSettingsEditor): the builder that a command's editor derives from.
// It makes the model, asks the derived class for the attributes (options) in display order and,
// per attribute, for its name, value editor, starting state and dependency.
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
	/// <summary>
	/// Says whether an attribute may be switched on, from the state of the others: every attribute
	/// named here must be switched on.
	/// </summary>
	public class AttributeDependebcyCheker
	{
		private readonly string[] requiredAttributeKeys;

		public AttributeDependebcyCheker(params string[] requiredAttributeKeys)
		{
			this.requiredAttributeKeys = requiredAttributeKeys ?? new string[0];
		}

		public virtual bool IsSatisfied(CmdEditorBuilderModel model)
		{
			foreach (string key in requiredAttributeKeys)
			{
				bool enabled;
				if (!model.AttributesToEnabledStatus.TryGetValue(key, out enabled) || !enabled)
				{
					return false;
				}
			}
			return true;
		}
	}

	public abstract class CmdEditorBuilder
	{
		private IList<CmdAttributeViewModel> attributes;

		protected CmdEditorBuilder(IIocContainer container, BaseCommandLineParameters parameters)
		{
			Guard.ArgumentNotNull(parameters, nameof(parameters));
			Container = container;
			InitializeModel(parameters);
			if (Model == null)
			{
				throw new InvalidOperationException("InitializeModel did not set the Model.");
			}
		}

		public IIocContainer Container { get; }

		public CmdEditorBuilderModel Model { get; protected set; }

		/// <summary>
		/// The command (the first word of the command text), e.g. "document".
		/// </summary>
		public abstract string MainAttributeName { get; }

		/// <summary>
		/// The attributes in display order (built on first use).
		/// </summary>
		public IList<CmdAttributeViewModel> Attributes
		{
			get { return attributes ?? BuildAttributes(); }
		}

		/// <summary>
		/// Builds the attributes again from the parameters as they are now, so a builder that is
		/// shown again (the container may hand out one builder and one parameters object each
		/// time) starts from the current values.
		/// </summary>
		public IList<CmdAttributeViewModel> BuildAttributes()
		{
			Model.AttributesToEnabledStatus.Clear();
			attributes = BuildAttributesViewModel() ?? new List<CmdAttributeViewModel>();
			return attributes;
		}

		/// <summary>
		/// The command text of the switched-on attributes.
		/// </summary>
		public string GetCmdText()
		{
			return Model.GetCmdText();
		}

		/// <summary>
		/// The attributes of the command, in display order, each made by GetAttributeViewModel.
		/// </summary>
		protected abstract IList<CmdAttributeViewModel> BuildAttributesViewModel();

		/// <summary>
		/// Makes the model; the default holds the parameters as they are.
		/// </summary>
		protected virtual void InitializeModel(BaseCommandLineParameters parameters)
		{
			Model = new CmdEditorBuilderModel(Container, parameters);
		}

		/// <summary>
		/// Makes one attribute: its name, value editor and dependency come from the hooks below;
		/// it starts switched on when required or when GetAttributeEnabledStatus says so.
		/// </summary>
		/// <param name="attributeKey">The option name on the command line.</param>
		/// <param name="parent">An attribute this one belongs to (it can be switched on only while
		/// the parent is on), or null.</param>
		/// <param name="isRequired">Always switched on.</param>
		/// <param name="isVisible">Shown in the editor.</param>
		protected CmdAttributeViewModel GetAttributeViewModel(string attributeKey, CmdAttributeViewModel parent, bool isRequired, bool isVisible)
		{
			CmdAttributeValueViewModel value = GetAttributeValueViewModel(attributeKey);
			if (value != null && GetAttributeInputState(attributeKey))
			{
				value.IsReadOnly = true;
			}
			var attribute = new CmdAttributeViewModel(Model, attributeKey, GetAttributeName(attributeKey), value, parent,
				isRequired, isVisible, GetAttributeDependencyCheker(attributeKey));
			attribute.IsEnabled = isRequired || GetAttributeEnabledStatus(attributeKey);
			return attribute;
		}

		/// <summary>
		/// The name shown for the attribute; by default the option name itself, or a plain name
		/// for the connection options.
		/// </summary>
		protected virtual string GetAttributeName(string attributeKey)
		{
			switch (attributeKey)
			{
				case "connection":
					return "Connection";
				case "password":
					return "Password";
				case "outputfile":
					return "Output file";
			}
			return attributeKey;
		}

		/// <summary>
		/// The value editor of the attribute, or null for a switch without a value.
		/// </summary>
		protected virtual CmdAttributeValueViewModel GetAttributeValueViewModel(string attributeKey)
		{
			switch (attributeKey)
			{
				case "connection":
					return new CmdAttributeDialogValueViewModel(Model, new ConnectionAttributeDialogValueConverter());
				case "password":
					return new CmdAttributeValueViewModel(Model, new PasswordAttributeValueConverter());
			}
			return null;
		}

		/// <summary>
		/// Whether the attribute starts switched on; by default when the parameters hold a value
		/// for the connection options.
		/// </summary>
		protected virtual bool GetAttributeEnabledStatus(string attributeKey)
		{
			var connectable = Model.Parameters as ConnectableCommandLineParameters;
			switch (attributeKey)
			{
				case "connection":
					return connectable != null && connectable.Connection != null;
				case "password":
					return connectable != null && !string.IsNullOrEmpty(connectable.Password);
				case "outputfile":
					return !string.IsNullOrEmpty(Model.Parameters.OutputFile);
			}
			return false;
		}

		/// <summary>
		/// True when the value may not be typed (only picked in the dialog or the list).
		/// </summary>
		protected virtual bool GetAttributeInputState(string attributeKey)
		{
			return false;
		}

		/// <summary>
		/// What the attribute depends on, or null.
		/// </summary>
		protected virtual AttributeDependebcyCheker GetAttributeDependencyCheker(string attributeKey)
		{
			return null;
		}
	}
}
