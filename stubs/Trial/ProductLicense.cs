// Stand-in for the maker's trial and licence framework (Devart.SytaTor.Trial.ProductLicense): the
// process-wide licence state that the product-info classes (ILicenseInfo) pass through. This stand-in
// holds no licence store and makes no key: the product stays unlicensed, and it computes no trial, so
// it reports no evaluation days. Its Edition is the runtime the product runs in (the values the product
// info classes accept: VS, SSMS, VSC, Shell, NET); products run here stand-alone, in the Studio shell.
using System;
using Devart.Shell;

namespace Devart.SytaTor.Trial
{
	public static class ProductLicense
	{
		private static readonly object sync = new object();
		private static IProductInfo product;
		private static bool licensed;
		private const string StandAloneRuntime = "Shell";
		private static string edition = StandAloneRuntime;
		private static string hardwareId = string.Empty;

		/// <summary>
		/// The product the last ValidateLicense call was made for (null before the first call).
		/// </summary>
		public static IProductInfo Product
		{
			get { lock (sync) { return product; } }
		}

		public static string HardwareId
		{
			get { lock (sync) { return hardwareId; } }
		}

		/// <summary>
		/// No trial runs here, so the current evaluation day, the days left and the trial length are 0.
		/// </summary>
		public static int EvaluationCurrent
		{
			get { return 0; }
		}

		public static int EvaluationDaysLeft
		{
			get { return 0; }
		}

		public static int EvaluationDays
		{
			get { return 0; }
		}

		public static bool EvaluationEnabled
		{
			get { return false; }
		}

		/// <summary>
		/// An unlicensed product has no evaluation left.
		/// </summary>
		public static bool EvaluationExpired
		{
			get { return !Licensed; }
		}

		/// <summary>
		/// No licence owner exists without a licence.
		/// </summary>
		public static ILicenseOwner Owner
		{
			get { return null; }
		}

		public static bool Licensed
		{
			get { lock (sync) { return licensed; } }
		}

		public static string Edition
		{
			get { lock (sync) { return edition; } }
		}

		/// <summary>
		/// Validates the licence of a product. There is no licence store behind this stand-in, so the
		/// result is always unlicensed.
		/// </summary>
		public static void ValidateLicense(IProductInfo info, bool checkLicense)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			lock (sync)
			{
				product = info;
				if (!checkLicense)
				{
					return;
				}
				licensed = false;
				edition = StandAloneRuntime;
			}
		}
	}
}
