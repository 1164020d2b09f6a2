// Own code (missing from the first commit): the RSA key the licence component checks signatures with
// (Licensing.LicenseTable, filled field by field from the key resource or from key XML) and its big
// numbers (Licensing.LicenseBlob). No key is held here: the key comes from the program's resources,
// which the first commit does not have, so nothing can be verified and every check refuses.
using System;
using System.Security.Cryptography;

namespace Licensing
{
	internal sealed class LicenseBlob
	{
		private readonly byte[] value;

		/// <summary>
		/// A big-endian unsigned number.
		/// </summary>
		internal LicenseBlob(byte[] value)
		{
			this.value = value == null ? new byte[0] : (byte[])value.Clone();
		}

		internal byte[] GetBytes()
		{
			return (byte[])value.Clone();
		}

		internal bool IsEmpty
		{
			get { return value.Length == 0; }
		}
	}

	internal sealed class LicenseTable
	{
		private readonly int keySize;

		internal LicenseBlob Modulus;
		internal LicenseBlob Exponent;
		internal LicenseBlob D;
		internal LicenseBlob P;
		internal LicenseBlob Q;
		internal LicenseBlob DP;
		internal LicenseBlob DQ;
		internal LicenseBlob InverseQ;

		internal LicenseTable(int keySize)
		{
			this.keySize = keySize;
		}

		internal int KeySize
		{
			get { return keySize; }
		}

		/// <summary>
		/// Loads the key from RSA key XML (RSAKeyValue). Text that is not key XML throws.
		/// </summary>
		internal void FromXmlString(string xml)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize))
			{
				rsa.FromXmlString(xml);
				RSAParameters parameters = rsa.ExportParameters(false);
				Modulus = new LicenseBlob(parameters.Modulus);
				Exponent = new LicenseBlob(parameters.Exponent);
			}
		}

		/// <summary>
		/// Verifies a PKCS#1 SHA-1 signature of the data with the public part of the key. A missing
		/// key or a bad signature gives false.
		/// </summary>
		internal bool jT3xjTsQTJ(byte[] data, byte[] signature)
		{
			if (data == null || signature == null || Modulus == null || Exponent == null || Modulus.IsEmpty || Exponent.IsEmpty)
			{
				return false;
			}
			RSAParameters parameters = new RSAParameters();
			parameters.Modulus = Modulus.GetBytes();
			parameters.Exponent = Exponent.GetBytes();
			try
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.ImportParameters(parameters);
					return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA1"), signature);
				}
			}
			catch (CryptographicException)
			{
				return false;
			}
		}
	}
}
