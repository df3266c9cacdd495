/*
 * Polls the configured IPMI baseboard management controllers and reports what it finds to the
 * management server as discovery objects and as health events. OnStart registers the connector
 * object, creates the event provider and starts a one-shot timer with a 1 ms interval, so the
 * first pass runs almost at once. Each OnCollectData pass runs SyncIPMI, then reads the next
 * interval from the INI file and restarts the timer unless the service is paused. SyncIPMI builds
 * a device list from IPMIcfg, fetches several data categories, turns each device and its parts
 * into objects and commits the new ones in one batch. The Raise methods share the static
 * eventProvider, so OnStart must run before any of them is called.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Net;


using System.Windows.Forms;
using System.Threading;
using System.Timers;
using System.Diagnostics;
using com.Eldeto.Log;
using com.eldeto.scom.SELLEZOSerialization;
using System.Diagnostics.Eventing;

using com.eldeto.scom.SOLNETORClass;
using com.eldeto.scom.SMCOMAPI;

using Microsoft.EnterpriseManagement.ConnectorFramework;

using Microsoft.EnterpriseManagement.Common;

using com.Eldeto.MeldaTro;


namespace SSM_SCOM_Connector_Service
{
    public partial class SMCSSCS : ServiceBase
    {
        /// <summary>
        /// The byte values follow the standard ETW level numbers and are passed as the level of
        /// each EventDescriptor; a lower number means a more severe event.
        /// </summary>
        private enum EventLevel : byte
        {
            LogAlways = 0,
            Critical = 1,
            Error = 2,
            Warning = 3,
            Informational = 4,
            Verbose = 5
        }

        public string LOG_NAME;
        public string ERR_LOG_NAME;
        public string mpPath;

        /// <summary>
        /// 120000 ms is 120 s, which is also the lower bound that OnCollectData applies to the
        /// interval read from the INI file.
        /// </summary>
        private int mUpdateFreq = 120000;

        /// <summary>
        /// The field is static so the static Raise methods can reach it. It is null until OnStart
        /// creates it and is closed in OnStop.
        /// </summary>
        private static EventProvider eventProvider;

        public static ListView lvSCOMdmsBuffer = new ListView();
        public static ListView lvSCOMssmBuffer = new ListView();
        public static ListView lvSCOMhostBuffer = new ListView();
        public static ListView lvSCOMserviceBuffer = new ListView();
        public static ListView lvSCOMnodepkBuffer = new ListView();

        public static ListView lvSCOMipmiBuffer = new ListView();

        /// <summary>
        /// With AutoReset false the timer fires once per Start, so collection passes never overlap;
        /// each pass restarts the timer itself when it ends.
        /// </summary>
        private System.Timers.Timer mIPMIMonitor;
        /// <summary>
        /// The flag is volatile because the service control thread writes it and the timer's
        /// thread-pool thread reads it at the end of each pass.
        /// </summary>
        private volatile bool mPaused;
        private static DateTime starttime;

        /// <summary>
        /// The constructor only creates the timer; the Elapsed handler is attached later, in
        /// OnStart.
        /// </summary>
        public SMCSSCS()
        {
            InitializeComponent();
          
            mIPMIMonitor = new System.Timers.Timer();
            mIPMIMonitor.AutoReset = false;
        }
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
        }

        protected override void OnStart(string[] args)
        {
            MyLog.writeLog("IPMIConnector", "OnStart", MyLog.LogLevel.Information);
            eventProvider = new EventProvider(new Guid("{E58F0EBC-0309-4DAF-BEA9-7487A149FD5A}"));

            // This call runs synchronously before the timer starts. It logs its own exceptions
            // instead of throwing them, so the service still starts if the call fails.
            SyncConnector();

            mIPMIMonitor.Elapsed += new ElapsedEventHandler(OnCollectData);

            // A 1 ms interval starts the first collection right away; every later interval is set
            // by OnCollectData from the INI value.
            mIPMIMonitor.Interval = 1;
            mIPMIMonitor.Start();

            base.OnStart(args);

        }

        protected override void OnPause()
        {

            MyLog.writeLog("IPMIConnector", "OnPause", MyLog.LogLevel.Information);

            // The flag is set before Stop, so a pass that is still running when the pause arrives
            // does not restart the timer.
            mPaused = true;
            mIPMIMonitor.Stop();

            base.OnPause();

        }

        protected override void OnContinue()
        {
            MyLog.writeLog("IPMIConnector", "OnContinue", MyLog.LogLevel.Information);

            // The connector object is registered again on resume, in the same way as on start.
            SyncConnector();

            mIPMIMonitor.Interval = mUpdateFreq;

            // As in OnStart, a 1 ms interval starts a collection pass right after the resume
            // instead of after a full period.
            mIPMIMonitor.Interval = 1;
            mPaused = false;
            mIPMIMonitor.Start();

            base.OnContinue();
        }

        protected override void OnStop()
        {
            MyLog.writeLog("IPMIConnector", "OnStop", MyLog.LogLevel.Information);

            mIPMIMonitor.Stop();
            mIPMIMonitor.Close();
            mIPMIMonitor.Dispose();

            eventProvider.Close();

            base.OnStop();
        }

        /// <summary>
        /// Maps the three known type codes to event ids; for example, "1040002" gives 40002. Any
        /// other string, including null, falls through to 0xDEAD.
        /// </summary>
        private static int Type2EventID(string Type)
        {
            switch (Type)
            {
                case "1020001":
                    return 20001;
                case "1040001":
                    return 40001;
                case "1040002":
                    return 40002;
            };
            return 0xDEAD;
        }

        /// <summary>
        /// Maps severity strings "-1" to "4" onto levels, where a higher severity gives a more
        /// severe level; for example, "3" gives Error (2). Unknown values and null give LogAlways
        /// (0).
        /// </summary>
        private static byte Severity2Level(string Severity)
        {
            switch(Severity)
            {
                case "-1":
                    return (byte)EventLevel.LogAlways;
                case "0":
                    return (byte)EventLevel.Verbose;
                case "1":
                    return (byte)EventLevel.Informational;
                case "2":
                    return (byte)EventLevel.Warning;
                case "3":
                    return (byte)EventLevel.Error;
                case "4":
                    return (byte)EventLevel.Critical;
            };
            return (byte)EventLevel.LogAlways;
        }

        /// <summary>
        /// Matching is case-sensitive: "Fail" gives Critical (1) but "FAIL" falls through to
        /// LogAlways (0). For example, "UNREACHABLE" gives Warning (3) and "UP" gives Informational
        /// (4).
        /// </summary>
        private static byte Status2Level(string Status)
        {
            switch (Status)
            {
                case "OK":
                case "UP":
                    return (byte)EventLevel.Informational;
                case "WARNING":
                case "UNREACHABLE":
                case "UNKNOWN":
                    return (byte)EventLevel.Warning;
                case "CRITICAL":
                case "Fail":
                case "DOWN":
                    return (byte)EventLevel.Critical;
            };
            return (byte)EventLevel.LogAlways;
        }

        public static void RaiseServiceStatusEvent(string SSM_IP, string HostOID, string ServiceOID, string Status)
        {
            // Event 10003 uses version 1, channel 17 and a level derived from Status. Its payload
            // is SSM_IP, HostOID, ServiceOID, a UTC timestamp formatted with the current culture,
            // and Status, in that order.
            System.Diagnostics.Eventing.EventDescriptor evt = new System.Diagnostics.Eventing.EventDescriptor(10003, 0x1, 17, Status2Level(Status), 0x00, 0x0, long.MinValue);
            // IsEnabled is false when no trace session is listening; in that case nothing is
            // written and nothing is logged.
            if (eventProvider.IsEnabled())
            {
                eventProvider.WriteEvent(ref evt, SSM_IP, HostOID, ServiceOID, DateTime.UtcNow.ToString(), Status);
            }
        }

        public static void RaiseHostStatusEvent(string SSM_IP, string HostOID, string Status)
        {
            // Event 10002 has the same layout as the service event, minus ServiceOID: SSM_IP,
            // HostOID, timestamp, Status.
            System.Diagnostics.Eventing.EventDescriptor evt = new System.Diagnostics.Eventing.EventDescriptor(10002, 0x1, 17, Status2Level(Status), 0x00, 0x0, long.MinValue);
            if (eventProvider.IsEnabled())
            {
                eventProvider.WriteEvent(ref evt, SSM_IP, HostOID, DateTime.UtcNow.ToString(), Status);
            }
        }

        public static void RaiseSsmStatusEvent(string IP, string Status)
        {
            // Event 10001 carries only the address, a timestamp and Status.
            System.Diagnostics.Eventing.EventDescriptor evt = new System.Diagnostics.Eventing.EventDescriptor(10001, 0x1, 17, Status2Level(Status), 0x00, 0x0, long.MinValue);
            if (eventProvider.IsEnabled())
            {
                if (eventProvider.WriteEvent(ref evt, IP, DateTime.UtcNow.ToString(), Status) == false)
                {
                    // GetLastWriteEventError reports why the last write failed, for example that
                    // the event was too big or that no buffer was free.
                    MyLog.writeLog("IPMIConnector", "RaiseSsmStatusEvent " + EventProvider.GetLastWriteEventError().ToString(), MyLog.LogLevel.Error);
                }
            }
        }

        public static void RaiseHealthStatusEvent(string Id, string Type, string Name, string Status)
        {
            // Event 5002 goes to channel 18 instead of 17 and has no timestamp. SyncIPMI calls it
            // with Type set to "IPMIDevice", "Sensor" or "Nodekey".
            System.Diagnostics.Eventing.EventDescriptor evt = new System.Diagnostics.Eventing.EventDescriptor(5002, 0x1, 18, Status2Level(Status), 0x00, 0x0, long.MinValue);

            if (eventProvider.IsEnabled())
            {
                if (eventProvider.WriteEvent(ref evt, Id, Type, Name, Status) == false)
                {
                    MyLog.writeLog("IPMIConnector", "RaiseHealthStatusEvent " + EventProvider.GetLastWriteEventError().ToString(), MyLog.LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// IPMI Connector object checking
        /// </summary>
        public static void SyncConnector()
        {
            // The connector item always gets the same service name and the interval text "120".
            IPMIConnectorItem CONNECTOR = new IPMIConnectorItem();
            Stopwatch watch = Stopwatch.StartNew();

            try
            {
                CONNECTOR.ServiceName = "Eldeto.IPMI.Connector";
                CONNECTOR.Interval = "120";

                // Only an object reported as new is committed, so on later starts and resumes an
                // existing connector object is left as it is.
                EnterpriseManagementObject eMO = IPMIConnector.CreateObject(CONNECTOR);

                if (eMO.IsNew)
                {
                    eMO.Commit();
                }
                
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace and then swallowed, so OnStart and
                // OnContinue carry on after it.
                MyLog.writeLog("IPMIConnector", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
            }
            finally
            {
                // The elapsed time is logged whether or not the sync failed.
                watch.Stop();
                MyLog.writeLog("IPMIConnector", "SyncConnector elapsed [" + watch.ElapsedMilliseconds.ToString() + "]", MyLog.LogLevel.Timer);
            }
        }

        public static void SyncIPMI()
        {
            // Both objects are created on every call, so no device list is kept from one pass to
            // the next.
            IPMIcfg cfg = new IPMIcfg();
            BMCDevices bmcs = new BMCDevices();

            Stopwatch watch = Stopwatch.StartNew();

            try
            {

                bmcs.BMCs.Clear();

                foreach (IPMIItem it in cfg.Items)
                {
                    BMCDevice bm = new BMCDevice(it.IP, it._Username, it._Encrypted);
                    bmcs.BMCs.Add(bm);
                }

                // The devices are initialised only after all of them are added. Then seven data
                // categories are fetched for the whole list, and only after that are the
                // per-device accessors below used.
                bmcs.init();
                bmcs.FetchData("sensor", true);
                bmcs.FetchData("fru", true);
                bmcs.FetchData("lan", true);
                bmcs.FetchData("acpipower", true);
                bmcs.FetchData("fan", true);
                bmcs.FetchData("version", true);
                bmcs.FetchData("nodekey", true);

                EnterpriseManagementObject eMO;

                // The host name that DNS resolves for "LocalHost" is passed as the first argument
                // of every CreateObject call in this pass.
                string DmsName = Dns.GetHostEntry("LocalHost").HostName;

                // One batch collects the new objects from every device and is committed once at
                // the end. An exception inside the loop skips that commit, but health events
                // raised before the failure have already been written.
                IncrementalDiscoveryData data = new IncrementalDiscoveryData();

                foreach (BMCDevice bmc in bmcs.BMCs)
                {
                    eMO = SCOMIPMIDevice.CreateObject(DmsName, bmc.data);

                    // The created object's id is written back into the device data, so the health
                    // event below refers to the same id.
                    bmc.data.Id = eMO.Id;
                    if (eMO.IsNew)
                    {
                        data.Add(eMO);
                    }

                    // An active device reports "OK" and an inactive one "Fail"; Status2Level turns
                    // these into Informational (4) and Critical (1).
                    RaiseHealthStatusEvent(bmc.data.Id.ToString(), "IPMIDevice", bmc.data.IP, bmc.Active(false) ? "OK" : "Fail");

                    // Fan, LAN, FRU, sensor and node key objects are built only for an active
                    // device. An inactive device yields just its own object and a "Fail" event.
                    if (bmc.Active(false) == true)
                    {
                        eMO = SCOMIPMIFan.CreateObject(DmsName, bmc.data.IP, bmc.Fan(false));
                        bmc.Fan(false).Id = eMO.Id;
                        if (eMO.IsNew)
                        {
                            data.Add(eMO);
                        }

                        eMO = SCOMIPMILanCfg.CreateObject(DmsName, bmc.data.IP, bmc.BMCLan(false));
                        bmc.BMCLan(false).Id = eMO.Id;
                        if (eMO.IsNew)
                        {
                            data.Add(eMO);
                        }

                        eMO = SCOMIPMIFRU.CreateObject(DmsName, bmc.data.IP, bmc.FRUs(false));
                        bmc.FRUs(false).Id = eMO.Id;
                        if (eMO.IsNew)
                        {
                            data.Add(eMO);
                        }

                        // Sensors
                        foreach (SensorItem s in bmc.Sensors(false))
                        {
                            // A sensor whose status is empty or all whitespace gets no object and
                            // no event. Any other status is passed on as it is, so a value
                            // Status2Level does not know is reported at LogAlways (0).
                            if (s.SensorStatus.Trim().Equals("") == false)
                            {
                                eMO = SCOMIPMISensor.CreateObject(DmsName, bmc.data.IP, s);
                                s.Id = eMO.Id;
                                if (eMO.IsNew)
                                {
                                    data.Add(eMO);
                                }

                                RaiseHealthStatusEvent(s.Id.ToString(), "Sensor", s.Sensor, s.SensorStatus);
                            }
                        }

                        // Nodekeys
                        foreach (NodekeyItem n in bmc.NODEKEYs(false))
                        {
                            eMO = SCOMIPMINodekey.CreateObject(DmsName, bmc.data.IP, n);
                            n.Id = eMO.Id;
                            if (eMO.IsNew)
                            {
                                data.Add(eMO);
                            }

                            // Only the exact, case-sensitive text "Activated" counts as "OK"; any
                            // other node key status is reported as "Fail".
                            RaiseHealthStatusEvent(n.Id.ToString(), "Nodekey", n.KeyName, n.NodekeyStatus.Equals("Activated") ? "OK" : "Fail");
                        }
                    }

                }

                // The whole batch is committed in one call through OMCF.connector.
                data.Commit(OMCF.connector);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the finally block in OnCollectData
                // still schedules the next pass.
                MyLog.writeLog("IPMIConnector", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
            }
            finally
            {
                watch.Stop();
                MyLog.writeLog("IPMIConnector", "SyncIPMI elapsed [" + watch.ElapsedMilliseconds.ToString() + "]", MyLog.LogLevel.Timer);
            }
        }

        /// <summary>
        /// Runs on the timer's thread for each pass. The try/finally makes sure the next pass is
        /// scheduled even if SyncIPMI throws.
        /// </summary>
        private void OnCollectData(object sender, EventArgs e)
        {
            mIPMIMonitor.Stop();
            starttime = DateTime.Now;
            MyLog.writeLog("IPMIConnector", "IPMI Montoring Start: " + starttime.ToString(), MyLog.LogLevel.Information);

            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                SyncIPMI();
            }
            finally
            {
                watch.Stop();
                // Elapsed time is logged in whole seconds using integer division; for example,
                // 2500 ms is logged as "2".
                MyLog.writeLog("IPMIConnector", "IPMI Montoring Done: " + DateTime.Now.ToString() + " Elapsed:" + (watch.ElapsedMilliseconds / 1000).ToString(), MyLog.LogLevel.Timer);
                // A missing, empty or non-numeric entry leaves 0, which the clamp below raises to
                // 120.
                int interval;
                // The INI value is read in seconds.
                int.TryParse(MyLog.ReadIni("Config", "IPMIInterval"), out interval);

                // For example, "30" is raised to 120 and "7200" is cut to 3600, while "900" is
                // kept as it is.
                if (interval < 120) interval = 120;
                else if (interval > 3600) interval = 3600;

                // The seconds are converted to milliseconds; the largest possible value,
                // 3,600,000, fits in an int.
                mIPMIMonitor.Interval = interval * 1000;
                // A pass that ends while the service is paused leaves the timer to OnContinue.
                if (!mPaused) mIPMIMonitor.Start();
            }
        }
    }
}
