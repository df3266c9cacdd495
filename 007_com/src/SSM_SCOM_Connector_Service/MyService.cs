/*
 * Runs a Windows service that periodically copies data from SSM servers into Operations Manager
 * objects and reports their status as ETW events. OnStart registers the connector object, creates
 * the static EventProvider and starts a one-shot timer. Each timer pass in OnCollectData calls
 * TELBERIAApi.InitSSMData and then SyncSSM, and restarts the timer afterwards unless the service
 * is paused. SyncSSM walks the static SSM, host and service buffers filled by TELBERIAApi, gets a
 * SCOM object for each item, commits the new ones and raises a status event; objects already in
 * SCOM but absent from the buffers are then reported UNREACHABLE. The Raise methods share the
 * static eventProvider, so OnStart must run before any of them, and OnStop closes it.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Timers;
using System.Diagnostics.Eventing;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using com.Eldeto.Log;
using com.eldeto.scom;
using com.eldeto.scom.SMCOMAPI;
using SOLNETORClass = com.eldeto.scom.SOLNETORClass;
using SMCOMAPI = com.eldeto.scom.SMCOMAPI;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using com.Eldeto.TELBERIAApi;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Common;


namespace SSM_SCOM_Connector_Service
{
    /// <summary>
    /// Service object handed to ServiceBase.Run; the service control manager calls its On*
    /// overrides on a control thread, while OnCollectData runs on a timer thread.
    /// </summary>
    public class SMCSSCS : ServiceBase
    {
        /// <summary>
        /// Each Elapsed runs one collection pass; with AutoReset off it fires once per Start, so
        /// OnCollectData and OnContinue decide when it fires again and with what interval.
        /// </summary>
        private System.Timers.Timer mSSMMonitor;
        /// <summary>
        /// Written on the control thread by OnPause and OnContinue and read on the timer thread at
        /// the end of each pass; volatile makes that read see the latest write.
        /// </summary>
        private volatile bool mPaused;
        public string LOG_NAME;
        public string ERR_LOG_NAME;
        private static EventProvider eventProvider;
        public string mpPath;
        /// <summary>
        /// 120000 ms equals the 120-second floor that OnCollectData applies; OnContinue assigns it
        /// to the timer and then sets the interval to 1 right after.
        /// </summary>
        private int mUpdateFreq = 120000;
        /// <summary>
        /// Set at the start of every pass and read in this class only by that pass's start log
        /// line.
        /// </summary>
        private static DateTime starttime;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Static ListView instances are used here as plain in-memory lists shared by every caller;
        /// SyncSSM rebuilds lvSCOMssmBuffer on each pass with one item per SSM IP known to SCOM.
        /// </summary>
        public static ListView lvSCOMdmsBuffer = new ListView();
        public static ListView lvSCOMssmBuffer = new ListView();
        public static ListView lvSCOMhostBuffer = new ListView();
        public static ListView lvSCOMserviceBuffer = new ListView();
        public static ListView lvSCOMnodepkBuffer = new ListView();
        public static ListView lvSCOMipmiBuffer = new ListView();

        /// <summary>
        /// AutoReset is set to false here, before OnStart subscribes the handler, so the first
        /// Start yields exactly one pass.
        /// </summary>
        public SMCSSCS()
        {
            InitializeComponent();
            this.mSSMMonitor = new System.Timers.Timer();
            this.mSSMMonitor.AutoReset = false;

        }

        /// <summary>
        /// Only forwards to the base class, so a custom command sent to the service triggers no
        /// work in this class.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);

        }

        /// <summary>
        /// The order matters: the EventProvider must exist before any pass can raise events, and
        /// SyncConnector runs before the timer so the connector object is registered first.
        /// SyncConnector logs its own errors, so the timer starts even if SCOM cannot be reached.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            MyLog.writeLog("SSMConnector", "OnStart", MyLog.LogLevel.Information, true);
            eventProvider = new EventProvider(new Guid("E58F0EBC-0309-4DAF-BEA9-7487A149FD5A"));
            SyncConnector();
            this.mSSMMonitor.Elapsed += new System.Timers.ElapsedEventHandler(this.OnCollectData);
            // A 1 ms interval makes the first pass start almost at once; later passes use the
            // interval OnCollectData reads from the ini file.
            this.mSSMMonitor.Interval = 1;
            this.mSSMMonitor.Start();

            base.OnStart(args);
        }

        /// <summary>
        /// Stopping the timer prevents the next pass; a pass that is already running completes, and
        /// because mPaused is set first, its finally block does not restart the timer.
        /// </summary>
        protected override void OnPause()
        {
            MyLog.writeLog("SSMConnector", "OnPause", MyLog.LogLevel.Information, true);
            this.mPaused = true;
            this.mSSMMonitor.Stop();
            
            base.OnPause();
        }

        protected override void OnContinue()
        {
            MyLog.writeLog("SSMConnector", "OnContinue", MyLog.LogLevel.Information, true);

            // Registers the connector again on resume, with the same fixed values and commit rule
            // as at start.
            SyncConnector();
            this.mSSMMonitor.Interval = mUpdateFreq;
            // This overrides the previous assignment, so the pass after a resume starts almost at
            // once rather than after mUpdateFreq.
            this.mSSMMonitor.Interval = 1;
            this.mPaused = false;
            this.mSSMMonitor.Start();

            base.OnContinue();
        }

        /// <summary>
        /// Stops and disposes the timer before closing the provider, so no new pass begins after
        /// the provider is closed.
        /// </summary>
        protected override void OnStop()
        {
            MyLog.writeLog("SSMConnector", "OnStop", MyLog.LogLevel.Information, true);

            this.mSSMMonitor.Stop();
            this.mSSMMonitor.Close();
            this.mSSMMonitor.Dispose();
            eventProvider.Close();
            base.OnStop();
        }

        /// <summary>
        /// Maps the three known type codes to event IDs by dropping the leading 10 and keeping the
        /// rest, e.g. "1040002" gives 40002; any other string, including null, gives the default
        /// 57005.
        /// </summary>
        private static int Type2EventID(string Type)
        {
            switch (Type)
            {
                case "1020001": return 20001;
                case "1040001": return 40001;
                case "1040002": return 40002;
                default: return 57005;
            }
        }

        /// <summary>
        /// Turns a severity string into an ETW level. The scale is inverted: "0" gives 5 (Verbose)
        /// and "4" gives 1 (Critical). "-1" and unknown strings give 0, the LogAlways level.
        /// </summary>
        private static byte Severity2Level(string Severity)
        {
            switch (Severity)
            {
                case "-1": return 0;
                case "0":  return 5;
                case "1":  return 4; 
                case "2":  return 3;
                case "3":  return 2;
                case "4":  return 1;
                default:   return 0;
            }
        }

        /// <summary>
        /// Turns a status string into an ETW level: OK/UP give 4 (Informational),
        /// UNKNOWN/UNREACHABLE/WARNING give 3 (Warning), and CRITICAL/DOWN/Fail give 1 (Critical).
        /// The match is case-sensitive, so "ok", "Down" or null give 0.
        /// </summary>
        private static byte Status2Level(string Status)
        {
            switch (Status)
            {
                case "OK":
                case "UP":
                    return 4;
                case "UNKNOWN":
                case "UNREACHABLE":
                case "WARNING":
                    return 3;
                case "CRITICAL":
                case "DOWN":
                case "Fail":
                    return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Raises event 10003 for one service. The string arguments become the payload in the order
        /// SSM IP, host OID, service OID, UTC time and status; the time is formatted with the
        /// current culture.
        /// </summary>
        public static void RaiseServiceStatusEvent(string SSM_IP,string HostOID, string ServiceOID, string Status)
        {
            // Fields are event ID, version 1, channel 17, the level from Status2Level, opcode 0,
            // task 0, and a keyword mask with only the top bit set. For example, Status "DOWN"
            // gives level 1.
            EventDescriptor evtDescriptor = new EventDescriptor(10003, 1, 17, Status2Level(Status), 0, 0, unchecked((long)0x8000000000000000));
            // Nothing is written when no ETW session has enabled the provider. The WriteEvent
            // result is ignored here, so a failed write in this method leaves no log entry.
            if (eventProvider.IsEnabled())
            {
                // Only payload a value if subscribed using rule to precalculated data.
                eventProvider.WriteEvent(ref evtDescriptor, SSM_IP, HostOID, ServiceOID, DateTime.UtcNow.ToString(), Status);
            }
        }

        /// <summary>
        /// Raises event 10002 for one host, with a payload of SSM IP, host OID, UTC time and
        /// status, on the same channel and keyword as the service event.
        /// </summary>
        public static void RaiseHostStatusEvent(string SSM_IP, string HostOID, string Status)
        {
            EventDescriptor evtDescriptor = new EventDescriptor(10002, 1, 17, Status2Level(Status), 0, 0, unchecked((long)0x8000000000000000));
            if (eventProvider.IsEnabled())
            {
                // Only payload a value if subscribed using rule to precalculated data.
                eventProvider.WriteEvent(ref evtDescriptor, SSM_IP, HostOID, DateTime.UtcNow.ToString(), Status);
            }
        }

        /// <summary>
        /// Raises event 10001 for one SSM, with a payload of IP, UTC time and status. Unlike the
        /// host and service events, a failed write is logged with the provider's last write error.
        /// </summary>
        public static void RaiseSsmStatusEvent(string IP, string Status)
        {
            EventDescriptor evtDescriptor = new EventDescriptor(10001, 1, 17, Status2Level(Status), 0, 0, unchecked((long)0x8000000000000000));
            if (eventProvider.IsEnabled())
            {
                // Only payload a value if subscribed using rule to precalculated data.
                if (!eventProvider.WriteEvent(ref evtDescriptor, IP, DateTime.UtcNow.ToString(), Status))
                { 
                    MyLog.writeLog("SSMConnector", "RaiseSsmStatusEvent " + EventProvider.GetLastWriteEventError().ToString(), MyLog.LogLevel.Error, true);
                }
            }
        }
        
        /// <summary>
        /// Raises event 5002 on channel 18, with a payload of ID, type, name and status and no
        /// timestamp; a failed write is logged the same way as for SSM events.
        /// </summary>
        public static void RaiseHealthStatusEvent(string Id, string Type, string Name, string Status)
        {
            EventDescriptor evtDescriptor = new EventDescriptor(5002, 1, 18, Status2Level(Status), 0, 0, unchecked((long)0x8000000000000000));
            if (eventProvider.IsEnabled())
            {
                // Only payload a value if subscribed using rule to precalculated data.
                if (!eventProvider.WriteEvent(ref evtDescriptor, Id, Type, Name, Status))
                {
                    MyLog.writeLog("SSMConnector", "RaiseHealthStatusEvent " + EventProvider.GetLastWriteEventError().ToString(), MyLog.LogLevel.Error, true);
                }
            }
        }

        /// <summary>
        /// Registers the connector in SCOM with a fixed service name and an interval of "120",
        /// neither of them read from the ini file. The object is committed only when CreateObject
        /// reports it as new.
        /// </summary>
        public static void SyncConnector()
        {
            SOLNETORClass.SSMConnectorItem it = new SOLNETORClass.SSMConnectorItem();
            Stopwatch stopWatch = Stopwatch.StartNew();
            try
            {
                it.ServiceName = "Eldeto.SSM.Connector";
                it.Interval = "120";
                EnterpriseManagementObject obj = SMCOMAPI.SSMConnector.CreateObject(it);
                if (obj.IsNew)
                {
                    obj.Commit();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so OnStart and OnContinue go on to
                // start the timer; the finally block logs the elapsed milliseconds either way.
                MyLog.writeLog("SSMConnector", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
            finally
            {
                stopWatch.Stop();

                MyLog.writeLog("SSMConnector", "SyncConnector elapsed [" + stopWatch.ElapsedMilliseconds + "]" , MyLog.LogLevel.Timer, true);
            }
        }
        
        /// <summary>
        /// Marks every SCOM host object that has no matching entry in TELBERIAApi.lvHostBuffer as
        /// UNREACHABLE. It does this with one event per host and one batched discovery commit.
        /// </summary>
        public static void UpdateUnreachableHostObject()
        {
            try
            {
                ManagementPackClass MPC = SMCOMAPI.OMCF.GetManagementPackClass("Eldeto.Server.SSM");                                 // target managed object
                ManagementPackClass MPC_H = SMCOMAPI.OMCF.GetManagementPackClass("Eldeto.Server.SSM.Host");                                 // target managed object
                IncrementalDiscoveryData incrementalDiscoveryData = new IncrementalDiscoveryData();
                foreach (EnterpriseManagementObject obj in SMCOMAPI.OMCF.GetManagementObjects(MPC_H, ""))
                {
                    bool found = false;
                    foreach (SOLNETORClass.HostItem host in TELBERIAApi.lvHostBuffer)
                    {
                        // A buffer host matches when NotEquals reports false between the object's
                        // SSM "IP" and host.SSMAddress, and the HostOIDs are equal. Both
                        // conditions must hold.
                        if (!obj[MPC, "IP"].Value.ToString().NotEquals(host.SSMAddress) &&
                            obj[MPC_H, "HostOID"].Value.ToString().Equals(host.HostOID))
                        {
                            found = true;
                            break;
                        }
                    }
                    // If lvHostBuffer is empty, no object finds a match, so every host object in
                    // SCOM is reported and stored as UNREACHABLE.
                    if (!found)
                    {
                        RaiseHostStatusEvent(obj[MPC_H, "SSMAddress"].Value.ToString(), obj[MPC_H, "HostOID"].Value.ToString(), "UNREACHABLE");
                        obj[MPC_H, "Status"].Value = "UNREACHABLE";
                        incrementalDiscoveryData.Add(obj);
                    }
                }

                // All changed objects go out in a single commit through the connector. An
                // exception in the loop skips this commit, so none of the statuses from this call
                // are stored.
                incrementalDiscoveryData.Commit(SMCOMAPI.OMCF.connector);
            }
            catch (Exception ex)
            {
                MyLog.writeLog("SSMConnector", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
        
        /// <summary>
        /// Does the same for service objects as UpdateUnreachableHostObject does for hosts. Here
        /// the match is on SSM IP and ServiceOID against TELBERIAApi.lvServiceBuffer, and the
        /// events carry the HostOID stored on the object.
        /// </summary>
        public static void UpdateUnreachableServiceObject()
        {
            try
            {
                ManagementPackClass MPC = SMCOMAPI.OMCF.GetManagementPackClass("Eldeto.Server.SSM");                                 // target managed object
                ManagementPackClass MPC_S = SMCOMAPI.OMCF.GetManagementPackClass("Eldeto.Server.SSM.Service");                                 // target managed object
                IncrementalDiscoveryData incrementalDiscoveryData = new IncrementalDiscoveryData();
                foreach (EnterpriseManagementObject obj in SMCOMAPI.OMCF.GetManagementObjects(MPC_S, ""))
                {
                    bool found = false;
                    foreach (SOLNETORClass.ServiceItem svc in TELBERIAApi.lvServiceBuffer)
                    {
                        if (!obj[MPC, "IP"].Value.ToString().NotEquals(svc.SSMAddress) &&
                           obj[MPC_S, "ServiceOID"].Value.ToString().Equals(svc.ServiceOID))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        RaiseServiceStatusEvent(obj[MPC_S, "SSMAddress"].Value.ToString(), obj[MPC_S, "HostOID"].Value.ToString(), obj[MPC_S, "ServiceOID"].Value.ToString(), "UNREACHABLE");
                        obj[MPC_S, "Status"].Value = "UNREACHABLE";
                        incrementalDiscoveryData.Add(obj);
                    }
                }

                incrementalDiscoveryData.Commit(SMCOMAPI.OMCF.connector);
            }
            catch (Exception ex)
            {
                MyLog.writeLog("SSMConnector", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
        
        /// <summary>
        /// Copies one full pass of buffered SSM data into SCOM. For each SSM it handles the SSM
        /// itself, then its hosts with their detail categories, then its services, then the
        /// unreachable checks. An exception at any step is logged and ends the rest of the pass,
        /// including the unreachable checks.
        /// </summary>
        public static void SyncSSM()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            try
            {                
                // Resolving "LocalHost" gives this machine's host name, which is passed to every
                // CreateObject call. A DNS failure throws here and skips the whole pass.
                string comp_name = Dns.GetHostEntry("LocalHost").HostName;
                EnterpriseManagementObject ssm_obj;
                foreach (SOLNETORClass.SSMItem ssm in TELBERIAApi.lvSSMBuffer)
                {
                    ssm_obj = SMCOMAPI.SCOMSSM.CreateObject(comp_name, ssm);
                    // The SCOM object's Id is copied onto the buffer item; every item type below
                    // does the same.
                    ssm.Id = ssm_obj.Id;
                    if (ssm_obj.IsNew)
                    {
                        ssm_obj.Commit();
                    }
                    // An SSM whose HostCount is "NA" is reported DOWN (level 1) and any other
                    // count UP (level 4). The same test below skips its hosts and services.
                    RaiseSsmStatusEvent(ssm.IP , ssm.HostCount.Equals("NA") ?"DOWN":"UP");

                    if (!ssm.HostCount.Equals("NA"))
                    {
                        foreach (SOLNETORClass.HostItem host in TELBERIAApi.lvHostBuffer)
                        {
                            // A host belongs to this SSM when NotEquals reports false for its
                            // SSMAddress against the SSM's IP.
                            if(!host.SSMAddress.NotEquals(ssm.IP))
                            {
                                ssm_obj = SMCOMAPI.SCOMHost.CreateObject(comp_name, ssm.IP, host);
                                host.Id = ssm_obj.Id;
                                if (ssm_obj.IsNew)
                                {
                                    ssm_obj.Commit();
                                }
                                RaiseHostStatusEvent(ssm.IP, host.HostOID, host.Status);

                                // The detail buffers are static and shared by all hosts, so each
                                // is cleared before its Get_ call. Each loop then only sees what
                                // was fetched for the current host. The same clear, fetch and
                                // create pattern repeats for every category below.
                                TELBERIAApi.lvNodePKBuffer.Clear();
                                TELBERIAApi.Get_NodePK(ssm, host.HostOID);
                                foreach (SOLNETORClass.NodePKItem nodepk in TELBERIAApi.lvNodePKBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMNodePK.CreateObject(comp_name, ssm.IP, host.HostOID, nodepk);
                                    nodepk.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
 
                                }
                                
                                // Event Handler
                                TELBERIAApi.lvEventBuffer.Clear();
                                // Event items are created as SCOM objects like the other
                                // categories, but no ETW event is raised for them.
                                TELBERIAApi.Get_Events(ssm, host.HostOID);
                                foreach (SOLNETORClass.EventItem e in TELBERIAApi.lvEventBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMEvent.CreateObject(comp_name, ssm.IP, host.HostOID, e);
                                    e.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvComputerSystemsBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_ComputerSystem(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_ComputerSystemsItem sysinfo in TELBERIAApi.lvComputerSystemsBuffer)
                                {                             
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_ComputerSystems.CreateObject(comp_name, ssm.IP, host.HostOID, sysinfo);
                                    sysinfo.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvOSBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_OS(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_OSItem oss in TELBERIAApi.lvOSBuffer)
                                {

                                    ssm_obj = SMCOMAPI.SCOMSysInfo_OS.CreateObject(comp_name, ssm.IP, host.HostOID, oss);
                                    oss.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvProcessorsBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_Processors(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_ProcessorsItem cpu in TELBERIAApi.lvProcessorsBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_Processors.CreateObject(comp_name, ssm.IP, host.HostOID, cpu);
                                    cpu.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvMemoryBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_Memory(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_MemoryItem mem in TELBERIAApi.lvMemoryBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_Memory.CreateObject(comp_name, ssm.IP, host.HostOID, mem);
                                    mem.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }


                                TELBERIAApi.lvDiskDrivesBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_DiskDrives(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_DiskDrivesItem dd in TELBERIAApi.lvDiskDrivesBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_DiskDrives.CreateObject(comp_name, ssm.IP, host.HostOID, dd);
                                    dd.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvNetworksBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_Networks(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_NetworksItem net in TELBERIAApi.lvNetworksBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_Networks.CreateObject(comp_name, ssm.IP, host.HostOID, net);
                                    net.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvBIOSBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_BIOS(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_BIOSItem bios in TELBERIAApi.lvBIOSBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_BIOS.CreateObject(comp_name, ssm.IP, host.HostOID, bios);
                                    bios.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvIPMIBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_IPMI(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_IPMIItem ipmi in TELBERIAApi.lvIPMIBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_IPMI.CreateObject(comp_name, ssm.IP, host.HostOID, ipmi);
                                    ipmi.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }

                                TELBERIAApi.lvBaseboardsBuffer.Clear();
                                TELBERIAApi.Get_SystemInfo_Baseboards(ssm, host.HostOID);
                                foreach (SOLNETORClass.SysInfo_BaseboardsItem bb in TELBERIAApi.lvBaseboardsBuffer)
                                {
                                    ssm_obj = SMCOMAPI.SCOMSysInfo_Baseboards.CreateObject(comp_name, ssm.IP, host.HostOID, bb);
                                    bb.Id = ssm_obj.Id;
                                    if (ssm_obj.IsNew)
                                    {
                                        ssm_obj.Commit();
                                    }
                                }
                            }                            
                        }

                        // Services are matched to the SSM by address only. The HostOID used for
                        // the object and the event comes from the service item itself, not from
                        // the host loop above.
                        foreach (SOLNETORClass.ServiceItem svc in TELBERIAApi.lvServiceBuffer)
                        {
                            if (!svc.SSMAddress.NotEquals(ssm.IP))
                            {
                                ssm_obj = SMCOMAPI.SCOMService.CreateObject(comp_name, ssm.IP, svc.HostOID, svc);
                                svc.Id = ssm_obj.Id;
                                if (ssm_obj.IsNew)
                                {
                                    ssm_obj.Commit();
                                }
                                RaiseServiceStatusEvent(ssm.IP, svc.HostOID, svc.ServiceOID, svc.Status);
                            }
                        }
                    }
                }


                // These checks run once after all SSMs, against the complete host and service
                // buffers, so an item is reported UNREACHABLE only if no SSM in this pass supplied
                // it.
                UpdateUnreachableServiceObject();
                UpdateUnreachableHostObject();

                // SSM unreachable
                lvSCOMssmBuffer.Items.Clear();
                // Rebuilds the list of SSM IPs known to SCOM on each pass, so IPs from earlier
                // passes do not carry over.
                foreach (EnterpriseManagementObject obj in SMCOMAPI.OMCF.GetManagementObjects(SMCOMAPI.SCOMSSM.Class, ""))
                {
                    lvSCOMssmBuffer.Items.Add(new ListViewItem(obj[SMCOMAPI.SCOMSSM.Class, "IP"].Value.ToString()));
                }
                foreach (ListViewItem item in lvSCOMssmBuffer.Items)
                {
                    // SubItems[0] holds the item's text, which is the IP added above.
                    string SSM_IP = item.SubItems[0].Text;
                    bool found = false;
                    foreach (SOLNETORClass.SSMItem ssm in TELBERIAApi.lvSSMBuffer)
                    {
                        // Equals is an exact, case-sensitive comparison, so an IP written
                        // differently in SCOM than in the buffer counts as missing.
                        if (ssm.IP.Equals(SSM_IP))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // Unlike hosts and services, a missing SSM only gets an event here; its
                        // SCOM object is left unchanged.
                        RaiseSsmStatusEvent(SSM_IP, "UNREACHABLE");
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.writeLog("SSMConnector", "Exception " + System.Environment.NewLine + ex.StackTrace + " " + System.Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
            finally
            {
                stopWatch.Stop();

                MyLog.writeLog("SSMConnector", "SyncSSM elapsed [" + stopWatch.ElapsedMilliseconds + "]", MyLog.LogLevel.Timer, true);
            }
        }

        


        //Call main procedure
        private void OnCollectData(Object sender, EventArgs e)
        {
            // Stopped on entry because the timer auto-resets. Without this, a pass longer than the
            // interval would start a second, overlapping pass. The finally block restarts the
            // timer unless the service is paused.
            mSSMMonitor.Stop();
            // The pass start time is taken before any collection work so that the log line shows
            // when the pass began.
            starttime = DateTime.Now;
            MyLog.writeLog("SSMConnector", "SSM Monitoring start: " + starttime.ToString(), MyLog.LogLevel.Information, true);

            Stopwatch stopWatch = Stopwatch.StartNew();
            try
            {
                // The finally block restarts the timer even if InitSSMData throws, unless the
                // service is paused. SyncSSM logs its own errors and does not rethrow them.
                TELBERIAApi.InitSSMData();
                // SyncSSM reads the buffers that InitSSMData fills, so the order of these two
                // calls matters.
                SyncSSM();
            }
            finally
            {
                stopWatch.Stop();
                // The elapsed time is logged in whole seconds by integer division, so 119999 ms is
                // written as 119.
                MyLog.writeLog("SSMConnector", "SSM Montoring Done: " + DateTime.Now.ToString() + " Elapsed:" + (stopWatch.ElapsedMilliseconds / 1000).ToString(), MyLog.LogLevel.Timer, true);

                // The interval is read in seconds and clamped to 120..3600 on every pass, so a
                // config change applies from the next pass. For example, 30 becomes 120 (120000
                // ms) and 5000 becomes 3600 (3600000 ms).
                // A missing, empty or non-numeric entry leaves 0, which becomes 120.
                int freq;
                int.TryParse(MyLog.ReadIni("Config", "SSMInterval"), out freq);
                if(freq < 120) freq = 120;
                else if(freq > 3600) freq = 3600;
                mSSMMonitor.Interval = freq * 1000;
                // A pass that ends while the service is paused leaves the timer to OnContinue.
                if (!mPaused) mSSMMonitor.Start();
            }
        }

        /// <summary>
        /// Disposes the designer component container, if one exists, before the base ServiceBase
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CanPauseAndContinue lets the service control manager call OnPause and OnContinue. The
        /// ServiceName is the same string that SyncConnector registers in SCOM.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "Eldeto.SSM.Connector";
        }
    }

    /// <summary>
    /// Process entry point; the single service instance is handed to the service control manager.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new SMCSSCS()
			};
            // ServiceBase.Run blocks until the service stops, and the service control manager
            // drives the overrides from then on.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
