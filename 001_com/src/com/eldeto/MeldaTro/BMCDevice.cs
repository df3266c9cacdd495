/*
 * Represents one remote device queried through MeldaTro.runTELRAVOCommand. Each command line is
 * built from the device address, the quoted user name and the decrypted stored value. Each query
 * parses the returned lines into an item and stores it, either in a field or on data, before
 * returning it. Passing force re-runs the command, and Sensors, FRUs, BMCLan, Fan and NODEKEYs
 * also run it when nothing is cached yet. Active without force only reports its last result, which
 * starts as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Utilities;

namespace com.Eldeto.MeldaTro
{
    public class BMCDevice
    {
        /// <summary>
        /// Last reachability result; it stays false until Active(true) has run.
        /// </summary>
        bool _active = false;
        public bool Active(bool force = false)
        {
            if (force)
            {
                bool result = false;
                MeldaTro tool = new MeldaTro();
                // The query is addressed to the local host with "find", passing the device address
                // as both bounds followed by an all-ones mask; the reply is then searched for a
                // row naming this address.
                string command = "127.0.0.1 " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " find " + data.IP + " " + data.IP + " 255.255.255.255";
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);
                // Cleared first, so a device with no matching row ends with an empty version and
                // Active false.
                data.Version = "";
                // Starts at 1 and stops before the last line, so the first and last output lines
                // are never examined; with fewer than three lines nothing can match.
                for (int i = 1; i < outputResult.Count - 1; i++)
                {
                    // A row is the address, then after the first space the version, which may be
                    // missing; a blank line matches no address.
                    if (outputResult[i].Trim().Split(' ')[0].Trim().Equals(data.IP.Trim()))
                    {
                        // The version is everything after the first token, trimmed; a row that is
                        // the address followed by "  3.01 " gives "3.01".
                        data.Version = outputResult[i].Trim().Substring(outputResult[i].Trim().Split(' ')[0].Length).Trim();
                        result = true;
                        break;
                    }
                };

                // Only a forced check updates the cached flag.
                _active = result;
            }

            return _active;
        }
        List<SensorItem> _sensors = null;
        public List<SensorItem> Sensors(bool force = false)
        {
            if (force || _sensors == null)
            {
                List<SensorItem> result = new List<SensorItem>();

                MeldaTro tool = new MeldaTro();
                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi sensor --full";
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);

                for (int i = 0; i < outputResult.Count; i++)
                {
                    // The first four output lines are skipped, as are blank lines and any line
                    // containing "Can't".
                    if (i >= 4 && !outputResult[i].Equals("") && !outputResult[i].Contains("Can't"))
                    {
                        string[] columnsValue = outputResult[i].Split('|');

                        SensorItem sensorItem = new SensorItem();
                        // A row with exactly 10 '|' columns also fills the thresholds, and a row
                        // with 6 fills status, ID, number, sensor and reading. Column 3 feeds both
                        // Name and Sensor. A row with any other count still adds an item, with its
                        // fields left unset.
                        if (columnsValue.Count() == 10)
                        {
                            sensorItem.Name = columnsValue[3];
                            sensorItem.SensorStatus = columnsValue[0];
                            sensorItem.SensorID = columnsValue[1];
                            sensorItem.SensorNum = columnsValue[2];
                            sensorItem.Sensor = columnsValue[3];
                            sensorItem.Reading = columnsValue[4];
                            sensorItem.LowNR = columnsValue[5];
                            sensorItem.LowCT = columnsValue[6];
                            sensorItem.HighCT = columnsValue[7];
                            sensorItem.HighNR = columnsValue[8];
                        }
                        else if (columnsValue.Count() == 6)
                        {
                            sensorItem.Name = columnsValue[3];
                            sensorItem.SensorStatus = columnsValue[0];
                            sensorItem.SensorID = columnsValue[1];
                            sensorItem.SensorNum = columnsValue[2];
                            sensorItem.Sensor = columnsValue[3];
                            sensorItem.Reading = columnsValue[4];
                        };
                        result.Add(sensorItem);
                    }
                }

                // Replaced as a whole, so a forced refresh that parses nothing leaves an empty
                // list cached.
                _sensors = result;
            }
            return _sensors;
        }

        public string ACPIPowerState(bool force = false)
        {
            // The cache is the empty string on data, so while no status line has been found, every
            // call runs the command again.
            if (force || data.ACPIPowerState.Equals(""))
            {

                string result = "";
                MeldaTro tool = new MeldaTro();
                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi acpi";
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);
                for (int i = 0; i < outputResult.Count; i++)
                {
                    // The value is the text between the first and second ':'; if several lines
                    // carry the key, the last one wins.
                    string[] line = outputResult[i].Split(':');
                    if (line[0].Trim().Equals("ACPI Power Status"))
                    {
                        result = line[1].Trim();
                    }
                }
                data.ACPIPowerState = result;
            }

            return data.ACPIPowerState;
        }

        FRUItem _frus = null;
        public FRUItem FRUs(bool force = false)
        {
            if (force || _frus == null)
            {
                FRUItem result = new FRUItem();

                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi fru";
                MeldaTro tool = new MeldaTro();
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);
                // Chassis fields start as empty strings, while board and product fields keep their
                // defaults when the output lacks them.
                result.ChassisType = "";
                result.ChassisPartNumber = "";
                result.ChassisSerialNumber = "";
                for (int i = 0; i < outputResult.Count; i++)
                {
                    // The first output line is skipped, along with blank lines and lines
                    // containing "Can't". Each remaining line's trimmed key before '=' is compared
                    // with the fixed labels, and unknown keys are ignored.
                    if (i >= 1 && !outputResult[i].Equals("") && !outputResult[i].Contains("Can't"))
                    {
                        // Only the text between the first and second '=' is used as the value.
                        string[] linePair = outputResult[i].Split('=');
                        if (linePair[0].Trim().Equals("Chassis Type (CT)"))
                        {
                            result.ChassisType = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Chassis Part Number (CP)"))
                        {
                            result.ChassisPartNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Chassis Serial Number (CS)"))
                        {
                            result.ChassisSerialNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Board mfg. Date/Time (BDT)"))
                        {
                            result.BoardMfgDatetime = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Board Manufacturer Name (BM)"))
                        {
                            result.BoardManufacturerName = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Board Product Name (BPN)"))
                        {
                            result.BoardProductName = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Board Serial Number (BS)"))
                        {
                            result.BoardSerialNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Board Part Number (BP)"))
                        {
                            result.BoardPartNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product Manufacturer Name (PM)"))
                        {
                            result.ProductManufacturerName = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product Name (PN)"))
                        {
                            result.ProductName = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product PartModel Number (PPM)"))
                        {
                            result.ProductPartModelNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product Version (PV)"))
                        {
                            result.ProductVersion = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product Serial Number (PS)"))
                        {
                            result.ProductSerialNumber = linePair[1].Trim();
                        }
                        else if (linePair[0].Trim().Equals("Product Asset Tag (PAT)"))
                        {
                            result.ProductAssetTag = linePair[1].Trim();
                        }
                    }
                }
                _frus = result;
            }
            return _frus;
        }

        /// <summary>
        /// Address, credentials and fetched details shared by all queries; Active, ACPIPowerState
        /// and VERs store their results here.
        /// </summary>
        public IPMIItem data { get; set; }
        public BMCDevice(String ip)
        {
            // A new configuration reader is built, so the file is read and decrypted on each
            // construction; an address missing from it gets the "ADMIN" defaults.
            IPMIcfg ic = new IPMIcfg();
            this.data = new IPMIItem();
            this.data.IP = ip;
            this.data._Username = ic.User(ip);
            this.data._Encrypted = ic.Encrypted(ip);
        }
        /// <summary>
        /// encrypted must be in the form AEScrypto.Decrypt accepts, because every query decrypts it
        /// before building its command.
        /// </summary>
        public BMCDevice(String ip, String user, String encrypted)
        {
            this.data = new IPMIItem();
            this.data.IP = ip;
            this.data._Username = user;
            this.data._Encrypted = encrypted;

        }

        private LanCfgItem _bmclan = null;
        public LanCfgItem BMCLan(bool force = false)
        {
            if (force || _bmclan == null)
            {
                LanCfgItem result = new LanCfgItem();
                // Four queries run one after another on separate tool instances, and all of them
                // finish before any output is parsed.
                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan ip";
                MeldaTro tool1 = new MeldaTro();
                List<string> outputResult1 = null;
                {
                    outputResult1 = tool1.runTELRAVOCommand(command, 3);
                };

                command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan mac";
                MeldaTro tool2 = new MeldaTro();
                List<string> outputResult2 = null;
                {
                    outputResult2 = tool2.runTELRAVOCommand(command, 3);
                };

                command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan gateway";
                MeldaTro tool3 = new MeldaTro();
                List<string> outputResult3 = null;
                {
                    outputResult3 = tool3.runTELRAVOCommand(command, 3);
                };

                command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan netmask";
                MeldaTro tool4 = new MeldaTro();
                List<string> outputResult4 = null;
                {
                    outputResult4 = tool4.runTELRAVOCommand(command, 3);
                };

                // Each loop keeps only the last output line, so a field holds the final line
                // printed, or stays unset when the command printed nothing.
                foreach (var str in outputResult1)
                {
                    result.LanIP = str;
                }
                foreach (var str in outputResult2)
                {
                    result.LanMAC = str;
                }
                foreach (var str in outputResult3)
                {
                    result.LanGateway = str;
                }
                foreach (var str in outputResult4)
                {
                    result.LanNetmask = str;
                }
                _bmclan = result;
            }
            return _bmclan;
        }

        public void VERs(bool force = false)
        {
            // Runs the version query on every call without caching and returns nothing; firmware
            // and IPMI versions are written to data, and a field keeps its old value when its key
            // is absent.
            string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi ver";
            MeldaTro tool = new MeldaTro();
            List<string> outputResult = tool.runTELRAVOCommand(command, 3);
            for (int i = 0; i < outputResult.Count; i++)
            {
                if (i >= 0 && !outputResult[i].Equals("") && !outputResult[i].Contains("Can't"))
                {
                    // Keys are compared after trimming, and the value is the text between the
                    // first and second '='.
                    string[] linePair = outputResult[i].Split('=');
                    if (linePair[0].Trim().Equals("Firmware Revision"))
                    {
                        data.FWVer = linePair[1].Trim();
                    }
                    else if (linePair[0].Trim().Equals("IPMI Version"))
                    {
                        data.IPMIVer = linePair[1].Trim();
                    }
                }
            }
        }

        private FanItem _fan;
        public FanItem Fan(bool force = false)
        {
            if (force || _fan == null)
            {
                FanItem result = new FanItem();

                
                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi fan";

                MeldaTro tool = new MeldaTro();
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);
                // Support flags are the strings "true" and "false"; each starts as "false" and is
                // set only by an exact trimmed line naming that mode.
                result.CurrentMode = "";
                result.SupportStandard = "false";
                result.SupportFull = "false";
                result.SupportOptimal = "false";
                result.SupportPUE2 = "false";
                result.SupportHeavyIO = "false";
                result.SupportPUE3 = "false";
                for (int i = 0; i < outputResult.Count; i++)
                {
                    if (i >= 0 && !outputResult[i].Equals("") && !outputResult[i].Contains("Can't"))
                    {
                        String lowerString = outputResult[i].ToLower();
                        // Matched case-insensitively anywhere in the line.
                        if (lowerString.Contains("current fan speed mode is"))
                        {
                            // Splitting on both brackets gives three parts only when the line has
                            // exactly one '[' and one ']'. Example: "Current fan speed mode is
                            // [Optimal]" gives "Current fan speed mode is ", "Optimal" and "", so
                            // the mode is "Optimal", taken untrimmed.
                            string[] bracket = outputResult[i].Split('[', ']');
                            if (bracket.Count() == 3)
                            {
                                result.CurrentMode = bracket[1];
                            }
                        }
                        else if (outputResult[i].Trim().Equals("0: Standard Speed"))
                        {
                            result.SupportStandard = "true";
                        }
                        else if (outputResult[i].Trim().Equals("1: Full Speed"))
                        {
                            result.SupportFull = "true";
                        }
                        else if (outputResult[i].Trim().Equals("2: Optimal Speed"))
                        {
                            result.SupportOptimal = "true";
                        }
                        else if (outputResult[i].Trim().Equals("3: PUE2 Optimal Speed"))
                        {
                            result.SupportPUE2 = "true";
                        }
                        else if (outputResult[i].Trim().Equals("4: Heavy IO Speed"))
                        {
                            result.SupportHeavyIO = "true";
                        }
                        else if (outputResult[i].Trim().Equals("5: PUE3 Optimal Speed"))
                        {
                            result.SupportPUE3 = "true";
                        }
                    }
                }
                _fan = result;
            }
            return _fan;
        }

        List<NodekeyItem> _nodekeys = null;
        public List<NodekeyItem> NODEKEYs(bool force = false)
        {
            if (force || _nodekeys == null)
            {
                List<NodekeyItem> result = new List<NodekeyItem>();
                string command = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " nodekey list";
                MeldaTro tool = new MeldaTro();
                List<string> outputResult = tool.runTELRAVOCommand(command, 3);
                for (int i = 0; i < outputResult.Count; i++)
                {
                    // This exact line ends parsing, so the list stays empty if it comes first, and
                    // any lines after it are ignored.
                    if (outputResult[i].Equals("No Node product key activated"))
                    {
                        break;
                    }
                    if (i >= 0 && !outputResult[i].Equals("") && !outputResult[i].Contains("Can't"))
                    {
                        // Only the first two tokens are used, split on single spaces. Name and
                        // status must therefore be separated by exactly one space, because runs of
                        // spaces yield empty tokens. A line without a space has an empty status.
                        string[] columns = outputResult[i].Split(' ');
                        NodekeyItem item = new NodekeyItem();
                        item.KeyName = columns[0];
                        item.NodekeyStatus = columns.Length > 1 ? columns[1] : "";
                        result.Add(item);
                    }
                }
                _nodekeys = result;
            }
            return _nodekeys;
        }

    }
}
