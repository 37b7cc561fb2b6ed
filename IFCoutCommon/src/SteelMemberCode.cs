/*
 * A machine code is built by reading chosen WMI properties of the processor, BIOS and baseboard
 * and joining them with labels. The joined text is hashed with MD5, and the hash is written as
 * grouped hex. Value computes the code once and keeps it in a static field, so every later call in
 * the process returns the same string.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace IFCoutCommon
{
    public class SteelMemberCode
	{
        /// <summary>
        /// Empty means not yet computed; Ceiling always returns a non-empty string, so after the
        /// first call the cache is reused.
        /// </summary>
        static  String MachineCode = String.Empty;
        public static string Value()
		{
            if (string.IsNullOrEmpty(MachineCode))
            {
                // The three hardware strings appear in a fixed order with labels, so the same
                // hardware gives the same input and the same hash.
                MachineCode = Ceiling(@"CPU >> " + Concrete() + "\nBIOS >> " + Steel() + "\nBASE >> " + Roof());
            }
            return MachineCode;
        }
        
        /// <summary>
        /// ASCII encoding turns characters outside ASCII into '?' before hashing. The 16-byte MD5
        /// result becomes 32 hex digits in 8 groups of four, joined by 7 dashes.
        /// </summary>
        public static string Ceiling(string s)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] bytes = ascii.GetBytes(s);
            byte[] hashedBytes = md5Hasher.ComputeHash(bytes);

            return GetHexString(hashedBytes);
        }
        /// <summary>
        /// Writes two uppercase hex digits per byte, high nibble first; for the bytes 3F A0 07, it
        /// yields "3FA0-07".
        /// </summary>
        private static string GetHexString(byte[] bt)
        {
            string s = string.Empty;
            for (int i = 0; i < bt.Length; i++)
            {
                byte b = bt[i];
                int n, n1, n2;
                n = (int)b;
                n1 = n & 15;
                n2 = (n >> 4) & 15;
                if (n2 > 9)
                    s += ((char)(n2 - 10 + (int)'A')).ToString();
                else s += n2.ToString();
                if (n1 > 9)
                    s += ((char)(n1 - 10 + (int)'A')).ToString();
                else s += n1.ToString();
                // A dash follows every second byte except the last, so no dash trails the string.
                if ((i + 1) != bt.Length && (i + 1) % 2 == 0) s += "-";
            }
            return s;
        }
        private static string GetHardwareInfo(string Key)
        {
            string st1 = "";
            // Queries every instance of the WMI class named in Key; the name is joined straight
            // into the query text.
            ManagementObjectSearcher Moc = new ManagementObjectSearcher("select * from " + Key);
            try
            {
                foreach (ManagementObject Mo in Moc.Get())
                {
                    foreach (PropertyData Pd in Mo.Properties)
                    {
                        if (Pd.Name.CompareTo("ProcessorId") == 0 || Pd.Name.CompareTo("UniqueId") == 0 || Pd.Name.CompareTo("Name") == 0 || Pd.Name.CompareTo("Manufacturer") == 0 ||
                            Pd.Name.CompareTo("MaxClockSpeed") == 0 || Pd.Name.CompareTo("SMBIOSBIOSVersion") == 0 || Pd.Name.CompareTo("IdentificationCode") == 0 ||
                            Pd.Name.CompareTo("SerialNumber") == 0 || Pd.Name.CompareTo("ReleaseDate") == 0 || Pd.Name.CompareTo("Version") == 0 ||
                            Pd.Name.CompareTo("Model") == 0)
                        {
                            // Only the listed property names with non-null, non-empty values are
                            // added, with no separators, in the order WMI returns them.
                            if (Pd.Value != null && Pd.Value.ToString() != "")
                            {
                                string st2 = Pd.Value.GetType().ToString();
                                if (st2 == "System.String[]")
                                    st1 += Pd.Value == null ? null : ((string[])Pd.Value).ToString();
                                else if (st2 == "System.UInt16[]")
                                {
                                    string st = "";
                                    // st keeps growing and is appended after each element, so the
                                    // values [1, 2] add "1 1 2 " to st1.
                                    foreach (UInt16 ui16 in (UInt16[])Pd.Value)
                                    {
                                        st += ui16.ToString() + " ";
                                        st1 += st;
                                    }
                                }
                                else st1 += Pd.Value.ToString();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Any exception is swallowed, so this returns whatever was gathered before the
            // failure, possibly "".
            return st1;
        }

        /// <summary>
        /// Concrete reads the processor class, Steel the BIOS class and Roof the baseboard class.
        /// </summary>
        public static string Concrete()
        {
            return GetHardwareInfo("Win32_Processor");
        }
        public static string Steel()
        {
            return GetHardwareInfo("Win32_BIOS");
        }
        public static string Roof()
        {
            return GetHardwareInfo("Win32_BaseBoard");
        }
    }
}
