// Stand-in for the maker's trial resource strings (Devart.SytaTor.TrialRes): the texts of the licence
// test selection form, in plain English.
namespace Devart.SytaTor
{
	public static class TrialRes
	{
		public static string TestSelectioForm_this_Text
		{
			get { return "Select Licence Test"; }
		}

		public static string TestSelectioForm_rbEnt_Text
		{
			get { return "Enterprise"; }
		}

		public static string TestSelectioForm_rbPro_Text
		{
			get { return "Professional"; }
		}

		public static string TestSelectioForm_rbStd_Text
		{
			get { return "Standard"; }
		}

		public static string TestSelectioForm_label1_Text
		{
			get { return "Select the edition to test:"; }
		}
	}
}
