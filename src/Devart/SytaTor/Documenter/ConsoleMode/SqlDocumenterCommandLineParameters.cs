namespace Devart.SytaTor.Documenter.ConsoleMode
{
  /// <summary>
  /// Parameters specific for sytaTor Documenter functionality.
  /// </summary>
	public class SqlDocumenterCommandLineParameters : DocumenterCommandLineParameters
	{
    #region Specific parameters
		
    /// <summary>
    /// Allows to view permissions for the database objects, such as tables.
    /// </summary>
    public bool Permissions { get; set; }

    #endregion
	}

}
