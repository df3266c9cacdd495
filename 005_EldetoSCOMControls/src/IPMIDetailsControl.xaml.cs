/*
 * Shows one IPMI device's details in a user control: a changed GUID sends five asynchronous
 * GetDataObjects queries through the injected IDataGateway, one each for the device, fan, LAN, FRU
 * and sensor classes, all filtered on the IP property. Each completion handler deserializes the
 * returned strings into com.eldeto.scom items, fills XAML-named controls and reveals its tab only
 * when data arrives. Queries wait for Notify, and a counter shared by the callbacks drops replies
 * to an earlier GUID. The sensor and status tables are built in code as bordered grids whose row
 * counters live in fields, so each table is cleared before it is refilled.
 */
#region Using Directives
using Microsoft.EnterpriseManagement.Presentation.Controls;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.EnterpriseManagement.CompositionEngine;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

using com.eldeto.scom;
using System.Windows.Media.Imaging;

using System.IO;
using System.Diagnostics;
using System.Windows.Messaging;
#endregion

namespace Eldeto.SCOM.Controls {
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ComponentBuildUpRequired]
    public partial class IPMIDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized {
        #region Dependency objects

        /// <summary>
        /// Supplied by Unity build-up, as ComponentBuildUpRequired asks. RunQuery dereferences it
        /// for each of its five commands, so it must be set before GUID changes after Notify.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region INotifyInitialized
        /// <summary>
        /// Marks the control ready; until this runs, RunQuery returns without sending anything.
        /// Notify itself starts no query, so a GUID set before it is fetched only when GUID later
        /// changes to a different value.
        /// </summary>
        public void Notify() {
            initialized = true;
        }
        #endregion
        #region Ctor.
        /// <summary>
        /// Builds a TabControl with a tab for the IPMI status table and gives pgSensor its sensor
        /// table. Every tab and the grid container cvGrids start collapsed, and the completion
        /// handlers show them once data arrives.
        /// </summary>
        public IPMIDetailsControl() {
            // Must run first, because the XAML-named elements used below (pgSensor, pgIPMI,
            // pgBMCSetting, pgFRU, cvGrids) are created by it.
            InitializeComponent();

            tb = new TabControl();
            tb.VerticalAlignment = VerticalAlignment.Stretch;
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.Visibility = Visibility.Collapsed;

            pageIPMIDevice = new TabItem();
            pageIPMIDevice.Header = "IPMI Device";
            pageIPMIDevice.VerticalAlignment = VerticalAlignment.Stretch;
            pageIPMIDevice.HorizontalAlignment = HorizontalAlignment.Stretch;
            // ContentIPMIStatus also creates IPMIStatusGrid, which AddHostStatusRow and
            // ClearHostStatusRow require.
            pageIPMIDevice.Content = ContentIPMIStatus();
            pageIPMIDevice.Visibility = Visibility.Collapsed;
            tb.Items.Add(pageIPMIDevice);

            // Building the sensor content here means SensorsGrid exists before the Sensors setter
            // or ClearSensorsRow use it.
            pgSensor.Content = ContentSensors();
            pgSensor.Visibility = Visibility.Collapsed;

            pgIPMI.Visibility = Visibility.Collapsed;


            pgBMCSetting.Visibility = Visibility.Collapsed;
            pgFRU.Visibility = Visibility.Collapsed;
            cvGrids.Visibility = Visibility.Collapsed;

        }

  

        #endregion
        #region Properties

        /// <summary>
        /// Data-provider command name passed to every AsyncDataCommand; the ClassString parameter
        /// picks which class of objects it returns.
        /// </summary>
        private const string GetDataObjectsQuery = "Eldeto.Core.Controls.Data!DataProvider/GetDataObjects";

        /// <summary>
        /// Set only by Notify and never reset; RunQuery does nothing while it is false.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Incremented on each RunQuery; each callback compares its captured number with this
        /// value, so only the latest batch of replies is applied.
        /// </summary>
        private int queryCount;
        private System.Windows.Controls.TabControl tb;
        private System.Windows.Controls.TabItem pageIPMIDevice;


        private System.Windows.Controls.StackPanel stkIPMIStatus;
        private System.Windows.Controls.Grid IPMIStatusGrid;

        StackPanel stkSensors;
        Grid SensorsGrid;

        private string _guid;
        /// <summary>
        /// The value is matched against the devices' IP property in the query built by RunQuery.
        /// Assigning the value already stored does nothing at all.
        /// </summary>
        public string GUID {
            get { return _guid; }
            set {
                if (_guid != value) {
                    _guid = value;
                    // ContentSensors returns the viewer it built in the constructor, so this keeps
                    // the current sensor table. The hides below stop pages from the previous
                    // address from staying visible until the new replies arrive.
                    pgSensor.Content = ContentSensors();
                    pgSensor.Visibility = Visibility.Collapsed;
                    pgIPMI.Visibility = Visibility.Collapsed;
                    pgBMCSetting.Visibility = Visibility.Collapsed;
                    pgFRU.Visibility = Visibility.Collapsed;


                    cvGrids.Visibility = Visibility.Collapsed;

                    // Sends nothing if Notify has not run yet; the new value is still stored and
                    // announced.
                    RunQuery();
                    OnPropertyChanged("GUID");
                }
            }
        }

        /// <summary>
        /// Error texts from the five completion handlers; cleared at each RunQuery and appended to
        /// by the handlers.
        /// </summary>
        List<string> errors = new List<string>();
        /// <summary>
        /// Raw reply rows, one list per class, emptied at the start of each RunQuery. sensorsitems
        /// itself is handed to the Sensors setter, so after a sensor reply it is the object Sensors
        /// returns.
        /// </summary>
        List<string> ipmiitems = new List<string>();
        List<string> fanitems = new List<string>();
        List<string> lancfgitems = new List<string>();
        List<string> fruitems = new List<string>();
        List<string> sensorsitems = new List<string>();

        /// <summary>
        /// Fires five independent commands without waiting for any of them. Replies can arrive in
        /// any order. Each handler touches only its own list and controls, except that the device
        /// handler also drives tbMessage and cvGrids.
        /// </summary>
        private void RunQuery() {
            try
            {
                if (initialized)
                {
                    // The lists are emptied before new commands are sent, and replies to an earlier
                    // RunQuery are dropped, so rows from a previous address are not mixed into this
                    // one.
                    int query = ++queryCount;
                    errors.Clear();
                    ipmiitems.Clear();
                    fanitems.Clear();
                    lancfgitems.Clear();
                    fruitems.Clear();
                    sensorsitems.Clear();

                    string queryString = "[Eldeto.Server.IPMI.Device].[IP]='" + (_guid ?? string.Empty).Replace("'", "''") + "'";

                    var commandIPMIDetails = new AsyncDataCommand<String>(GetDataObjectsQuery);
                    commandIPMIDetails.Parameters.Add("ClassString", "Eldeto.Server.IPMI.Device");
                    commandIPMIDetails.Parameters.Add("QueryString", queryString);
                    // The lambda captures this call's query number. A reply whose number no longer
                    // equals queryCount is dropped before its handler runs: 1 is dropped after a
                    // second GUID has made the count 2.
                    commandIPMIDetails.CommandCompleted += (s, a) => { if (query == queryCount) OnGetIPMIDetailsCommandComplete(s, a); };
                    Gateway.ExecuteAsync<String>(commandIPMIDetails);

                    var commandFan = new AsyncDataCommand<String>(GetDataObjectsQuery);
                    commandFan.Parameters.Add("ClassString", "Eldeto.Server.IPMI.Fan");
                    commandFan.Parameters.Add("QueryString", queryString);
                    commandFan.CommandCompleted += (s, a) => { if (query == queryCount) OnGetFanCommandComplete(s, a); };
                    Gateway.ExecuteAsync<String>(commandFan);

                    var commandLanCfg = new AsyncDataCommand<String>(GetDataObjectsQuery);
                    commandLanCfg.Parameters.Add("ClassString", "Eldeto.Server.IPMI.LanCfg");
                    commandLanCfg.Parameters.Add("QueryString", queryString);
                    commandLanCfg.CommandCompleted += (s, a) => { if (query == queryCount) OnGetLanCfgCommandComplete(s, a); };
                    Gateway.ExecuteAsync<String>(commandLanCfg);

                    var commandFRU = new AsyncDataCommand<String>(GetDataObjectsQuery);
                    commandFRU.Parameters.Add("ClassString", "Eldeto.Server.IPMI.FRU");
                    commandFRU.Parameters.Add("QueryString", queryString);
                    commandFRU.CommandCompleted += (s, a) => { if (query == queryCount) OnGetFRUCommandComplete(s, a); };
                    Gateway.ExecuteAsync<String>(commandFRU);

                    var commandSensors = new AsyncDataCommand<String>(GetDataObjectsQuery);
                    // Sensors use a different class from the four IPMI ones but are filtered with
                    // the same IP criterion.
                    commandSensors.Parameters.Add("ClassString", "Eldeto.Server.TELRAVOSensor");
                    commandSensors.Parameters.Add("QueryString", queryString);
                    commandSensors.CommandCompleted += (s, a) => { if (query == queryCount) OnGetSensorsCommandComplete(s, a); };
                    Gateway.ExecuteAsync<String>(commandSensors);
                }

            }
            catch (Exception ex) {
                // Only the stack trace is written, not the message. The file path is relative, so
                // it resolves against the process's current directory.
                using (StreamWriter sw = File.AppendText("errorLog.txt")) {
                    Log("IPMIQuery: " + ex.StackTrace, sw);
                }
            }
        }

        /// <summary>
        /// Writes one entry to w: a header with the current local time and date, two lines prefixed
        /// by colons holding the message, then a dashed separator. The caller owns w and disposes
        /// it.
        /// </summary>
        public static void Log(string logMessage, TextWriter w) {
            w.Write("\r\nLog Entry : ");
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
            w.WriteLine("  :");
            w.WriteLine("  :{0}", logMessage);
            w.WriteLine("-------------------------------");
        }

        /// <summary>
        /// Uses only the first row of the reply, because the loop breaks after one pass. An empty
        /// result leaves tbMessage and cvGrids as they were, which after a GUID change means
        /// cvGrids stays collapsed.
        /// </summary>
        private void OnGetIPMIDetailsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args) {

            if (args.Error == null) {
                try {
                    foreach (String row in args.Result) {
                        ipmiitems.Add(row);
                        // The raw row is kept in ipmiitems even when it does not deserialize into
                        // an item.
                        com.eldeto.scom.SOLNETORClass.IPMIItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.IPMIItem>(row);

                        // A parsed item puts the device IP in bold orange as the heading and fills
                        // the firmware, IPMI version and ACPI power state fields. A null result
                        // shows Not Available instead and hides cvGrids.
                        if (info != null) {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            tbMessage.Text = info.IP;

                            FWVer.Content = info.FWVer;
                            IPMIVer.Content = info.IPMIVer;
                            ACPIPowerState.Content = info.ACPIPowerState;

                            pgIPMI.Visibility = Visibility.Visible;
                            cvGrids.Visibility = Visibility.Visible;
                        }
                        else {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            tbMessage.Text = "Not Available";
                            cvGrids.Visibility = Visibility.Collapsed;
                        }
                        break;
                    }

                }
                catch (Exception e) {
                    // Exceptions from deserialization or control updates are only recorded; on
                    // this path the heading is not changed to Not Available.
                    errors.Add("OnGetIPMIDetailsCommandComplete exception:" + e.Message);
                }
            }
            else {
                // A failed command shows the same Not Available heading as an unparseable row and
                // hides cvGrids.
                tbMessage.FontWeight = FontWeights.Bold;
                tbMessage.FontSize = 16;
                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                tbMessage.Text = "Not Available";
                cvGrids.Visibility = Visibility.Collapsed;
                errors.Add("OnGetIPMIDetailsCommandComplete error:" + args.Error.Message);
            }
        }
        /// <summary>
        /// Unlike the device handler, this applies every row, so the last parsable row wins. Each
        /// toggle is checked only when the trimmed CurrentMode exactly matches its label, so at
        /// most one ends up checked. It is enabled only when its Support field, trimmed, is exactly
        /// the lower-case text true.
        /// </summary>
        private void OnGetFanCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args) {

            if (args.Error == null) {
                try {
                    foreach (String row in args.Result) {
                        fanitems.Add(row);
                        com.eldeto.scom.SOLNETORClass.FanItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.FanItem>(row);

                        if (info != null) {
                            // A null CurrentMode or Support field makes Trim throw a
                            // NullReferenceException, caught below. Fields assigned before it keep
                            // their new values, and that row does not make pgIPMI visible.
                            FanStandardMode.IsChecked = info.CurrentMode.Trim().Equals("Standard Speed");
                            FanFullMode.IsChecked = info.CurrentMode.Trim().Equals("Full Speed");
                            FanOptimalMode.IsChecked = info.CurrentMode.Trim().Equals("Optimal Speed");
                            FanPUE2Mode.IsChecked = info.CurrentMode.Trim().Equals("PUE2 Optimal Speed");
                            FanHeavyIOMode.IsChecked = info.CurrentMode.Trim().Equals("Heavy IO Speed");
                            FanPUE3Mode.IsChecked = info.CurrentMode.Trim().Equals("PUE3 Optimal Speed");

                            FanStandardMode.IsEnabled = info.SupportStandard.Trim().Equals("true");
                            FanFullMode.IsEnabled = info.SupportFull.Trim().Equals("true");
                            FanOptimalMode.IsEnabled = info.SupportOptimal.Trim().Equals("true");
                            FanPUE2Mode.IsEnabled = info.SupportPUE2.Trim().Equals("true");
                            FanHeavyIOMode.IsEnabled = info.SupportHeavyIO.Trim().Equals("true");
                            FanPUE3Mode.IsEnabled = info.SupportPUE3.Trim().Equals("true");

                            // The fan settings share pgIPMI with the device details, so either
                            // handler can reveal that page.
                            pgIPMI.Visibility = Visibility.Visible;

                        }
                    }

                }
                catch (Exception e) {
                    errors.Add("OnGetFanCommandComplete exception:" + e.Message);
                }
            }
            else {
                // A failed fan command leaves the mode toggles and pgIPMI as they were.
                errors.Add("OnGetFanCommandComplete error:" + args.Error.Message);
            }
        }



        /// <summary>
        /// Fills the BMC LAN fields from each row in turn, so the last parsable row wins, and
        /// reveals pgBMCSetting. Rows that deserialize to null are skipped without showing
        /// anything.
        /// </summary>
        private void OnGetLanCfgCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args) {

            if (args.Error == null) {
                try {
                    foreach (String row in args.Result) {
                        lancfgitems.Add(row);
                        com.eldeto.scom.SOLNETORClass.LanCfgItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.LanCfgItem>(row);

                        if (info != null) {
                            lanIP.Text = info.LanIP;
                            lanGateway.Text = info.LanGateway;
                            lanMASK.Text = info.LanNetmask;
                            lanMAC.Text = info.LanMAC;

                            pgBMCSetting.Visibility = Visibility.Visible;

                        }
                    }

                }
                catch (Exception e) {
                    errors.Add("OnGetLanCfgCommandComplete exception:" + e.Message);
                }
            }
            else {
                errors.Add("OnGetLanCfgCommandComplete error:" + args.Error.Message);
            }
        }
        /// <summary>
        /// Same pattern for FRU data: product and board fields are copied as strings from each
        /// parsable row, the last row wins, and pgFRU is shown.
        /// </summary>
        private void OnGetFRUCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args) {

            if (args.Error == null) {
                try {
                    foreach (String row in args.Result) {
                        fruitems.Add(row);
                        com.eldeto.scom.SOLNETORClass.FRUItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.FRUItem>(row);

                        if (info != null) {

                            PM.Text = info.ProductManufacturerName;
                            PN.Text = info.ProductName;
                            PPM.Text = info.ProductPartModelNumber;
                            PV.Text = info.ProductVersion;
                            PS.Text = info.ProductSerialNumber;


                            BM.Text = info.BoardManufacturerName;
                            BPN.Text = info.BoardProductName;
                            BS.Text = info.BoardSerialNumber;
                            BP.Text = info.BoardPartNumber;
                            pgFRU.Visibility = Visibility.Visible;

                        }
                    }

                }
                catch (Exception e) {
                    errors.Add("OnGetFRUCommandComplete exception:" + e.Message);
                }
            }
            else {
                errors.Add("OnGetFRUCommandComplete error:" + args.Error.Message);
            }
        }

        /// <summary>
        /// Collects rows without parsing them; parsing happens in the Sensors setter.
        /// </summary>
        private void OnGetSensorsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args) {
            if (args.Error == null) {
                try {
                    foreach (String row in args.Result) {
                        sensorsitems.Add(row);                        
                    }
                }
                catch (Exception e) {
                    errors.Add("OnGetSensorsCommandComplete exception:" + e.Message);
                }
            }
            else {
                errors.Add("OnGetSensorsCommandComplete error:" + args.Error.Message);
            }
            // Runs after the error branch too, so a failed or empty query still rebuilds the table
            // with its header alone and makes pgSensor visible. The setter has no equality check,
            // so it rebuilds on every assignment, even though the same list object is passed each
            // time.
            Sensors = sensorsitems; //display the Sensor Items
        }

        /// <summary>
        /// Appends a two-cell row (name, value) to IPMIStatusGrid at index row and advances row. If
        /// either part is null, nothing is added and row does not advance. Requires
        /// ContentIPMIStatus to have created the grid.
        /// </summary>
        private void AddHostStatusRow(string Name, string Value) {
            if (Name != null && Value != null) {

                RowDefinition rd = new RowDefinition();
                // Auto height makes each row as tall as its text.
                rd.Height = new GridLength(0, GridUnitType.Auto);
                this.IPMIStatusGrid.RowDefinitions.Add(rd);

                TextBlock tbName = new TextBlock();
                tbName.Text = Name;
                Border bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 0);
                Grid.SetRow(bc, row);
                this.IPMIStatusGrid.Children.Add(bc);

                TextBlock tbValue = new TextBlock();
                tbValue.Text = Value;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbValue };
                Grid.SetColumn(bc, 1);
                Grid.SetRow(bc, row);
                this.IPMIStatusGrid.Children.Add(bc);

                row++;

            }
        }

        /// <summary>
        /// Removes all cells and restarts numbering at 0. The RowDefinitions collection is left as
        /// it is, so new cells reuse the row slots already defined.
        /// </summary>
        private void ClearHostStatusRow() {
            this.IPMIStatusGrid.Children.Clear();
            row = 0;
        }

        private ICollection<string> _ipmiStatus;

        public ICollection<string> IPMIStatus {
            get { return _ipmiStatus; }
            // A different non-null collection is deserialized in full and the status table is
            // cleared. If there is at least one item, the first item's IP becomes the heading and
            // rows IP and Version are added; later items are parsed but not displayed. Assigning
            // the same collection object again skips the rebuild but still shows pgIPMI. Null
            // hides pgIPMI and keeps the stored value.
            set {
                try {


                    if (value != null) {
                        if (_ipmiStatus != value) {
                            List<com.eldeto.scom.SOLNETORClass.IPMIItem> items = new List<com.eldeto.scom.SOLNETORClass.IPMIItem>();
                            foreach (string row in value) {
                                com.eldeto.scom.SOLNETORClass.IPMIItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.IPMIItem>(row);
                                items.Add(info);
                            }

                            ClearHostStatusRow();

                            if (items.Count >= 1) {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = items[0].IP;

                                AddHostStatusRow("IP", items[0].IP);
                                AddHostStatusRow("Version", items[0].Version);
                            }
                            // Stored only after the table is rebuilt, so if an exception is thrown
                            // the old collection stays and a later assignment of the same object
                            // tries again.
                            _ipmiStatus = value;
                            OnPropertyChanged("IPMIStatus");
                        }
                        pgIPMI.Visibility = Visibility.Visible;
                    }
                    else {
                        pgIPMI.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e) {
                    // Exceptions are logged with their stack trace and not rethrown, so the
                    // caller's assignment returns normally.
                    using (StreamWriter sw = File.AppendText("errorLog.txt")) {
                        Log("IPMIStatus: " + e.StackTrace, sw);
                    }
                }
            }
        }




        /// <summary>
        /// Created once by ContentIPMIStatus and returned on every later call.
        /// </summary>
        private ScrollViewer svIPMI;
        /// <summary>
        /// Next free row index of IPMIStatusGrid; AddHostStatusRow advances it and
        /// ClearHostStatusRow resets it.
        /// </summary>
        private int row = 0;
        /// <summary>
        /// Lazily builds a scrollable two-column grid framed in a black border. The first column
        /// sizes to the widest name and the second takes the rest of the width. Later calls return
        /// the same viewer, so every caller shares the grid and its rows.
        /// </summary>
        public ScrollViewer ContentIPMIStatus() {
            if (svIPMI == null) {

                stkIPMIStatus = new StackPanel();
                stkIPMIStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkIPMIStatus.VerticalAlignment = VerticalAlignment.Stretch;

                IPMIStatusGrid = new Grid();

                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(0, GridUnitType.Auto);
                IPMIStatusGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                IPMIStatusGrid.ColumnDefinitions.Add(cd);

                Border bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = IPMIStatusGrid };
                stkIPMIStatus.Children.Add(bc);


                svIPMI = new ScrollViewer();
                svIPMI.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svIPMI.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svIPMI.Content = stkIPMIStatus;
            }
            return svIPMI;
        }


        private ICollection<string> _sensors;

        /// <summary>
        /// Any non-null collection rebuilds the sensor table, even the one already stored.
        /// ClearSensorsRow leaves only the header, then each string is deserialized into a
        /// SensorItem and appended. With three rows, the header sits at row 0, the sensors at rows
        /// 1 to 3, and sensorRow ends at 4. Null hides pgSensor without clearing the table.
        /// </summary>
        public ICollection<string> Sensors {
            get { return _sensors; }
            set {
                try {
                    if (value != null) {


                        ClearSensorsRow();
                        foreach (string row in value) {
                            com.eldeto.scom.SOLNETORClass.SensorItem info = com.eldeto.scom.SELLEZOSerialization.Serializer.Deserialize<com.eldeto.scom.SOLNETORClass.SensorItem>(row);

                            // AddSensorsRow skips a row whose deserialization gave null, and
                            // sensorRow does not advance for it.
                            AddSensorsRow(info);
                        }

                        _sensors = value;
                        OnPropertyChanged("Sensors");
                        pgSensor.Visibility = Visibility.Visible;
                    }
                    else {
                        pgSensor.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e) {
                    // An exception leaves the table partly filled and pgSensor as it was; only the
                    // stack trace is logged.
                    using (StreamWriter sw = File.AppendText("errorLog.txt")) {
                        Log("IPMISensors: " + e.StackTrace, sw);
                    }
                }

            }
        }


        /// <summary>
        /// Writes the seven bold column titles into row sensorRow and advances it. It is called
        /// only through ClearSensorsRow, so it lands at row 0.
        /// </summary>
        private void AddSensorsHeader() {
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(0, GridUnitType.Auto);
            this.SensorsGrid.RowDefinitions.Add(rd);


            TextBlock tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "State";

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(tbName);

            Border bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = sp };
            Grid.SetColumn(bc, 0);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);




            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "Name";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 1);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);

            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "Reading";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 2);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);

            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "LowNR";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 3);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);

            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "LowCT";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 4);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);

            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "HighCT";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 5);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);

            tbName = new TextBlock();
            tbName.FontWeight = FontWeights.Bold;
            tbName.Text = "HighNR";
            bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
            Grid.SetColumn(bc, 6);
            Grid.SetRow(bc, sensorRow);
            this.SensorsGrid.Children.Add(bc);


            sensorRow++;
        }
        /// <summary>
        /// Adds one sensor row at sensorRow, matching the header order. Column 0 holds a 16-pixel
        /// status icon; columns 1 to 6 hold the name, the reading and the four threshold values as
        /// plain text. A null sensor adds nothing.
        /// </summary>
        private void AddSensorsRow(com.eldeto.scom.SOLNETORClass.SensorItem sensor) {

            if (sensor != null) {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(0, GridUnitType.Auto);
                this.SensorsGrid.RowDefinitions.Add(rd);

                TextBlock tbName = new TextBlock();
                tbName.Text = sensor.SensorStatus;

                Image i = new Image();
                i.Width = 16;
                i.Height = 16;

                // The status is trimmed and lower-cased, so OK or " ok " both pick Healthy.png.
                // Any other text, including an empty one, picks Critical.png. A null status
                // throws, and the Sensors setter catches and logs it.
                if (sensor.SensorStatus.Trim().ToLower().Equals("ok")) {
                    i.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Healthy.png", UriKind.RelativeOrAbsolute));
                }
                else {
                    i.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Critical.png", UriKind.RelativeOrAbsolute));
                }
               
                // Column 0 holds only the icon, not the status text.
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Children.Add(i);

                Border bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = sp };
                Grid.SetColumn(bc, 0);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);



                tbName = new TextBlock();
                tbName.Text = sensor.Sensor;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 1);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                tbName = new TextBlock();
                tbName.Text = sensor.Reading;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 2);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                tbName = new TextBlock();
                tbName.Text = sensor.LowNR;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 3);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                tbName = new TextBlock();
                tbName.Text = sensor.LowCT;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 4);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                tbName = new TextBlock();
                tbName.Text = sensor.HighCT;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 5);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                tbName = new TextBlock();
                tbName.Text = sensor.HighNR;
                bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tbName };
                Grid.SetColumn(bc, 6);
                Grid.SetRow(bc, sensorRow);
                this.SensorsGrid.Children.Add(bc);

                // Advanced only when a row was actually added, so cells stay contiguous below the
                // header.
                sensorRow++;

            }
        }

        /// <summary>
        /// Empties the sensor grid's cells and rewrites the header, so a rebuilt table always
        /// starts with its titles. The RowDefinitions collection is not cleared, so each rebuild
        /// adds further auto-height definitions.
        /// </summary>
        private void ClearSensorsRow() {
            this.SensorsGrid.Children.Clear();
            sensorRow = 0;

            //Add headers
            AddSensorsHeader();
        }


        /// <summary>
        /// Cached viewer, built once by ContentSensors.
        /// </summary>
        private ScrollViewer svSensor;
        /// <summary>
        /// Next free row of SensorsGrid. It is 0 only between the clear and the writing of the
        /// header.
        /// </summary>
        int sensorRow = 0;
        /// <summary>
        /// Lazily builds the seven-column sensor grid in a bordered panel inside a scroll viewer.
        /// Column 0 sizes to its icon and title; columns 1 to 6 share the remaining width equally.
        /// Later calls, such as the one in the GUID setter, return the same cached viewer, so
        /// assigning it to pgSensor.Content again does not reset the table.
        /// </summary>
        public ScrollViewer ContentSensors() {
            if (svSensor == null) {

                stkSensors = new StackPanel();
                stkSensors.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkSensors.VerticalAlignment = VerticalAlignment.Stretch;

                SensorsGrid = new Grid();

                ColumnDefinition cd = new ColumnDefinition();
                cd.Width = new GridLength(0, GridUnitType.Auto);
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                SensorsGrid.ColumnDefinitions.Add(cd);



                Border bc = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = SensorsGrid };
                stkSensors.Children.Add(bc);


                svSensor = new ScrollViewer();
                svSensor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svSensor.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svSensor.Content = stkSensors;
            }
            return svSensor;
        }
        #endregion
    }
}
