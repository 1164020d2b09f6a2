using System;
using System.Collections.Generic;
using System.Globalization;

using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.ConsoleMode;
using Devart.SytaTor.Documenter.Model;
using Devart.SytaTor.Documenter.ModelBuilder;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace SqlDocumenterCommandLine
{
  /// <summary>
  /// Represents SQL Server-specific functionality for the <see cref="CommandLineProvider"/> class specific for documenter functionality.
  /// </summary>
  [CommandLineProvider("document", Feature = "DocumenterCmd")]
  internal class SqlDocumenterCommandLineProvider : CommandLineProvider
	{
    /// <summary>
    /// Permissions are documented unless the command line turns them off.
    /// </summary>
    private bool _permissions = true;

    #region Constructors
		
    /// <summary>
    /// Initializes a new instance of the <see cref="SqlDocumenterCommandLineProvider"/> class.
    /// </summary>
    public SqlDocumenterCommandLineProvider()
      : base(Constants.SqlProviderId)
    {

    }

    #endregion


    #region ICommandLineProvider Members

    /// <summary>
    /// Returns a dictionary of options that are valid for this provider with the option names used as keys and their descriptions as values.
    /// </summary>
    /// <param name="commandText">The command for which to return options.</param>
    /// <param name="outputFormat">The output format.</param>
    /// <returns></returns>
    public override IDictionary<string, string> GetOptionsDescription(string commandText, CommandLineOutputFormatType outputFormat)
    {
      IDictionary<string, string> result = base.GetOptionsDescription(commandText, outputFormat);

      // Add throws if the base already lists "permissions", so the key must stay unique.
      result.Add("permissions", SqlDocumenterSR.PermissionsCommandLineParameterDescription);

      return result;
    }
    
    /// <summary>
    /// Enables a console mode handler to read and validate command line options. 
    /// Called by the infrastructure to let the console-mode provider read and validate additional options.
    /// </summary>
    /// <param name="commandText">The command text.</param>
    /// <param name="option">The option.</param>
    /// <exception cref="CommandLineUsageException" />
    public override void ReadOption(string commandText, ICommandLineOption option)
    {
      // The option name is lowered before the comparison, so "Permissions" and "PERMISSIONS" both
      // match.
      if (String.Compare(option.Name.ToLowerInvariant(), "permissions", StringComparison.InvariantCulture) == 0)
      {
        bool? valueToBool = BaseCommandLineProvider.ConvertToBool(option.Value);
        // A value that ConvertToBool cannot read is reported with the unknown-switch message, and
        // the default is left unchanged.
        if (valueToBool == null)
        {
          throw new CommandLineUsageException(String.Format(CultureInfo.CurrentCulture, Devart.Shell.ErrorsRes.CmdLineUnknownSwitch, option.Name));
        }

        _permissions = valueToBool.Value;

      }
      else
      {
        // Any option other than "permissions" is passed to the base provider for reading and
        // validation.
        base.ReadOption(commandText, option);
      }

    }

    #endregion

    
    #region Methods

    protected override void InitializeOptions(GenerationOptions options, GenerationModel model, DocModel[] docModels)
    {
      // The base options are set first, so the permissions choice applied next overrides whatever
      // include state the base gave that member.
      base.InitializeOptions(options, model, docModels);

      foreach (DocModel docModel in docModels)
      {
        // Applies the switch to every "Permissions" member in the whole tree of each root model,
        // not only to the roots.
        SetIncludableRecurcive(docModel, "Permissions", _permissions);
      }
    }
 
    #endregion
	}
 
}
