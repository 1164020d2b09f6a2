using System;
using System.ComponentModel;
using Xunit;

namespace Documenter.Tests
{
	public class LicensingTests
	{
		[Fact]
		public void StartupCheckRefusesWithoutALicence()
		{
			// No licence is available in the test run, so Validate throws, and the provider still
			// reports itself as unlicensed afterwards.
			var refusal = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(Devart.SytaTor.Studio.Startup)));
			Assert.Contains("refused", refusal.Message);
			Assert.False(Licensing.ComponentLicenseProvider.IsLicensed);
		}

		[Fact]
		public void StoredLicenceThatIsNotSignedIsRefused()
		{
			// Twelve arbitrary bytes in Base64, the form a saved key is read in, which carry no
			// signature.
			var context = new SavedKeyContext(Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }));
			// With allowExceptions false, a refused licence gives null rather than an exception;
			// the reason is read from LastRefusal.
			License license = new Licensing.ComponentLicenseProvider().GetLicense(context, typeof(Devart.SytaTor.Studio.Startup), null, false);
			Assert.Null(license);
			Assert.Contains("not signed", Licensing.ComponentLicenseProvider.LastRefusal);
		}

		/// <summary>
		/// Returns the same saved key for any type and assembly the provider asks about.
		/// </summary>
		private sealed class SavedKeyContext : LicenseContext
		{
			private readonly string key;

			public SavedKeyContext(string key)
			{
				this.key = key;
			}

			public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly)
			{
				return key;
			}
		}
	}
}
