/*
 * Converts between raw serial bytes and editable text for a driver. Outgoing text first has
 * bracketed control-character tags such as <LF> turned back into single bytes, then passes through
 * the user's Search/Replace table, and is finally encoded with the driver's encoding. Incoming
 * bytes are decoded one at a time, with control bytes shown as tags. In both directions the byte
 * behind a tag is the table key XOR-ed with the driver's license manager Lock value. The driver
 * reference is not serialized, so it must be set again through the internal Driver property before
 * a deserialized instance converts anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using AnySerialPort.Data;

namespace AnySerialPort
{
    [Serializable]
    public sealed class DataConverter
    {
        [NonSerialized]
        private Driver driver;

        private DataTable conversionTable;
        /// <summary>
        /// Maps each of the 33 control byte keys (0x00–0x1F and 0x7F) to its ASCII name; it is
        /// filled once in the constructor.
        /// </summary>
        private readonly Dictionary<byte, string> controlCharacters;
        private string prefix;
        private string suffix;

        public DataConverter(Driver driver)
        {
            this.driver = driver;
            this.prefix = "<";
            this.suffix = ">";
            this.controlCharacters = new Dictionary<byte, string>();
            LoadControlCharacters();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Reattaches the cancel handlers to the deserialized table so that its two columns
            // stay locked.
            ConversionTable.ColumnRemoving += new EventHandler<DataColumnCancelEventArgs>(conversionTable_ColumnRemoving);
            ConversionTable.ColumnIndexChanging += new EventHandler<DataColumnCancelEventArgs>(conversionTable_ColumnIndexChanging);
        }

        internal Driver Driver
        {
            set { this.driver = value; }
        }

        public DataTable ConversionTable
        {
			get
			{
				// The table is created on first use with Search as column 0 and Replace as column
				// 1. GetBytes reads the columns by those positions, which is why removing or
				// reordering columns is cancelled.
				if(conversionTable == null)
				{
					conversionTable = new DataTable("table");

					#region columns
					conversionTable.AddColumn("Search");
					conversionTable.AddColumn("Replace");
					conversionTable.ColumnRemoving += new EventHandler<DataColumnCancelEventArgs>(conversionTable_ColumnRemoving);
					conversionTable.ColumnIndexChanging += new EventHandler<DataColumnCancelEventArgs>(conversionTable_ColumnIndexChanging);
					#endregion
				}
				return conversionTable;
			}
        }

        public string Prefix
        {
            get { return this.prefix; }
        }

        public string Suffix
        {
            get { return this.suffix; }
        }

        public bool isControlCharacter(byte b)
        {
            // Covers the same range as the keys of controlCharacters, 0x00–0x1F plus DEL, so 0x20
            // (space) is not a control character.
            return (0x00 <= b && b <= 0x1F) || b == 0x7F;
        }

        public bool isControlCharacter(string s)
        {
            // Matches bare names only: "LF" gives true, but "<LF>" gives false.
            return this.controlCharacters.ContainsValue(s);
        }

        public string GetString(byte[] bytes)
        {
            string output = String.Empty;
            // Each byte is handled alone, so a character that the encoding spreads over several
            // bytes is decoded piecewise; an empty array yields an empty string.
            foreach (byte b in bytes)
            {
                if (isControlCharacter(b))
                {
                    /* we need to get the original value by XOR-ing it with the
                     * key */
                    output += this.prefix + this.controlCharacters[(byte)(b ^ this.driver.LicenseManager.Lock)] + this.suffix;
                }
                else
                {
                    output += this.driver.Encoding.GetString(new byte[] {b});
                }
            }
            return output;
        }

        public string GetString(string str)
        {
            return GetString(this.driver.Encoding.GetBytes(str));
        }
		
        public byte[] GetBytes(string input)
        {
            string output = input;
            foreach (byte key in this.controlCharacters.Keys)
            {
                string cc = prefix + controlCharacters[key] + suffix;
                do
                {
                    // Replaces the first occurrence and loops until none remain, so a tag that
                    // repeats in the input, such as "<CR><CR>", is replaced every time.
                    int index = output.IndexOf(cc, 0);
                    if (index > -1)
                    {
                        output = output.Remove(index, cc.Length);
                        /* we need to get the original value by XOR-ing it with the
                         * key */
                        output = output.Insert(index, this.driver.Encoding.GetString( new byte[] { (byte)(key ^ this.driver.LicenseManager.Lock) }));
                    }
                }
                while (output.Contains(cc));
            }
            // Runs after tag expansion, so search text sees the real control characters. Rows
            // apply in table order, each to the result of the one before.
            foreach (DataRow row in this.ConversionTable.Rows)
            {
                // Convert.ToString gives an empty string for a null cell, and String.Replace
                // rejects an empty search string, hence the length check.
                string search = Convert.ToString(row.ItemArray[0]);
                string replace = Convert.ToString(row.ItemArray[1]);
                // A row with no search text, such as a new one, replaces nothing.
                if (search.Length > 0)
                    output = output.Replace(search, replace);
            }
            return this.driver.Encoding.GetBytes(output);
        }

        private void LoadControlCharacters()
        {
            this.controlCharacters.Add(0x00, "NUL");
            this.controlCharacters.Add(0x01, "SOH");
            this.controlCharacters.Add(0x02, "STX");
            this.controlCharacters.Add(0x03, "ETX");
            this.controlCharacters.Add(0x04, "EOT");
            this.controlCharacters.Add(0x05, "ENQ");
            this.controlCharacters.Add(0x06, "ACK");
            this.controlCharacters.Add(0x07, "BEL");
            this.controlCharacters.Add(0x08, "BS");
            this.controlCharacters.Add(0x09, "HT");
            this.controlCharacters.Add(0x0A, "LF");
            this.controlCharacters.Add(0x0B, "VT");
            this.controlCharacters.Add(0x0C, "FF");
            this.controlCharacters.Add(0x0D, "CR");
            this.controlCharacters.Add(0x0E, "SO");
            this.controlCharacters.Add(0x0F, "SI");
            this.controlCharacters.Add(0x10, "DLE");
            this.controlCharacters.Add(0x11, "DC1");
            this.controlCharacters.Add(0x12, "DC2");
            this.controlCharacters.Add(0x13, "DC3");
            this.controlCharacters.Add(0x14, "DC4");
            this.controlCharacters.Add(0x15, "NAK");
            this.controlCharacters.Add(0x16, "SYN");
            this.controlCharacters.Add(0x17, "ETB");
            this.controlCharacters.Add(0x18, "CAN");
            this.controlCharacters.Add(0x19, "EM");
            this.controlCharacters.Add(0x1A, "SUB");
            this.controlCharacters.Add(0x1B, "ESC");
            this.controlCharacters.Add(0x1C, "FS");
            this.controlCharacters.Add(0x1D, "GS");
            this.controlCharacters.Add(0x1E, "RS");
            this.controlCharacters.Add(0x1F, "US");
            this.controlCharacters.Add(0x7F, "DEL");
        }
		
        private void conversionTable_ColumnRemoving(object sender, DataColumnCancelEventArgs e)
        {
            // Cancels every requested column removal; ColumnIndexChanging is vetoed the same way
            // below.
            e.Cancel = true;
        }

        private void conversionTable_ColumnIndexChanging(object sender, DataColumnCancelEventArgs e)
        {
            e.Cancel = true;
        }
    }

}
