/*
 * Oracle documenter module with a fixed GUID under the Documenter feature. It passes the Oracle
 * provider id to its base class and adds nothing to Attach.
 */
using System.Runtime.InteropServices;
using Devart.SytaTor;
using Devart.SytaTor.Documenter.NetUI;
using Devart.Shell;

namespace Devart.SytaTor.Documenter.Oracle {

[Module("5AD2EC45-9118-49FC-9875-FF30E4EF8004", false, Feature = "Documenter"), Guid("5AD2EC45-9118-49FC-9875-FF30E4EF8004")]
public class Module : DocumenterModule {

	public Module() : base(Constants.OracleProviderId) {
	}

	public override void Attach() {
		base.Attach();
	}

}

}
