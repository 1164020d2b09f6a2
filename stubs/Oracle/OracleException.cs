// Stand-in for Devart.Data.Oracle.OracleException (Devart's ADO.NET provider for Oracle): raised by
// the catalog stand-in for a missing or unreadable catalog file, or for a catalog entry that holds an
// "error" (for example "ORA-00942: table or view does not exist"). It is a DbException, which the
// readers catch.
using System.Data.Common;

namespace Devart.Data.Oracle
{
  public class OracleException : DbException
  {
    private readonly int code;

    public OracleException(int code, string message) : base(message)
    {
      this.code = code;
    }

    /// <summary>The ORA- number, 0 when there is none.</summary>
    public int Code
    {
      get { return code; }
    }

    public override int ErrorCode
    {
      get { return code; }
    }
  }
}
