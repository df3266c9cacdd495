/*
 * Models network management controllers and gathers their state by running text commands through
 * MeldaTro.runTELRAVOCommand and parsing the lines it returns. BMCDevice keeps one controller's
 * address and credentials in an IPMIItem, either looked up through IPMIcfg or passed in. Each
 * query builds a command from the address, the quoted user, the quoted decrypted password and a
 * subcommand, then caches the parsed result until it is called with force. BMCDevices holds a list
 * of devices and runs one probe or query per device on its own thread. Active(true), usually
 * through init, must run before FetchData, which skips every device whose cached flag is still
 * false.
 */
namespace com.Eldeto.MeldaTro
{
    using com.Eldeto.Log;
    using com.Eldeto.Utilities;
    using com.eldeto.scom.SOLNETORClass;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class BMCDevice
    {
        /// <summary>
        /// Holds the address and credentials, plus the values that Active, ACPIPowerState and VERs
        /// store directly instead of in fields of their own.
        /// </summary>
        private IPMIItem _data;
        /// <summary>
        /// False until Active(true) runs; Active(false) only returns this value.
        /// </summary>
        private bool _active;
        private List<SensorItem> _sensors;
        private FRUItem _frus;
        private LanCfgItem _bmclan;
        private FanItem _fan;
        private List<NodekeyItem> _nodekeys;

        public IPMIItem data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
            }
        }

        /// <summary>
        /// Credentials come from the IPMI config file, so an address missing from it gets the
        /// default account.
        /// </summary>
        public BMCDevice(string ip)
        {
            IPMIcfg cfg = new IPMIcfg();
            this._data = new IPMIItem();
            this._data.IP = ip;
            this._data._Username = cfg.User(ip);
            this._data._Encrypted = cfg.Encrypted(ip);
        }

        /// <summary>
        /// Takes the password already encrypted, not as plain text; it is decrypted each time a
        /// command is built.
        /// </summary>
        public BMCDevice(string ip, string user, string encrypted)
        {
            this._data = new IPMIItem();
            this._data.IP = ip;
            this._data._Username = user;
            this._data._Encrypted = encrypted;
        }

        public bool Active(bool force = false)
        {
            if (force)
            {
                bool found = false;
                MeldaTro tool = new MeldaTro();
                string cmd = "127.0.0.1 " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " find " + this._data.IP + " " + this._data.IP + " 255.255.255.255";
                List<string> results = tool.runTELRAVOCommand(cmd, 3);
                // Cleared first, so a device that no longer answers does not keep an old version.
                this._data.Version = "";
                // The first and last output lines are skipped; with fewer than three lines the
                // loop never runs and the device is marked inactive.
                for (int i = 1; i < (results.Count - 1); i++)
                {
                    // A space is appended so that a blank line or a line with only an address
                    // still splits; an address alone gives an empty version.
                    string line = results[i].Trim() + " ";
                    if (line.Substring(0, line.IndexOf(" ")).Trim().Equals(this._data.IP.Trim()))
                    {
                        // Everything after the first space becomes the version: a line "<address>
                        // ab 12" gives "ab 12".
                        this._data.Version = line.Substring(line.IndexOf(" "), line.Length - line.IndexOf(" ")).Trim();
                        found = true;
                        break;
                    }
                }
                // Only a forced probe updates the flag, which keeps its value until the next
                // forced call.
                this._active = found;
            }
            return this._active;
        }

        public List<SensorItem> Sensors(bool force = false)
        {
            if (force || (this._sensors == null))
            {
                List<SensorItem> list = new List<SensorItem>();
                MeldaTro tool = new MeldaTro();
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi sensor --full";
                List<string> results = tool.runTELRAVOCommand(cmd, 3);
                // Lines before index 4, blank lines and lines containing "Can't" are treated as
                // non-data and skipped.
                for (int i = 0; i < results.Count; i++)
                {
                    if (((i >= 4) && !results[i].Equals("")) && !results[i].Contains("Can't"))
                    {
                        string[] item = results[i].Split(new char[] { '|' });
                        SensorItem sensor = new SensorItem();
                        // Ten '|'-separated fields carry thresholds in fields 5 to 8, and six
                        // fields carry only status, id, number, name and reading; field 3 fills
                        // both Name and Sensor. Rows with any other field count are still added,
                        // with no properties set by this loop.
                        if (item.Count<string>() == 10)
                        {
                            sensor.Name = item[3];
                            sensor.SensorStatus = item[0];
                            sensor.SensorID = item[1];
                            sensor.SensorNum = item[2];
                            sensor.Sensor = item[3];
                            sensor.Reading = item[4];
                            sensor.LowNR = item[5];
                            sensor.LowCT = item[6];
                            sensor.HighCT = item[7];
                            sensor.HighNR = item[8];
                        }
                        else if (item.Count<string>() == 6)
                        {
                            sensor.Name = item[3];
                            sensor.SensorStatus = item[0];
                            sensor.SensorID = item[1];
                            sensor.SensorNum = item[2];
                            sensor.Sensor = item[3];
                            sensor.Reading = item[4];
                        }
                        list.Add(sensor);
                    }
                }
                // The finished list replaces the old one in a single assignment, so readers never
                // see a partly filled list.
                this._sensors = list;
            }
            return this._sensors;
        }

        public string ACPIPowerState(bool force = false)
        {
            // The state is cached in the IPMIItem itself, with an empty string meaning not yet
            // read, so a query that finds no status line runs again on the next call.
            if (force || this._data.ACPIPowerState.Equals(""))
            {
                string state = "";
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi acpi";
                List<string> results = new MeldaTro().runTELRAVOCommand(cmd, 3);
                for (int i = 0; i < results.Count; i++)
                {
                    string[] strArray2 = results[i].Split(new char[] { ':' });
                    // Lines are split at ':' and the last "ACPI Power Status" line wins. Only the
                    // text between the first and second colon is kept.
                    if (strArray2[0].Trim().Equals("ACPI Power Status"))
                    {
                        state = strArray2[1].Trim();
                    }
                }
                this._data.ACPIPowerState = state;
            }
            return this._data.ACPIPowerState;
        }

        public FRUItem FRUs(bool force = false)
        {
            if (force || (this._frus == null))
            {
                FRUItem item = new FRUItem();
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi fru";
                List<string> results = new MeldaTro().runTELRAVOCommand(cmd, 3);
                // Only the chassis fields are preset to ""; board and product fields keep
                // FRUItem's defaults when their labels are missing.
                item.ChassisType = "";
                item.ChassisPartNumber = "";
                item.ChassisSerialNumber = "";
                for (int i = 0; i < results.Count; i++)
                {
                    if (((i >= 1) && !results[i].Equals("")) && !results[i].Contains("Can't"))
                    {
                        // Each data line is "label = value", and the label must match exactly
                        // after trimming. A value that contains '=' is cut off at that character.
                        string[] strArray2 = results[i].Split(new char[] { '=' });
                        if (strArray2[0].Trim().Equals("Chassis Type (CT)"))
                        {
                            item.ChassisType = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Chassis Part Number (CP)"))
                        {
                            item.ChassisPartNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Chassis Serial Number (CS)"))
                        {
                            item.ChassisSerialNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Board mfg. Date/Time (BDT)"))
                        {
                            item.BoardMfgDatetime = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Board Manufacturer Name (BM)"))
                        {
                            item.BoardManufacturerName = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Board Product Name (BPN)"))
                        {
                            item.BoardProductName = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Board Serial Number (BS)"))
                        {
                            item.BoardSerialNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Board Part Number (BP)"))
                        {
                            item.BoardPartNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product Manufacturer Name (PM)"))
                        {
                            item.ProductManufacturerName = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product Name (PN)"))
                        {
                            item.ProductName = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product PartModel Number (PPM)"))
                        {
                            item.ProductPartModelNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product Version (PV)"))
                        {
                            item.ProductVersion = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product Serial Number (PS)"))
                        {
                            item.ProductSerialNumber = strArray2[1].Trim();
                        }
                        else if (strArray2[0].Trim().Equals("Product Asset Tag (PAT)"))
                        {
                            item.ProductAssetTag = strArray2[1].Trim();
                        }
                    }
                }
                this._frus = item;
            }
            return this._frus;
        }

        public LanCfgItem BMCLan(bool force = false)
        {
            if (force || (this._bmclan == null))
            {
                LanCfgItem item = new LanCfgItem();
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi lan ip";
                // Four separate commands fetch address, MAC, gateway and netmask, and each one
                // decrypts the password again.
                List<string> results = new List<string>();
                results = new MeldaTro().runTELRAVOCommand(cmd, 3);
                cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi lan mac";
                List<string> list2 = new List<string>();
                list2 = new MeldaTro().runTELRAVOCommand(cmd, 3);
                cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi lan gateway";
                List<string> list3 = new List<string>();
                list3 = new MeldaTro().runTELRAVOCommand(cmd, 3);
                cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi lan netmask";
                List<string> list4 = new List<string>();
                list4 = new MeldaTro().runTELRAVOCommand(cmd, 3);
                // Each loop leaves its field set to the last line of that command's output; empty
                // output leaves the field at its default.
                foreach (string str2 in results)
                {
                    item.LanIP = str2;
                }
                foreach (string str3 in list2)
                {
                    item.LanMAC = str3;
                }
                foreach (string str4 in list3)
                {
                    item.LanGateway = str4;
                }
                foreach (string str5 in list4)
                {
                    item.LanNetmask = str5;
                }
                this._bmclan = item;
            }
            return this._bmclan;
        }

        /// <summary>
        /// Runs the query on every call whatever force is, and writes the firmware and IPMI
        /// versions into data instead of a cached field. It returns nothing.
        /// </summary>
        public void VERs(bool force = false)
        {
            string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi ver";
            List<string> results = new MeldaTro().runTELRAVOCommand(cmd, 3);
            for (int i = 0; i < results.Count; i++)
            {
                if (((i >= 0) && !results[i].Equals("")) && !results[i].Contains("Can't"))
                {
                    string[] strArray2 = results[i].Split(new char[] { '=' });
                    if (strArray2[0].Trim().Equals("Firmware Revision"))
                    {
                        this._data.FWVer = strArray2[1].Trim();
                    }
                    else if (strArray2[0].Trim().Equals("IPMI Version"))
                    {
                        this._data.IPMIVer = strArray2[1].Trim();
                    }
                }
            }
        }

        public FanItem Fan(bool force = false)
        {
            if (force || (this._fan == null))
            {
                FanItem item = new FanItem();
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " ipmi fan";
                List<string> results = new MeldaTro().runTELRAVOCommand(cmd, 3);
                item.CurrentMode = "";
                // Support flags are the strings "false" and "true", not booleans. A mode counts as
                // supported only when its exact numbered line appears.
                item.SupportStandard = "false";
                item.SupportFull = "false";
                item.SupportOptimal = "false";
                item.SupportPUE2 = "false";
                item.SupportHeavyIO = "false";
                item.SupportPUE3 = "false";
                for (int i = 0; i < results.Count; i++)
                {
                    if (((i >= 0) && !results[i].Equals("")) && !results[i].Contains("Can't"))
                    {
                        if (results[i].ToLower().Contains("current fan speed mode is"))
                        {
                            // Splitting on both brackets yields three parts only when the line
                            // holds one bracketed value: "Current fan speed mode is [ Full ]"
                            // gives " Full ", untrimmed. Any other shape leaves CurrentMode empty.
                            string[] strArray2 = results[i].Split(new char[] { '[', ']' });
                            if (strArray2.Count<string>() == 3)
                            {
                                item.CurrentMode = strArray2[1];
                            }
                        }
                        else if (results[i].Trim().Equals("0: Standard Speed"))
                        {
                            item.SupportStandard = "true";
                        }
                        else if (results[i].Trim().Equals("1: Full Speed"))
                        {
                            item.SupportFull = "true";
                        }
                        else if (results[i].Trim().Equals("2: Optimal Speed"))
                        {
                            item.SupportOptimal = "true";
                        }
                        else if (results[i].Trim().Equals("3: PUE2 Optimal Speed"))
                        {
                            item.SupportPUE2 = "true";
                        }
                        else if (results[i].Trim().Equals("4: Heavy IO Speed"))
                        {
                            item.SupportHeavyIO = "true";
                        }
                        else if (results[i].Trim().Equals("5: PUE3 Optimal Speed"))
                        {
                            item.SupportPUE3 = "true";
                        }
                    }
                }
                this._fan = item;
            }
            return this._fan;
        }

        /// <summary>
        /// Each key line reads "name status", split on single spaces. A line without a space is a
        /// key with an empty status.
        /// </summary>
        public List<NodekeyItem> NODEKEYs(bool force = false)
        {
            if (force || (this._nodekeys == null))
            {
                List<NodekeyItem> list = new List<NodekeyItem>();
                string cmd = this._data.IP + " " + MeldaTro.QuoteArgument(this._data._Username) + " " + MeldaTro.QuoteArgument(AEScrypto.Decrypt(this._data._Encrypted)) + " nodekey list";
                List<string> results = new MeldaTro().runTELRAVOCommand(cmd, 3);
                for (int i = 0; i < results.Count; i++)
                {
                    // This message ends parsing with the keys gathered so far, so the list is
                    // empty when the message comes first.
                    if (results[i].Equals("No Node product key activated"))
                    {
                        break;
                    }
                    if (((i >= 0) && !results[i].Equals("")) && !results[i].Contains("Can't"))
                    {
                        string[] strArray2 = results[i].Split(new char[] { ' ' });
                        NodekeyItem item = new NodekeyItem();
                        item.KeyName = strArray2[0];
                        item.NodekeyStatus = strArray2.Length > 1 ? strArray2[1] : "";
                        list.Add(item);
                    }
                }
                this._nodekeys = list;
            }
            return this._nodekeys;
        }
    }

    public class BMCDevices
    {
        /// <summary>
        /// Created lazily by BMCs; the setter ignores null, so outside code cannot reset this to
        /// null.
        /// </summary>
        private List<BMCDevice> bmcs;

        public List<BMCDevice> BMCs
        {
            get
            {
                if (this.bmcs == null)
                {
                    this.bmcs = new List<BMCDevice>();
                }
                return this.bmcs;
            }
            set
            {
                if (value != null)
                {
                    this.bmcs = value;
                }
            }
        }

        /// <summary>
        /// Matches the exact, untrimmed address. The loop does not stop at a match, so with
        /// duplicate addresses the last one is returned, and null when none matches.
        /// </summary>
        public BMCDevice item(string ip)
        {
            BMCDevice device = null;
            foreach (BMCDevice device2 in this.BMCs)
            {
                if (device2.data.IP.Equals(ip))
                {
                    device = device2;
                }
            }
            return device;
        }

        public void Remove(string ip)
        {
            foreach (BMCDevice device in this.BMCs)
            {
                if (device.data.IP.Equals(ip))
                {
                    // Returning right after Remove is required, because continuing a foreach over
                    // a modified list throws InvalidOperationException. Only the first matching
                    // device is removed.
                    this.BMCs.Remove(device);
                    return;
                }
            }
        }

        public void init()
        {
            try
            {
                List<Thread> list = new List<Thread>();
                foreach (BMCDevice device in this.BMCs)
                {
                    // A copy per iteration, so each lambda probes its own device.
                    BMCDevice dev = device;
                    // One thread per device, so slow or unreachable controllers are probed in
                    // parallel.
                    Thread item = new Thread(() => dev.Active(true));
                    item.Start();
                    list.Add(item);
                }
                foreach (Thread thread2 in list)
                {
                    // Each Join waits at most 60 seconds, one thread after another. A thread still
                    // running after its wait keeps going after this method returns, and it sets
                    // the flag whenever Active finishes.
                    thread2.Join(60000);
                }
            }
            catch (Exception exception)
            {
                // Only exceptions raised on this thread, while starting or joining threads, reach
                // this handler. Logging at Error passes writeLog's module filter whatever
                // DebugModule holds.
                MyLog.writeLog("meldatro", "Exception " + Environment.NewLine + exception.StackTrace + " " + Environment.NewLine + "[" + exception.Message + "]", MyLog.LogLevel.Error, true);
            }
        }

        /// <summary>
        /// datatype selects one query: "sensor", "acpipower", "fru", "lan", "version", "fan" or
        /// "nodekey", and any other string starts no thread. Unlike the query methods, force
        /// defaults to true here.
        /// </summary>
        public void FetchData(string datatype, bool force = true)
        {
            try
            {
                List<Thread> list = new List<Thread>();
                foreach (BMCDevice device in this.BMCs)
                {
                    BMCDevice dev = device;
                    // Uses the flag cached by the last forced probe and does not probe again.
                    if (!dev.Active(false))
                    {
                        continue;
                    }
                    if (datatype.Equals("sensor"))
                    {
                        Thread item = new Thread(() => dev.Sensors(force));
                        item.Start();
                        list.Add(item);
                    }
                    if (datatype.Equals("acpipower"))
                    {
                        Thread thread2 = new Thread(() => dev.ACPIPowerState(force));
                        thread2.Start();
                        list.Add(thread2);
                    }
                    if (datatype.Equals("fru"))
                    {
                        Thread thread3 = new Thread(() => dev.FRUs(force));
                        thread3.Start();
                        list.Add(thread3);
                    }
                    if (datatype.Equals("lan"))
                    {
                        Thread thread4 = new Thread(() => dev.BMCLan(force));
                        thread4.Start();
                        list.Add(thread4);
                    }
                    if (datatype.Equals("version"))
                    {
                        Thread thread5 = new Thread(() => dev.VERs(force));
                        thread5.Start();
                        list.Add(thread5);
                    }
                    if (datatype.Equals("fan"))
                    {
                        Thread thread6 = new Thread(() => dev.Fan(force));
                        thread6.Start();
                        list.Add(thread6);
                    }
                    // The last case inverts the test and continues, so only "nodekey" reaches the
                    // thread start below.
                    if (!datatype.Equals("nodekey"))
                    {
                        continue;
                    }
                    Thread thread7 = new Thread(() => dev.NODEKEYs(force));
                    thread7.Start();
                    list.Add(thread7);
                }
                foreach (Thread thread8 in list)
                {
                    // Waits up to 60 seconds per thread in turn; results from threads still
                    // running afterwards arrive in the device caches later.
                    thread8.Join(60000);
                }
            }
            catch (Exception exception)
            {
                MyLog.writeLog("meldatro", "Exception " + Environment.NewLine + exception.StackTrace + " " + Environment.NewLine + "[" + exception.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
