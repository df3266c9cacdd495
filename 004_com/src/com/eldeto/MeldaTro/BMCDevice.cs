/*
 * Wraps one BMC, identified by its address, and queries it through the external tool run by
 * MeldaTro.runTELRAVOCommand. Each query builds an argument string of address, quoted user,
 * decrypted password and a subcommand, then parses the tool's text output line by line into item
 * objects. Results are cached in private fields or on data and returned again until the caller
 * passes force=true. Active reports false until a forced call has found the device, so a forced
 * Active call must come before anything that checks Active(false), as BMCDevices.FetchData does.
 * Credentials stay encrypted on data and are decrypted only while each command is being built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.Eldeto.MeldaTro;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Log;
using com.Eldeto.Utilities;

namespace com.Eldeto.MeldaTro
{
    public class BMCDevice
    {
        /// <summary>
        /// Result of the last forced Active call; false until one has been made.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Holds the address and credentials, plus the version, power state and firmware values
        /// that the queries below fill in.
        /// </summary>
        public IPMIItem data { get; set; }
        public BMCDevice(string ip)
        {
            // A fresh IPMIcfg is built for each device, so every device made this way decrypts and
            // parses the config file again; an address that is not listed gets the default user
            // and its encrypted password.
            IPMIcfg ipmicfg = new IPMIcfg();
            data = new IPMIItem();
            data.IP = ip;
            data._Username = ipmicfg.User(ip);
            data._Encrypted = ipmicfg.Encrypted(ip);
        }
        /// <summary>
        /// Takes the user and the already-encrypted password as they are, without reading the
        /// config file; encrypted must be in a form AEScrypto.Decrypt accepts.
        /// </summary>
        public BMCDevice(string ip,string user,string encrypted)
        {
            data = new IPMIItem();
            data.IP = ip;
            data._Username = user;
            data._Encrypted = encrypted;
        }
        /// <summary>
        /// Caches for the query methods below; null means not yet fetched, and a method replaces
        /// its cache only when it runs the tool.
        /// </summary>
        private List<SensorItem> _sensors;
        private FRUItem _frus;
        private LanCfgItem _bmclan;
        private FanItem _fan;
        private List<NodekeyItem> _nodekeys;
        public bool Active(bool force = false)
        {
            // Without force, the cached flag is returned and no command runs.
            if (force == true)
            {
                bool b = false;
                MeldaTro tool = new MeldaTro();
                // Discovery runs from the loopback target, with start and end both set to this
                // device's address, so the scan covers only this device.
                string args = "127.0.0.1 " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " find " + data.IP + " " + data.IP + " 255.255.255.255";
                List<string> list = tool.runTELRAVOCommand(args, 3);
                // Version is reset before the scan, so a device that no longer answers ends with
                // an empty version and _active false.
                data.Version = "";
                // As in MeldaTro.find, the first and last output lines are skipped. A row is the
                // address, then after the first space the version, which may be missing.
                for (int i = 1; i < list.Count - 1; i++)
                {
                    // The address is the text before the first space of the trimmed row; it is
                    // compared with data.IP, both sides trimmed.
                    string ipval = list[i].Trim().Split(' ')[0];
                    if (ipval.Trim().Equals(data.IP.Trim()))
                    {
                        // The version is whatever follows the address on the row, e.g. the row "A
                        // x" gives "x", and a row holding only the address gives "".
                        data.Version = list[i].Trim().Substring(ipval.Length).Trim();
                        b = true;
                        break;
                    }

                }
                _active = b;
            }
            return _active;
        }
        public List<SensorItem> Sensors(bool force = false)
        {
            // A query runs when force is set or nothing is cached yet; otherwise the earlier list
            // is returned, even if that query found nothing.
            if (force == true || _sensors == null)
            {
                List<SensorItem> sis = new List<SensorItem>();
                MeldaTro tool = new MeldaTro();
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) +" ipmi sensor --full";
                var returnvalue_list = tool.runTELRAVOCommand(args, 3);
                for (int i = 0; i < returnvalue_list.Count; i++)
                {
                    // The first four output lines are skipped, as are blank lines and the tool's
                    // "Can't" failure lines.
                    if (i >= 4 && !returnvalue_list[i].Equals("") && !returnvalue_list[i].Contains("Can't"))
                    {
                        string[] s;
                        s = returnvalue_list[i].Split('|');
                        SensorItem si = new SensorItem();
                        // Rows are pipe-separated. With 10 fields, e.g. "a|b|c|d|e|f|g|h|i|j", the
                        // item gets status a, ID b, number c, name and sensor d, reading e and
                        // thresholds f to i, and j is unused; with 6 fields there are no
                        // thresholds.
                        if (s.Count() == 10)
                        {
                            si.Name = s[3];
                            si.SensorStatus = s[0];
                            si.SensorID = s[1];
                            si.SensorNum = s[2];
                            si.Sensor = s[3];
                            si.Reading = s[4];
                            si.LowNR = s[5];
                            si.LowCT = s[6];
                            si.HighCT = s[7];
                            si.HighNR = s[8];
                        }
                        else if (s.Count() == 6)
                        {
                            si.Name = s[3];
                            si.SensorStatus = s[0];
                            si.SensorID = s[1];
                            si.SensorNum = s[2];
                            si.Sensor = s[3];
                            si.Reading = s[4];
                        }
                        // Rows with any other field count are still added, with every field left
                        // as SensorItem initializes it.
                        sis.Add(si);
                    }
                }
                // The new list replaces the cache even when the tool failed and no rows were
                // parsed.
                _sensors = sis;
            }
            return _sensors;
        }
        public string ACPIPowerState(bool force = false)
        {
            // The cache here is data.ACPIPowerState, and an empty value counts as not fetched, so
            // a device whose output lacks the status line is queried again on every call.
            if (force == true || data.ACPIPowerState.Equals(""))
            {
                string _rt = "";
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi acpi";
                MeldaTro tool = new MeldaTro();
                var returnvalue_list = tool.runTELRAVOCommand(args, 3);
                for (int i = 0; i < returnvalue_list.Count; i++)
                {
                    // Only the text between the first and second colon is kept as the value; if
                    // several lines carry the key, the last one wins.
                    string[] s = returnvalue_list[i].Split(':');
                    if (s[0].Trim().Equals("ACPI Power Status"))
                    {
                        _rt = s[1].Trim();
                    }
                }
                data.ACPIPowerState = _rt;
            }
            return data.ACPIPowerState;
        }
        public FRUItem FRUs(bool force = false)
        {
            //# FRUs report
            if (force == true || _frus == null)
            {
                FRUItem fru = new FRUItem();
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted))+ " ipmi fru";
                MeldaTro tool = new MeldaTro();
                var returnvalue_list = tool.runTELRAVOCommand(args, 3);

                // Only the chassis fields are preset to empty; board and product fields keep
                // FRUItem's initial values when their lines are missing from the output.
                fru.ChassisType= "";
                fru.ChassisPartNumber= "";
                fru.ChassisSerialNumber= "";
                for (int i = 0; i < returnvalue_list.Count; i++)
                {
                    // The first output line is skipped. Every other line is split on '=', its
                    // trimmed left side is matched against the known keys, and the trimmed text
                    // between the first and second '=' becomes the value; later duplicates
                    // overwrite earlier ones.
                    if (i >= 1 && !returnvalue_list[i].Equals("") && !returnvalue_list[i].Contains("Can't"))
                    {
                        string[] s = returnvalue_list[i].Split('=');
                        if (s[0].Trim().Equals("Chassis Type (CT)")) {
                            fru.ChassisType= s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Chassis Part Number (CP)")) {
                            fru.ChassisPartNumber= s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Chassis Serial Number (CS)")) {
                            fru.ChassisSerialNumber= s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Board mfg. Date/Time (BDT)")) {
                            fru.BoardMfgDatetime = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Board Manufacturer Name (BM)")) {
                            fru.BoardManufacturerName = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Board Product Name (BPN)")) {
                            fru.BoardProductName = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Board Serial Number (BS)")) {
                            fru.BoardSerialNumber = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Board Part Number (BP)")) {
                            fru.BoardPartNumber = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Product Manufacturer Name (PM)")) {
                            fru.ProductManufacturerName = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Product Name (PN)")) {
                            fru.ProductName = s[1].Trim();
                        } 
                        else if (s[0].Trim().Equals("Product PartModel Number (PPM)")) {
                            fru.ProductPartModelNumber = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Product Version (PV)")) {
                            fru.ProductVersion = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Product Serial Number (PS)")) {
                            fru.ProductSerialNumber = s[1].Trim();
                        }
                        else if (s[0].Trim().Equals("Product Asset Tag (PAT)")) {
                            fru.ProductAssetTag = s[1].Trim();
                        }
                    }
                }
                // The new item replaces the cache even if no key matched, so later calls without
                // force return it unchanged.
                _frus = fru;
            }
            return _frus;
        }
        public LanCfgItem BMCLan(bool force = false)
        {
            //# BMC Lan details
            if (force == true || _bmclan == null)
            {
                // Four separate tool runs fetch address, MAC, gateway and netmask, each in its own
                // process; each run finishes before the next starts, because runTELRAVOCommand
                // reads the output to its end.
                LanCfgItem lcg = new LanCfgItem();
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan ip";
                MeldaTro tool = new MeldaTro();
                List<string> returnvalue_list = null ;
                returnvalue_list = tool.runTELRAVOCommand(args, 3);
                args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan mac";
                MeldaTro tool2 = new MeldaTro();
                List<string> returnvalue_list2 = null;
                returnvalue_list2 = tool2.runTELRAVOCommand(args, 3);
                args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan gateway";
                MeldaTro tool3 = new MeldaTro();
                List<string> returnvalue_list3 = null;
                returnvalue_list3 = tool3.runTELRAVOCommand(args, 3);

                args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi lan netmask";
                MeldaTro tool4 = new MeldaTro();
                List<string> returnvalue_list4 = null;
                returnvalue_list4 = tool4.runTELRAVOCommand(args, 3);
                // Each loop assigns every output line in turn, so the property ends with the last
                // line, e.g. output ["x", "y"] gives "y"; empty output leaves it as LanCfgItem
                // initializes it.
                foreach (string ipadr in returnvalue_list)
                {
                    lcg.LanIP = ipadr;
                }
                foreach (string mac in returnvalue_list2)
                {
                    lcg.LanMAC = mac;
                }
                foreach (string gw in returnvalue_list3)
                {
                    lcg.LanGateway = gw;
                }
                foreach (string netmask in returnvalue_list4)
                {
                    lcg.LanNetmask = netmask;
                }
                _bmclan = lcg;
            }
            return _bmclan;
        }
        /// <summary>
        /// Runs the version query on every call, whatever force is, and stores the results on data
        /// instead of returning them; FWVer and IPMIVer keep their old values when no matching line
        /// appears.
        /// </summary>
        public void VERs(bool force = false)
        {
            //# ipmi version
            string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " ipmi ver";
            MeldaTro tool5 = new MeldaTro();
            var returnvalue_list5 = tool5.runTELRAVOCommand(args, 3);
            for (int i = 0; i < returnvalue_list5.Count; i++)
            {
                if (i >= 0 && !returnvalue_list5[i].Equals("") && !returnvalue_list5[i].Contains("Can't"))
                {
                    // The value is the trimmed text between the first and second '=' of a matching
                    // line.
                    string[] s = returnvalue_list5[i].Split('=');
                    if (s[0].Trim().Equals("Firmware Revision")){
                        data.FWVer = s[1].Trim();
                    }
                    else if (s[0].Trim().Equals("IPMI Version")){
                        data.IPMIVer = s[1].Trim();
                    }
                }
            }
        }
        public FanItem Fan(bool force = false)
        {
            //# fan mode
            if (force == true || _fan == null)
            {
                FanItem fan = new FanItem();
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted))  + " ipmi fan";
                MeldaTro tool = new MeldaTro();
                var returnvalue_list = tool.runTELRAVOCommand(args, 3);
                // The flags are the strings "true" and "false", not booleans; each starts as
                // "false" and turns "true" only when the exact numbered line for that mode
                // appears.
                fan.CurrentMode = "";
                fan.SupportStandard = "false";
                fan.SupportFull = "false";
                fan.SupportOptimal = "false";
                fan.SupportPUE2 = "false";
                fan.SupportHeavyIO = "false";
                fan.SupportPUE3 = "false";
                for (int i = 0; i < returnvalue_list.Count; i++)
                {
                    if (i >= 0 && !returnvalue_list[i].Equals("") && !returnvalue_list[i].Contains("Can't"))
                    {
                        // The mode line is matched without regard to case, while the support lines
                        // below must match exactly after trimming.
                        if (returnvalue_list[i].ToLower().Contains("current fan speed mode is"))
                        {
                            // Splitting on both brackets must give exactly three pieces: e.g.
                            // "Current fan speed mode is [Full]" gives "Current fan speed mode is
                            // ", "Full" and "", so the mode is the bracketed text. Any other shape
                            // leaves CurrentMode empty.
                            var splitlist = returnvalue_list[i].Split('[', ']');
                            if (splitlist.Count() == 3)
                            {
                                fan.CurrentMode = splitlist[1];
                            }
                        }
                        else if (returnvalue_list[i].Trim().Equals("0: Standard Speed") )
                        {
                            fan.SupportStandard = "true";
                        }
                        else if (returnvalue_list[i].Trim().Equals("1: Full Speed"))
                        {
                            fan.SupportFull = "true";
                        }
                        else if (returnvalue_list[i].Trim().Equals("2: Optimal Speed"))
                        {
                            fan.SupportOptimal = "true";
                        }
                        else if (returnvalue_list[i].Trim().Equals("3: PUE2 Optimal Speed"))
                        {
                            fan.SupportPUE2 = "true";
                        }
                        else if (returnvalue_list[i].Trim().Equals("4: Heavy IO Speed"))
                        {
                            fan.SupportHeavyIO = "true";
                        }
                        else if (returnvalue_list[i].Trim().Equals("5: PUE3 Optimal Speed"))
                        {
                            fan.SupportPUE3 = "true";
                        }
                    }
                }
                // The new item replaces the cache even if the output held none of the expected
                // lines.
                _fan = fan;
            }
            return _fan;
        }
        /// <summary>
        /// The "No Node product key activated" line ends parsing, which yields an empty list. Every
        /// other line gives key name, then status (empty when the line has no space).
        /// </summary>
        public List<NodekeyItem> NODEKEYs(bool force = false)
        {
            // Cached like the other queries: without force, the earlier result is returned, even
            // an empty list.
            if (force == true || _nodekeys == null)
            {
                List<NodekeyItem> lnk = new List<NodekeyItem>();
                string args = data.IP + " " + MeldaTro.QuoteArgument(data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(data._Encrypted)) + " nodekey list";
                MeldaTro tool = new MeldaTro();
                var returnvalue_list = tool.runTELRAVOCommand(args, 3);
                for (int i = 0; i < returnvalue_list.Count; i++)
                {
                    if (returnvalue_list[i].Equals("No Node product key activated"))
                    {
                        break;
                    }
                    if (i >= 0 && !returnvalue_list[i].Equals("") && !returnvalue_list[i].Contains("Can't"))
                    {
                        // The split is on single spaces, so with two spaces between name and
                        // status the second piece is empty, and so is the status.
                        var splitlist = returnvalue_list[i].Split(' ');
                        NodekeyItem nk = new NodekeyItem();
                        nk.KeyName = splitlist[0];
                        nk.NodekeyStatus = splitlist.Length > 1 ? splitlist[1] : "";
                        lnk.Add(nk);
                    }
                }
                _nodekeys = lnk;
            }
            return _nodekeys;
        }
    }
}
