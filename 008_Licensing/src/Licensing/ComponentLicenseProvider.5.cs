/*
 * Checks a license blob against key parameters loaded once from an encrypted embedded resource and
 * cached in Store. On the first call, while Store is null, it reads the whole resource, decrypts
 * it with a CBC symmetric transform, and parses consecutive segments into a LicenseTable through
 * ReadSegment. It then splits the input into a length-prefixed first part and the remaining bytes,
 * and passes both with Store to VerifySignature. Any exception outside the loading step makes the
 * result false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        internal partial class LicenseCacheEntry
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool Validate(byte[] e)
            {
                bool result;
                try
                {
                    // Load failures are swallowed here, so control still reaches the input parsing
                    // below. If the failure happens after Store is assigned, Store stays partly
                    // filled and later calls skip the reload because it is no longer null.
                    try
                    {
                        if (Store == null)
                        {
                            BinaryReader binaryReader = new BinaryReader(Type.GetTypeFromHandle(Metadata.MetadataResolver.GetTypeHandle(33554623)).Assembly.GetManifestResourceStream(Helpers.CryptoResources.GetString(6606)));
                            binaryReader.BaseStream.Position = 0L;
                            byte[] array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                            byte[] array3 = new byte[]
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                            };
                            byte[] array4 = new byte[]
                            {
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                            };
                            SymmetricAlgorithm symmetricAlgorithm = Helpers.CryptoResources.CreateSymmetricAlgorithm();
                            symmetricAlgorithm.Mode = CipherMode.CBC;
                            ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(array3, array4);
                            MemoryStream memoryStream = new MemoryStream();
                            CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
                            cryptoStream.Write(array, 0, array.Length);
                            // FlushFinalBlock processes the last block and strips padding; without
                            // it the final plaintext bytes would be missing from memoryStream.
                            cryptoStream.FlushFinalBlock();
                            byte[] array5 = memoryStream.ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            binaryReader.Close();
                            Store = new LicenseTable(1024);
                            // o is a shared cursor that each ReadSegment call advances past the
                            // segment it returns.
                            int o = 0;
                            Store.Modulus = new LicenseBlob(ReadSegment(ref o, array5));
                            Store.Exponent = new LicenseBlob(ReadSegment(ref o, array5));
                            // The private parts are read only if at least two bytes remain after
                            // Modulus and Exponent. For example, with 300 decrypted bytes and o at
                            // 299, the check 299 < 299 fails and only the public parts are set.
                            if (o < array5.Length - 1)
                            {
                                Store.D = new LicenseBlob(ReadSegment(ref o, array5));
                                Store.P = new LicenseBlob(ReadSegment(ref o, array5));
                                Store.Q = new LicenseBlob(ReadSegment(ref o, array5));
                                Store.DP = new LicenseBlob(ReadSegment(ref o, array5));
                                Store.DQ = new LicenseBlob(ReadSegment(ref o, array5));
                                Store.InverseQ = new LicenseBlob(ReadSegment(ref o, array5));
                            }
                        }
                    }
                    catch
                    {
                    }
                    if (e == null)
                    {
                        result = false;
                    }
                    else
                    {
                        MemoryStream input = new MemoryStream(e);
                        BinaryReader binaryReader2 = new BinaryReader(input);
                        input.Position = 0L;
                        // The first four bytes are a little-endian Int32 giving the length of key.
                        // For a 140-byte e starting with 128, key is bytes 4 to 131 and enc gets
                        // 140 - 4 - 128 = 8 bytes.
                        byte[] key = binaryReader2.ReadBytes(binaryReader2.ReadInt32());
                        byte[] enc = binaryReader2.ReadBytes((int)(input.Length - 4L - (long)key.Length));
                        binaryReader2.Close();
                        result = VerifySignature(Store, enc, key);
                    }
                }
                catch
                {
                    // A negative or oversized length prefix, a short input, or any failure in
                    // VerifySignature ends here as false.
                    result = false;
                }
                return result;
            }
        }
    }
}
