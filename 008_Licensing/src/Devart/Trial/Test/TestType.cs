// Own code (missing from the first commit): Devart.Trial.Test.TestType, the licence scenario that
// TestSelectioForm returns: a new or an expired trial of an edition, or a licence of an edition.
namespace Devart.Trial.Test
{
	public enum TestType
	{
		TrialEnt,
		TrialPro,
		TrialStd,
		TrialEntExpired,
		TrialProExpired,
		TrialStdExpired,
		Enterprise,
		Professional,
		Standard,
	}
}
