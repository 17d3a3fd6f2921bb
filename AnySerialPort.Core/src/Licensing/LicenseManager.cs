/*
 * Builds and checks a two-part license. An activation key packs a system-info flag, a 10-character
 * machine fingerprint from SystemInfo, a customer ID, a driver ID and a lock digit into plain
 * text. That text is XORed with the keys table and a random check byte, encoded with the
 * 32-character alphabet, followed by the check byte as one hex digit, and split into
 * dash-separated blocks of seven. ExtractKey reverses these steps into a KeyInfo, whose properties
 * read fields at fixed offsets. A product key re-encodes the activation key's decoded text with a
 * different check byte, and CheckLicence compares the two.
 */
namespace AnySerialPort.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Performs license functionality
    /// </summary>
    public class LicenseManager
    {
        #region Member Constants
        private const string DUMMY_KEY = "0000000-0000000-0000000-0000000-0000000";
        #endregion

        #region Member Fields
        /// <summary>
        /// Index i of this array is the character for the 5-bit value i; enc32 and dec32 both
        /// depend on it, so reordering it changes the encoding of every key already issued.
        /// </summary>
        private char[] alphabet = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ".ToCharArray();
        /// <summary>
        /// Every byte here is XORed into each character during encoding and again in ExtractKey;
        /// XOR undoes itself, so both sides must use the same table.
        /// </summary>
        private byte[] keys = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// DUMMY_KEY marks a missing or rejected key; CheckLicence refuses any manager that still
        /// holds it in either field.
        /// </summary>
        private string activationKey = DUMMY_KEY;
        private string productKey = DUMMY_KEY;

        private byte bLock = 0xFF;

        /// <summary>
        /// Decoded copies of the two keys; KeyInfo is a struct, so these fields hold the values
        /// themselves and change only by reassignment or by writing their DecodedKey directly.
        /// </summary>
        private LicenseManager.KeyInfo actKeyInfo = new KeyInfo();
        private LicenseManager.KeyInfo proKeyInfo = new KeyInfo();
        #endregion

        #region Constructors and Initializers
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseManager"/> class.
        /// </summary>
        /// <param name="sysInfo">The system info used to identify the machine.</param>
        /// <param name="customerID">The customer ID.</param>
        /// <param name="driverID">The driver ID.</param>
        public LicenseManager(SysInfoType sysInfo, int customerID, string driverID)
        {
            GenerateActivationKey(sysInfo, customerID, driverID);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseManager"/> class.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        public LicenseManager(string activationKey)
        {
            // A null key, or one shorter than 35 characters (five blocks of seven without dashes),
            // is replaced by DUMMY_KEY before decoding.
            this.activationKey = ((activationKey != null) && (activationKey.Length >= (7*5))) ? activationKey : DUMMY_KEY;
            ExtractKey(this.activationKey, out actKeyInfo);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseManager"/> class.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        /// <param name="productKey">The product key.</param>
        public LicenseManager(string activationKey, string productKey) : this(activationKey)
        {
            // Runs after the chained constructor, so activationKey and actKeyInfo are already set
            // when the product key is checked and decoded in the same way.
            this.productKey = ((productKey != null) && (productKey.Length >= (7 * 5))) ? productKey : DUMMY_KEY;
            ExtractKey(this.productKey, out proKeyInfo);
        }
        #endregion

        #region Member Methods
        /// <summary>
        /// Generates the activation key.
        /// </summary>
        public void GenerateActivationKey(SysInfoType sysInfo, int customerID, string driverID)
        {
            // GetSystemInfo returns 25 characters, and only the first ten are kept as the
            // fingerprint.
            string pcID = SystemInfo.GetSystemInfo("", sysInfo).Substring(0,10);
            // The layout is one hex digit for the flag, the ten-character fingerprint, the
            // customer ID as at least five hex digits, the driver ID padded on the right to four
            // characters, and Lock in hex. With a single-digit flag and lock this is 21
            // characters, matching the offsets KeyInfo reads; a larger flag or customer ID, or a
            // longer driver ID, lengthens its field and moves the later offsets.
            string decodedKey = string.Format("{0:X}{1,-10}{2:X5}{3,-4}{4:X}", (int)sysInfo, pcID, customerID, driverID, this.Lock);

            Random ran = new Random();
            // The upper bound of Random.Next is exclusive, so the check byte is 1 to 14 and always
            // prints as one hex digit; ExtractKey relies on this when it reads only the last
            // character.
            byte chk = (byte)ran.Next(1, 0x0f);
            string encodedActKey = xor(decodedKey, keys);
            encodedActKey = xor(encodedActKey, new byte[] { chk });
            // For a 21-character decoded key, the 168 bits are padded to 170 and give 34 alphabet
            // characters; the check digit makes 35, which gbb splits into five blocks of seven.
            encodedActKey = enc32(encodedActKey);
            encodedActKey += chk.ToString("X");

            activationKey = gbb(encodedActKey, 7);

            // Decoding the new key fills actKeyInfo, so GenerateProductKey can be called next on
            // this same instance.
            ExtractKey(activationKey, out actKeyInfo);
        }

        /// <summary>
        /// Generates the product key.
        /// </summary>

        public void GenerateProductKey()
        {
            byte chk = 0xFF;
            Random ran = new Random();
            do
            {
                // Loops until the check byte differs from the activation key's, so the last
                // character of the product key always differs from the activation key;
                // CheckLicence requires that difference first.
                chk = (byte)ran.Next(1, 0x0f);
            } while (chk == actKeyInfo.X);

            string encodedProKey = xor(actKeyInfo.DecodedKey, keys);
            encodedProKey = xor(encodedProKey, new byte[] { chk });
            encodedProKey = enc32(encodedProKey);
            encodedProKey += chk.ToString("X");

            productKey = gbb(encodedProKey, 7);
        }

        /// <summary>
        /// Generates the product key.
        /// </summary>
        public void GenerateProductKey(int customerID, string driverID)
        {
            // Overwrites the customer field at offsets 11 to 15 and the driver field at 16 to 19
            // before encoding; Insert does not pad, so a driver ID of any length other than four
            // moves the lock digit and changes the total length.
            actKeyInfo.DecodedKey = actKeyInfo.DecodedKey.Remove(11, 5).Insert(11, string.Format("{0:X5}", customerID));
            actKeyInfo.DecodedKey = actKeyInfo.DecodedKey.Remove(16, 4).Insert(16, driverID);

            GenerateProductKey();
        }

        /// <summary>
        /// Checks the licence against the specified customer and driver.
        /// </summary>
        /// <param name="customerID">The customer ID.</param>
        /// <param name="driverID">The driver ID.</param>
        /// <param name="checkForHardwareChanges">if set to <c>true</c> the current hardware is checked as well.</param>
        /// <returns><c>true</c> if the licence is valid; otherwise, <c>false</c>.</returns>
        public bool CheckLicence(int customerID, string driverID, bool checkForHardwareChanges)
        { 
            // String == compares by value, so a key that was rejected in the constructor, or never
            // supplied, fails here.
            if(activationKey == DUMMY_KEY || productKey == DUMMY_KEY)
                return false;

            // A product key identical to the activation key is rejected from the start.
            bool ret = (!activationKey.Equals(productKey));
            try
            {
                string tmp;
                if (checkForHardwareChanges)
                {
                    // Rebuilds the fingerprint from the flag stored in the activation key, so the
                    // same hardware sources are read as at generation; Enum.Parse accepts the
                    // numeric string. Splicing it into the decoded activation key makes any
                    // hardware change show up as a mismatch against the product key below.
                    tmp = SystemInfo.GetSystemInfo("", (SysInfoType)Enum.Parse(typeof(SysInfoType), actKeyInfo.SysInfoFlag.ToString())).Substring(0, 10);

                    // Update pcid
                    actKeyInfo.DecodedKey = actKeyInfo.DecodedKey.Remove(1, 10);
                    actKeyInfo.DecodedKey = actKeyInfo.DecodedKey.Insert(1, tmp);
                }

                // Each check uses XOR equal to zero as an equality test. For the driver and
                // customer fields the activation and product values are ANDed first; when both
                // keys carry the same value the AND returns it unchanged, so it must then equal
                // the argument.
                ret &= (actKeyInfo.DecodedKey.Length ^ proKeyInfo.DecodedKey.Length) == 0;
                ret &= (driverID.Length ^ (actKeyInfo.DriverID.Length & proKeyInfo.DriverID.Length)) == 0;
                ret &= (customerID ^ (actKeyInfo.CustomerID & proKeyInfo.CustomerID)) == 0;

                // Both loops stop at the first mismatch because ret is part of their condition.
                for (int ii = 0; ret && ii < driverID.Length; ii++)
                    ret &= ((driverID[ii] ^ (actKeyInfo.DriverID[ii] & proKeyInfo.DriverID[ii])) == 0);

                for (int ii = 0; ret && ii < proKeyInfo.DecodedKey.Length; ii++)
                    ret &= ((actKeyInfo.DecodedKey[ii] ^ proKeyInfo.DecodedKey[ii]) == 0);

                bLock = (byte)(Convert.ToByte(!ret) ^ (actKeyInfo.Lock ^ proKeyInfo.Lock));
            }
            catch
            {
                // Any exception, such as a null driverID or a decoded key too short for the
                // KeyInfo offsets, makes the licence invalid instead of propagating.
                ret = false;
            }
            return ret;
            
        }

        /// <summary>
        /// Groups the bytes into blocks.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="fromBase">From base.</param>
        /// <returns></returns>
        private string gbb(string input, int fromBase)
        {
            StringBuilder retVal = new StringBuilder();

            // For 35 characters with fromBase 7, blocks start at 0, 7, 14, 21 and 28; the last
            // block fails the i + fromBase < Length test and is appended without a trailing dash.
            // An empty input returns an empty string.
            for (int i = 0; i < input.Length; i += fromBase)
            {
                if (i + fromBase < input.Length)
                    retVal.Append(input.Substring(i, fromBase) + '-');
                else
                    retVal.Append(input.Substring(i));
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Performs an XOR on the specified input using the specified keys.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="keys">The keys.</param>
        /// <returns>An XORed string</returns>
        private string xor(string input, byte[] keys)
        {
            StringBuilder xorCipherBuffer = new StringBuilder();

            // Each character is cast to byte, so only its low eight bits survive; the keys are
            // applied in order, and since XOR ignores order, the result equals XORing once with
            // all of them combined.
            foreach (char text in input.ToCharArray())
            {
                char cipher = text;
                foreach (byte k in keys)
                    cipher = (char)((byte)cipher ^ k);

                xorCipherBuffer.Append(cipher);
            }

            return xorCipherBuffer.ToString();
        }
        
        /// <summary>
        /// Encodes the specified input to base32.
        /// </summary>
        /// <param name="s">The input.</param>
        /// <returns>A base32 encoding of the specified input.</returns>
        private string enc32(string s)
        {
            // YOU CANNOT CHANGE ANY OF THE CONSTANT VALUES
            int frombase = 5; // <-- do NOT change
            int temp;

            string ret;
            // The character 0x41 gives the bits 01000001, padded to 0100000100 and read as 01000
            // and 00100, which are alphabet indexes 8 and 4; an empty input yields an empty
            // string.
            StringBuilder sb = new StringBuilder();
            StringBuilder b5 = new StringBuilder();

            // convert each character of the input into it's binary equivalent
            foreach (char item in s.ToCharArray())
                sb.Append(Convert.ToString((byte)item, 2).PadLeft(8, '0'));

            // determine how many 0s to pad on the end of the binary string
            // so that it will divide evenly into sets of 5
            while (sb.Length % frombase != 0)
                sb.Append('0');

            // refresh the string value of the thing
            ret = sb.ToString();

            // group binary into sets of 5 characters
            for (int i = 0; i < ret.Length; i += frombase)
            {
                // convert each set of 5 into an integer value
                temp = Convert.ToInt32(ret.Substring(i, frombase), 2);
                // obtain the 32 base value by indexing into the alphabet using the integer value
                b5.Append(alphabet[temp]);
            }

            return b5.ToString();
        }

        /// <summary>
        /// Decodes a base32 string
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns></returns>
        private string dec32(string s)
        {
            // Each input character maps back to its alphabet index as five bits; a character not
            // in the alphabet gives IndexOf -1, which the byte cast turns into 255 and eight bits,
            // shifting all the bits after it.
            string al = new string(alphabet);

            string bin;
            StringBuilder retVal = new StringBuilder();
            StringBuilder forprocess = new StringBuilder();
            int temp;
            byte b;

            foreach (char ch in s.ToCharArray())
            {
                temp = al.IndexOf(ch);
                forprocess.Append(Convert.ToString((byte)temp, 2).PadLeft(5, '0'));
            }

            bin = forprocess.ToString();

            // A byte is read only while more than eight bits remain from the current position, so
            // the pad bits enc32 added are dropped: 34 characters give 170 bits, bytes start at 0
            // through 160, and the result has 21 characters.
            for (int i = 0; i + 8 < bin.Length; i += 8)
            {
                b = Convert.ToByte(bin.Substring(i, 8), 2);
                retVal.Append((char)b);
            }

            return retVal.ToString();
        }

        private void ExtractKey(string input, out KeyInfo info)
        {
            // Dashes are removed first so that the last character is the check digit written by
            // the generators. It is parsed as hex into X, then the rest is decoded and XORed with
            // X and with the keys table, undoing the encoding steps in reverse order.
            input = input.Replace("-", "");

            info.X = Convert.ToByte(input.Substring(input.Length - 1, 1), 0x10);
            input = input.Remove(input.Length - 1);
            input = dec32(input);
            input = xor(input, new byte[] { info.X });
            input = xor(input, keys);

            info.DecodedKey = input;
        }
        #endregion

        #region Member Properties
        /// <summary>
        /// Gets the activation key.
        /// </summary>
        /// <value>The activation key.</value>
        public string ActivationKey
        {
            get { return this.activationKey; }
        }
        /// <summary>
        /// Gets the activation key info.
        /// </summary>
        /// <value>The activation key info.</value>
        public KeyInfo ActivationKeyInfo
        {
            // Returns a copy of the struct, so changing DecodedKey on the result leaves this
            // manager unchanged.
            get { return this.actKeyInfo; }
        }

        /// <summary>
        /// Gets the product key.
        /// </summary>
        /// <value>The product key.</value>
        public string ProductKey
        {
            get { return this.productKey; }
        }
        /// <summary>
        /// Gets the product key info.
        /// </summary>
        /// <value>The product key info.</value>
        public KeyInfo ProductKeyInfo
        {
            get { return this.proKeyInfo; }
        }

        /// <summary>
        /// Gets the lock.
        /// </summary>
        /// <value>The lock.</value>
        public byte Lock
        {
            get
            {
                // Always 0, which {4:X} in GenerateActivationKey writes as the final digit of the
                // decoded layout.
                return (byte)0;
            }
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Information decoded from a key.
        /// </summary>
        public struct KeyInfo
        {
            /// <summary>
            /// Plain text after decoding: offset 0 holds the flag digit, 1 to 10 the fingerprint,
            /// 11 to 15 the customer ID in hex, 16 to 19 the driver ID, and the last character the
            /// lock digit. The properties below parse these and throw if the text is too short or
            /// not hex where a number is expected.
            /// </summary>
            public string DecodedKey;
            /// <summary>
            /// The check byte taken from the key's last character, needed to undo the XOR applied
            /// for each key.
            /// </summary>
            public byte X;

            public int SysInfoFlag { get { return Convert.ToInt32(this.DecodedKey.Substring(0, 1), 0x10); } }
            public string PCID { get { return this.DecodedKey.Substring(1, 10); } }
            public int CustomerID { get { return Convert.ToInt32(this.DecodedKey.Substring(11, 5), 0x10); } }
            public string DriverID { get { return this.DecodedKey.Substring(16, 4); } }
            public int Lock { get { return Convert.ToInt32(this.DecodedKey.Substring(this.DecodedKey.Length - 1, 1), 0x10); } }
        }

        #endregion
    }
}
