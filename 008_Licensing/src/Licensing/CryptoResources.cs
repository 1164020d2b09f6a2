// Own code (missing from the first commit): the licence component's lookup and crypto helpers
// (Helpers.CryptoResources; 009 calls the same class StringTable). Its strings are hidden strings looked
// up by number; they are not decoded here: each lookup gives a placeholder key made of the number
// ("#" + id), which keeps distinct ids distinct and carries no real text.
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace Helpers
{
	internal static class CryptoResources
	{
		/// <summary>
		/// The hidden string with this id: only its placeholder key.
		/// </summary>
		internal static string GetString(int id)
		{
			return "#" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The same lookup under its other name (.4.cs, the SOAP client, LicenseCacheEntry).
		/// </summary>
		internal static string buy(int id)
		{
			return GetString(id);
		}

		/// <summary>
		/// The record and reply cipher: a block cipher that takes the 32-byte key and 16-byte IV the
		/// callers pass (AES).
		/// </summary>
		internal static SymmetricAlgorithm CreateCipher()
		{
			return Aes.Create();
		}

		internal static SymmetricAlgorithm CreateSymmetricAlgorithm()
		{
			return CreateCipher();
		}

		internal static SymmetricAlgorithm buv()
		{
			return CreateCipher();
		}

		/// <summary>
		/// The hash the machine codes are cut from. Callers read up to byte 15, so it has 16 bytes
		/// (MD5).
		/// </summary>
		internal static byte[] ComputeHash(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
			{
				return md5.ComputeHash(data);
			}
		}

		internal static byte[] buw(byte[] data)
		{
			return ComputeHash(data);
		}

		/// <summary>
		/// The file an assembly was loaded from (empty for one loaded from bytes).
		/// </summary>
		internal static string GetAssemblyPath(Assembly assembly)
		{
			if (assembly == null)
			{
				return string.Empty;
			}
			try
			{
				return assembly.Location ?? string.Empty;
			}
			catch (NotSupportedException)
			{
				return string.Empty;
			}
		}
	}
}
