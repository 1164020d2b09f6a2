/*
 * Derives a machine fingerprint and a formatted license code by reading hardware identifiers
 * through WMI and network interfaces, encrypting text with a fixed key and IV, and reducing the
 * Base64 output to a short grouped string. ComputeFingerprint and BuildCode share that pipeline
 * and write the static Fingerprint and ActiveKey. BuildCode(true) runs ComputeFingerprint first.
 * Each hardware reader caches its result in a static field behind a flag that is set even when the
 * read fails, so later calls return the cached value without retrying. File helpers read and write
 * whole files, either through Win32 handle calls or through FileStream.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

#endregion Imports

namespace Licensing
{
    internal partial class ComponentLicenseProvider : LicenseProvider
    {
        #region Internal methods

        /// <summary>
        /// Because the key and IV are fixed, the same input always gives the same Base64 output;
        /// the fingerprint and code comparisons depend on that. The key and IV lengths must be ones
        /// the algorithm from buv accepts, or CreateEncryptor throws. Input is encoded as UTF-16LE,
        /// so each character contributes two plaintext bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string EncryptToBase64(string source)
        {
            byte[] sourceSalt = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_32_BYTES_LONG___");
            byte[] saltBytes = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
            byte[] key = sourceSalt;
            byte[] iv = saltBytes;

            byte[] encrypted;
            using (SymmetricAlgorithm algorithm = Helpers.CryptoResources.buv())
            {
                algorithm.Mode = CipherMode.CBC;

                // Create encryptor
                ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);

                // Create MemoryStream.
                using (MemoryStream stream = new MemoryStream())
                {
                    // Create CryptoStream.
                    using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    {
                        // Convert string to byte array.
                        byte[] src = Encoding.Unicode.GetBytes(source);

                        // Encrypt source.
                        cs.Write(src, 0, src.Length);
                        // Writes the final block into the MemoryStream; without this, ToArray
                        // would miss the last block.
                        cs.FlushFinalBlock();

                        // Get encrypted array.
                        encrypted = stream.ToArray();

                        // Close streams.
                        stream.Close();
                        cs.Close();
                    }
                }
            }

            // Return base 64 encrypted string.
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Pipeline: a resource string, optionally prefixed with LicenseText, is encrypted, and 16
        /// bytes of the Base64 text are formatted, wrapped in a prefix and suffix, and split by
        /// four inserted separators. For a user code the fingerprint is recomputed first; its
        /// return value is ignored, and only its side effects on the static Fingerprint field
        /// remain. Only a user code is stored in ActiveKey.
        /// </summary>
        internal static string BuildCode(bool isUser)
        {
            if (isUser) ComputeFingerprint();
            string key = Helpers.CryptoResources.buy(1616);

            if (isUser && LicenseText.Length > 0) key = LicenseText + key;
            key = EncryptToBase64(key);

            // Base64 characters are ASCII, so in UTF-16LE every odd byte is zero. The 16 bytes are
            // therefore the first eight Base64 characters, each followed by a zero byte. The
            // Base64 text must be at least eight characters long, or indexing throws.
            byte[] btKey = Encoding.Unicode.GetBytes(key);
            key = "";
            for (int i = 0; i < 16; i++)
                key += btKey[i].ToString(Helpers.CryptoResources.buy(1578));

            key = Helpers.CryptoResources.buy(1700) + key + Helpers.CryptoResources.buy(1706);

            // Each offset counts characters in the already modified string. For example, with a
            // one-character separator, inserts at 9, 14, 19 and 24 leave four original characters
            // between neighbouring separators. The string must reach the last offset, or Insert
            // throws.
            key = key.Insert(9, Helpers.CryptoResources.buy(60));
            key = key.Insert(9 + 5 * 1, Helpers.CryptoResources.buy(60));
            key = key.Insert(9 + 5 * 2, Helpers.CryptoResources.buy(60));
            key = key.Insert(9 + 5 * 3, Helpers.CryptoResources.buy(60));

            if (isUser) ActiveKey = key;

            return key;
        }

        /// <summary>
        /// Uses cachedMachineId only when it has at least 29 characters. Otherwise it tries
        /// ReadCpuId, then cbw, then ReadBoardSerial. The next source is reached only through an
        /// exception, so an empty CPU id is kept. ReadCpuId catches its own WMI errors.
        /// </summary>
        internal static string ComputeFingerprint()
        {
            Fingerprint = "";
            if (cachedMachineId != null && cachedMachineId.Length >= 29)
            {
                Fingerprint = cachedMachineId;
            }
            else
            {
                try
                {
                    Fingerprint = ReadCpuId();
                }
                catch
                {
                    try
                    {
                        Fingerprint = cbw();
                    }
                    catch
                    {
                        try
                        {
                            Fingerprint = ReadBoardSerial();
                        }
                        catch
                        {
                            Fingerprint = "";
                        }
                    }
                }
            }
            // The suffix is appended and LicenseText is prepended before encryption, so changing
            // either changes the fingerprint. The remaining steps match BuildCode.
            Fingerprint += Helpers.CryptoResources.buy(1712);

            if (LicenseText.Length > 0)
                Fingerprint = LicenseText + Fingerprint;

            Fingerprint = EncryptToBase64(Fingerprint);

            byte[] btKey = Encoding.Unicode.GetBytes(Fingerprint);
            Fingerprint = "";
            for (int i = 0; i < 16; i++)
                Fingerprint += btKey[i].ToString(Helpers.CryptoResources.buy(1578));

            Fingerprint = Helpers.CryptoResources.buy(1700) + Fingerprint + Helpers.CryptoResources.buy(1706);

            Fingerprint = Fingerprint.Insert(9, Helpers.CryptoResources.buy(60));
            Fingerprint = Fingerprint.Insert(9 + 5 * 1, Helpers.CryptoResources.buy(60));
            Fingerprint = Fingerprint.Insert(9 + 5 * 2, Helpers.CryptoResources.buy(60));
            Fingerprint = Fingerprint.Insert(9 + 5 * 3, Helpers.CryptoResources.buy(60));

            return Fingerprint;
        }

        /// <summary>
        /// Returns the byte count from WriteTextFile, or 0 if anything throws.
        /// </summary>
        internal static uint TryWriteTextFile(string folder, string fileName, string text)
        {
            try
            {
                uint written = WriteTextFile(text, folder, fileName);
                return written;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Any failure, including a file that cannot be opened, gives an empty string.
        /// </summary>
        internal static string TryReadFileText(string file_name, string unused_filename)
        {
            try
            {
                return ReadFileText(file_name, unused_filename);
            }
            catch
            {
                return "";
            }
        }

        internal static LicenseTable LoadKey(string xml, int size)
        {
            LicenseTable table = new LicenseTable(size);
            table.FromXmlString(xml);
            return table;
        }

        internal static bool VerifySignature(LicenseTable table, byte[] bytes, byte[] signature)
        {
            return table.jT3xjTsQTJ(bytes, signature);
        }

        /// <summary>
        /// Read may return fewer bytes than requested, so the loop advances the offset until the
        /// whole length is read. The length is cast to int, which limits this to files that fit in
        /// an int.
        /// </summary>
        internal static byte[] LoadFileBytes(string path)
        {
            byte[] r;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int num1 = 0;
                long num2 = fs.Length;
                int count = (int)num2;
                r = new byte[count];
                while (count > 0)
                {
                    int num3 = fs.Read(r, num1, count);
                    num1 += num3;
                    count -= num3;
                }
            }
            return r;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before writing.
        /// </summary>
        public static void SaveFileBytes(string path, byte[] data)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }

        #endregion Internal methods

        #region Private methods

        /// <summary>
        /// The Win32 arguments request generic read with read sharing and open only an existing
        /// file. A handle equal to uint.MaxValue, the invalid-handle value, makes the method throw
        /// with the path part as the message. The whole size is read in one ReadFile call and
        /// decoded as ASCII, so bytes above 127 do not round-trip.
        /// </summary>
        private static string ReadFileText(string file_name, string unused_filename)
        {
            uint fh = CreateFile(file_name + Helpers.CryptoResources.buy(1796) + unused_filename, 0x80000000, 0x00000001, System.IntPtr.Zero, 0x00000003, 0x00000000, System.IntPtr.Zero);
            if (fh != uint.MaxValue)
            {
                uint size = GetFileSize(fh, System.IntPtr.Zero);
                byte[] btFile = new byte[size];
                uint iRead = 0;
                ReadFile(fh, btFile, size, ref iRead, System.IntPtr.Zero);
                CloseHandle(fh);

                return System.Text.Encoding.ASCII.GetString(btFile, 0, btFile.Length);
            }
            else
                throw new Exception(file_name);
        }

        /// <summary>
        /// The Win32 arguments request generic write with write sharing and always create the file,
        /// replacing any existing contents. The method returns the count WriteFile reports, or 33
        /// when WriteFile returns false.
        /// </summary>
        private static uint WriteTextFile(string text, string folder, string fileName)
        {
            uint result = 0;

            byte[] btWrite = System.Text.Encoding.ASCII.GetBytes(text);

            uint fh = CreateFile(folder + Helpers.CryptoResources.buy(1796) + fileName, 0x40000000, 0x00000002, System.IntPtr.Zero, 0x00000002, 0x00000000, System.IntPtr.Zero);
            bool writeRes = WriteFile(fh, btWrite, (uint)btWrite.Length, ref result, System.IntPtr.Zero);
            CloseHandle(fh);

            return writeRes ? result : 33;
        }

        /// <summary>
        /// The first source is a WMI searcher query. If the query itself throws, the method falls
        /// back to enumerating instances of a management class. In both cases the first instance
        /// with a non-empty property value wins, and an instance whose property throws is skipped.
        /// The loaded flag is set after both attempts, so a failure is not retried.
        /// </summary>
        private static string ReadBoardSerial()
        {
            if (!boardSerialLoaded)
            {
                string serial = string.Empty;
                try
                {
                    serial = string.Empty;
                    ManagementObjectSearcher boardSerialGetter = new ManagementObjectSearcher(Helpers.CryptoResources.buy(1802));
                    var boardSerials = boardSerialGetter.Get().OfType<ManagementObject>();
                    foreach (ManagementObject boardSerialObject in boardSerials)
                    {
                        if (serial == string.Empty)
                        {
                            try
                            {
                                serial = boardSerialObject[Helpers.CryptoResources.buy(1884)].ToString();
                                if (serial.Length == 0) serial = string.Empty;
                                else break;
                            }
                            catch { }
                        }
                    }

                    boardSerial = serial;
                }
                catch
                {
                    // Ignore any exception
                    try
                    {
                        serial = string.Empty;
                        ManagementClass mngtnClass = new ManagementClass(Helpers.CryptoResources.buy(1910));
                        ManagementObjectCollection mngtnObjCol = mngtnClass.GetInstances();
                        foreach (ManagementObject baseBoard in mngtnObjCol)
                        {
                            if (serial == string.Empty)
                            {
                                try
                                {
                                    serial = baseBoard.Properties[Helpers.CryptoResources.buy(1884)].Value.ToString();
                                    if (serial.Length == 0) serial = string.Empty;
                                    else break;
                                }
                                catch { }
                            }
                        }

                        boardSerial = serial;
                    }
                    catch
                    {
                    }
                }
                boardSerialLoaded = true;
            }

            if (boardSerial == string.Empty)
            {
                boardSerial = "";
            }
            return boardSerial;
        }

        /// <summary>
        /// The flag is set before the query, so a failed query is cached and not retried. The
        /// result concatenates three properties. Each property comes from the first instance in the
        /// collection that yields it without an exception.
        /// </summary>
        private static string ReadCpuId()
        {
            if (!cpuIdLoaded)
            {
                cpuIdLoaded = true;
                try
                {
                    ManagementObjectCollection obj_collection = GetWmiInstances(Helpers.CryptoResources.buy(1944));
                    cpuId = ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(1978)) +
                            ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(1996)) +
                            ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(2024));
                }
                catch
                {
                    // Ignore any exception
                }
                if (cpuId == string.Empty)
                {
                    cpuId = "";
                }
            }
            return cpuId;
        }

        /// <summary>
        /// Uses ccb first. Only when that gives an empty string does it search WMI instances. It
        /// takes the first instance whose boolean property is true and whose value property is
        /// non-empty, upper-cases that value and removes a separator from it.
        /// </summary>
        private static string ReadSystemUuid()
        {
            if (!statusFlag)
            {
                try
                {
                    string serial = ccb();
                    if (serial.Length == 0)
                    {
                        serial = string.Empty;
                        ManagementClass mngtnClass = new ManagementClass(Helpers.CryptoResources.buy(2052));
                        ManagementObjectCollection mngtnObjCol = mngtnClass.GetInstances();

                        foreach (ManagementObject item in mngtnObjCol)
                        {
                            if (serial != string.Empty) break;
                            try
                            {
                                if (item[Helpers.CryptoResources.buy(2122)] != null && (bool)item[Helpers.CryptoResources.buy(2122)] && item[Helpers.CryptoResources.buy(2144)] != null && item[Helpers.CryptoResources.buy(2144)].ToString().Length > 0)
                                {
                                    serial = item[Helpers.CryptoResources.buy(2144)].ToString().ToUpper();
                                    serial = serial.Replace(Helpers.CryptoResources.buy(1796), "");
                                }
                            }
                            catch { }
                        }
                    }
                    statusLine = serial;
                }
                catch
                {
                    //Ignore any exception
                }
                statusFlag = true;
            }
            if (statusLine == string.Empty)
            {
                statusLine = "";
            }
            return statusLine;
        }

        /// <summary>
        /// Answers only from entries that ReadMacAddress has added to knownMacAddresses, so it
        /// finds nothing before that method has run.
        /// </summary>
        internal static bool IsKnownMacAddress(string address)
        {
            if (knownMacAddresses.Contains(address))
                return true;
            return false;
        }

        /// <summary>
        /// Collects raw addresses of WMI network devices that pass a text filter. Then it scans
        /// Ethernet-type interfaces that support IPv4, records a short digest for each one in
        /// knownMacAddresses, and picks the listed device with the lowest IPv4 interface index.
        /// When no device matches, or any step throws, ReadSystemUuid supplies the value instead.
        /// </summary>
        private static string ReadMacAddress()
        {
            if (!errorFlag)
            {
                try
                {
                    List<string> knownDevices = new List<string>();
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(Helpers.CryptoResources.buy(2168));
                    foreach (ManagementObject qObj in searcher.Get())
                    {
                        if (qObj[Helpers.CryptoResources.buy(2396)].ToString().Contains(Helpers.CryptoResources.buy(2422)))
                        {
                            string sFormattedMACAddress = qObj[Helpers.CryptoResources.buy(2434)].ToString().Replace(Helpers.CryptoResources.buy(1796), "");
                            knownDevices.Add(sFormattedMACAddress);
                        }
                    }

                    string result = "";
                    int minValue = int.MaxValue;
                    string MAC = "";
                    foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // Only the three Ethernet interface types are considered. Wireless,
                        // loopback and all other types are skipped.
                        if (ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet && ni.NetworkInterfaceType != NetworkInterfaceType.FastEthernetFx && ni.NetworkInterfaceType != NetworkInterfaceType.FastEthernetT)
                            continue;

                        if (ni.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            string tMAC = ni.GetPhysicalAddress().ToString();
                            try
                            {
                                if (tMAC != null && tMAC.Length > 0)
                                {
                                    MAC = "";
                                    if (tMAC.Length > 0)
                                    {
                                        // PhysicalAddress.ToString gives hex digits without
                                        // separators. For example, "001A2B3C4D5E" has length 12,
                                        // giving six pairs "00", "1A", "2B", "3C", "4D", "5E"
                                        // joined by the separator.
                                        for (int i = 0; i < tMAC.Length / 2; i++)
                                        {
                                            if (i > 0) MAC += Helpers.CryptoResources.buy(60);
                                            MAC += tMAC.Substring(i * 2, 2);
                                        }
                                        // Takes bytes 3 and 11 of buw's output, so that output
                                        // must have at least 12 bytes. An exception from indexing
                                        // or from Add is swallowed, and the interface is still
                                        // checked below.
                                        byte[] btMACData = Helpers.CryptoResources.buw(Encoding.Unicode.GetBytes(MAC));
                                        string elDevice = btMACData[3].ToString(Helpers.CryptoResources.buy(1578));
                                        elDevice += btMACData[11].ToString(Helpers.CryptoResources.buy(1578));
                                        knownMacAddresses.Add(elDevice, elDevice);
                                    }
                                }
                            }
                            catch { }

                            // The raw unformatted address is compared, so the WMI values must
                            // match the PhysicalAddress format exactly once the separator is
                            // removed.
                            if (knownDevices.Contains(tMAC))
                            {
                                var ipv4Properties = ni.GetIPProperties().GetIPv4Properties();
                                // A lower IPv4 interface index replaces the current pick, so the
                                // device with the smallest index is chosen whatever the
                                // enumeration order.
                                if (ipv4Properties != null && ipv4Properties.Index < minValue)
                                {
                                    minValue = ipv4Properties.Index;
                                    result = tMAC;
                                }
                            }
                        }
                    }
                    MAC = "";
                    if (result.Length > 0)
                    {
                        for (int i = 0; i < result.Length / 2; i++)
                        {
                            if (i > 0) MAC += Helpers.CryptoResources.buy(60);
                            MAC += result.Substring(i * 2, 2);
                        }
                        lastError = MAC;
                    }
                    else
                        lastError = ReadSystemUuid();
                }
                catch
                {
                    lastError = ReadSystemUuid();
                }
                errorFlag = true;
                if (lastError == string.Empty)
                {
                    lastError = "";
                }
            }
            return lastError;
        }

        /// <summary>
        /// Get System WMI property
        /// </summary>
        /// <param name="Class"></param>
        /// <param name="Property"></param>
        /// <returns></returns>
        internal static string ReadWmiProperty(string Class, string Property)
        {
            string result = "";

            try
            {
                ManagementClass mngtnClass = new ManagementClass(Class);
                ManagementObjectCollection mngtnObjCol = mngtnClass.GetInstances();

                foreach (ManagementObject item in mngtnObjCol)
                {
                    if (result == "")
                    {
                        try
                        {
                            result = item[Property].ToString();
                            break;
                        }
                        catch
                        {
                            result = "";
                        }
                    }
                }
            }
            catch
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Enumerates the collection again on each call, so reading several properties walks it
        /// once per property. Returns an empty string when no instance yields the property.
        /// </summary>
        internal static string ReadWmiValue(ManagementObjectCollection obj_collection, string Property)
        {
            string result = "";
            try
            {
                foreach (ManagementObject current in obj_collection)
                {
                    if (result == "")
                    {
                        try
                        {
                            result = current[Property].ToString();
                            break;
                        }
                        catch
                        {
                            result = "";
                        }
                    }
                }
            }
            catch
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Exceptions from creating the class or listing instances propagate to the caller.
        /// </summary>
        internal static ManagementObjectCollection GetWmiInstances(string class_name)
        {
            ManagementClass mngtnClass = new ManagementClass(class_name);
            ManagementObjectCollection mngtnObjCol = mngtnClass.GetInstances();
            return mngtnObjCol;
        }

        /// <summary>
        /// The flag is set before the query, so a failed read is cached as an empty string. The
        /// result concatenates four properties of one WMI class. One of them uses the same property
        /// name resource (1996) as ReadCpuId.
        /// </summary>
        private static string ReadMotherboardId()
        {
            if (!licenseKeyValid)
            {
                try
                {
                    licenseKeyValid = true;
                    ManagementObjectCollection obj_collection = GetWmiInstances(Helpers.CryptoResources.buy(2458));
                    licenseKey = ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(1996)) +
                                 ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(2482)) +
                                 ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(2520)) +
                                 ReadWmiValue(obj_collection, Helpers.CryptoResources.buy(2546));
                }
                catch
                {
                    licenseKey = "";
                }
            }

            return licenseKey;
        }

        /// <summary>
        /// ReadWmiProperty catches its own errors and returns an empty string on failure. The
        /// result is cached after the first call.
        /// </summary>
        private static string ReadChassisId()
        {
            if (!chassisIdLoaded)
            {
                try
                {
                    chassisIdLoaded = true;
                    chassisId = ReadWmiProperty(Helpers.CryptoResources.buy(2564), Helpers.CryptoResources.buy(2024));
                }
                catch
                {
                    chassisId = "";
                }
            }

            return chassisId;
        }

        #endregion Private methods
    }
}
