/*
 * Shows IPMI details for one device in a WPF user control exported through MEF, with the value
 * held in GUID used as the device's IP filter. Setting GUID to a new value collapses every page.
 * Once Notify has run, RunQuery then sends five asynchronous GetDataObjects commands through the
 * injected Gateway, one per class, all using the same filter. Each completion handler deserializes
 * its strings, fills the matching labels or text boxes and shows its page. Sensor strings go
 * through the Sensors property, which rebuilds a grid made in code. A round counter makes handlers
 * ignore replies from an earlier GUID, and handler failures are recorded in the errors list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using Microsoft.Practices.Composite.UnityExtensions;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.EnterpriseManagement.CompositionEngine;

using com.eldeto.scom;
using com.eldeto.scom.SOLNETORClass;
using com.eldeto.scom.SELLEZOSerialization;
using com.Eldeto.Log;

namespace Eldeto.SCOM.Controls
{
    /// <summary>
    /// Interaction logic for IPMIDetailsControl.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ComponentBuildUpRequired]
    public partial class IPMIDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Messages from failed replies and from exceptions thrown while reading them, one entry
        /// per failure, each prefixed with the handler's name; RunQuery empties it before each new
        /// round of queries.
        /// </summary>
        private List<string> errors = new List<string>();
        
        /// <summary>
        /// Raw serialized strings as received for each queried class, in arrival order; each
        /// handler appends a string before trying to deserialize it, so a string that fails to
        /// parse is still recorded.
        /// </summary>
        private List<String> ipmiitems = new List<String>();
        private List<String> fanitems = new List<String>();
        private List<String> lancfgitems = new List<String>();
        private List<String> fruitems = new List<String>();
        /// <summary>
        /// sensorsitems is the list whose contents reach the screen: both the FRU handler and the
        /// sensor handler assign it to Sensors, which draws one grid row per entry.
        /// </summary>
        private List<String> sensorsitems = new List<String>();

        /// <summary>
        /// Tab control built in the constructor around the IPMI status page; it starts collapsed.
        /// </summary>
        private TabControl tb;
        private TabItem pageIPMIDevice;
 
        /// <summary>
        /// InitializeComponent must run first, since it creates the XAML-declared pages (pgSensor,
        /// pgIPMI, pgBMCSetting, pgFRU) and cvGrids that the rest of the constructor sets. Each
        /// page starts collapsed and is shown later by the handler or setter that fills it.
        /// </summary>
        public IPMIDetailsControl()
        {
            InitializeComponent();

            // start IPMI Status Dialog
            tb = new TabControl();
            tb.VerticalAlignment = VerticalAlignment.Stretch;
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.Visibility = Visibility.Collapsed;

            pageIPMIDevice = new TabItem();

            pageIPMIDevice.Header = "IPMI Device";
            pageIPMIDevice.VerticalAlignment = VerticalAlignment.Stretch;
            pageIPMIDevice.HorizontalAlignment = HorizontalAlignment.Stretch;
            // ContentIPMIStatus builds the scroll viewer and grid once and caches them, so
            // IPMIStatusGrid exists from here on for AddHostStatusRow.
            pageIPMIDevice.Content = ContentIPMIStatus();
            pageIPMIDevice.Visibility = System.Windows.Visibility.Collapsed;

            this.tb.Items.Add(pageIPMIDevice);
            
            // This first call creates SensorsGrid, which the Sensors setter and the sensor row
            // helpers rely on.
            this.pgSensor.Content = ContentSensors();
            this.pgSensor.Visibility = System.Windows.Visibility.Collapsed;

            this.pgIPMI.Visibility = System.Windows.Visibility.Collapsed;

            this.pgBMCSetting.Visibility = System.Windows.Visibility.Collapsed;

            this.pgFRU.Visibility = System.Windows.Visibility.Collapsed;

            this.cvGrids.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Set by Unity through the Dependency attribute; RunQuery calls it without a null check,
        /// so it must be injected before a GUID change reaches RunQuery.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for bindings; the null check covers the case where nothing has
        /// subscribed yet.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        } // end OnPropertyChanged

        /// <summary>
        /// initialized gates RunQuery; queryCount numbers each round of queries so late replies can
        /// be told apart.
        /// </summary>
        bool initialized;
        int queryCount;
        /// <summary>
        /// Called through INotifyInitialized. RunQuery is reached only from the GUID setter, so a
        /// GUID set before Notify only resets the pages, and no query goes out until GUID changes
        /// to a different value.
        /// </summary>
        public void Notify()
        {
            initialized = true;
        }

        /// <summary>
        /// Sends the five queries one after another without waiting for any reply. Nothing here
        /// orders the replies. Each handler writes only its own controls, except the FRU and sensor
        /// handlers, which both push sensorsitems into Sensors.
        /// </summary>
        private void RunQuery()
        {
            if (initialized)
            {
                // Clearing before the new queries go out, and dropping the replies of any earlier
                // RunQuery, keeps the previous address's results out of the lists and the tabs.
                int query = ++queryCount;
                errors.Clear();
                ipmiitems.Clear();
                fanitems.Clear();
                lancfgitems.Clear();
                fruitems.Clear();
                sensorsitems.Clear();

                // Single quotes are doubled so the address stays inside the quoted literal. For
                // example, a'b yields [Eldeto.Server.IPMI.Device].[IP]='a''b'. The ?? keeps
                // Replace from being called on null.
                string qs = "[Eldeto.Server.IPMI.Device].[IP]='" + (_guid ?? "").Replace("'", "''") + "'";
                
                // Every command goes to the same GetDataObjects provider. Only ClassString
                // differs, naming the class to read, while QueryString is the shared filter built
                // above.
                AsyncDataCommand<string> commandIPMIDetails = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                commandIPMIDetails.Parameters.Add("ClassString", "Eldeto.Server.IPMI.Device");
                commandIPMIDetails.Parameters.Add("QueryString", qs);
                // The lambda captures this round's number. Example: a GUID change issues round 3,
                // another issues round 4, and a round-3 reply arriving afterwards sees 3 != 4 and
                // is ignored.
                commandIPMIDetails.CommandCompleted += (s, a) => { if (query == queryCount) OnGetIPMIDetailsCommandComplete(s, a); };

                Gateway.ExecuteAsync(commandIPMIDetails);
                
                AsyncDataCommand<string> commandFan = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                commandFan.Parameters.Add("ClassString", "Eldeto.Server.IPMI.Fan");
                commandFan.Parameters.Add("QueryString", qs);
                commandFan.CommandCompleted += (s, a) => { if (query == queryCount) OnGetFanCommandComplete(s, a); };
                Gateway.ExecuteAsync(commandFan);

                AsyncDataCommand<string> commandLanCfg = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                commandLanCfg.Parameters.Add("ClassString", "Eldeto.Server.IPMI.LanCfg");
                commandLanCfg.Parameters.Add("QueryString", qs);
                commandLanCfg.CommandCompleted += (s, a) => { if (query == queryCount) OnGetLanCfgCommandComplete(s, a); };
                this.Gateway.ExecuteAsync(commandLanCfg);

                AsyncDataCommand<string> commandFRU = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                commandFRU.Parameters.Add("ClassString", "Eldeto.Server.IPMI.FRU");
                commandFRU.Parameters.Add("QueryString", qs);
                commandFRU.CommandCompleted += (s, a) => { if (query == queryCount) OnGetFRUCommandComplete(s, a); };
                Gateway.ExecuteAsync(commandFRU);

                AsyncDataCommand<string> commandSensors = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                commandSensors.Parameters.Add("ClassString", "Eldeto.Server.TELRAVOSensor");
                commandSensors.Parameters.Add("QueryString", qs);
                commandSensors.CommandCompleted += (s, a) => { if (query == queryCount) OnGetSensorsCommandComplete(s, a); };
                Gateway.ExecuteAsync(commandSensors);
            }
        }

        
        /// <summary>
        /// Uses only the first string in the result, because the loop breaks after it whether it
        /// deserializes to an item or to null. A parsed item puts its IP in the header message and
        /// fills the firmware, IPMI version and ACPI power state labels, then shows pgIPMI and
        /// cvGrids. A null item shows "Not Available" instead. An empty result changes nothing, so
        /// cvGrids stays collapsed from the GUID reset.
        /// </summary>
        private void OnGetIPMIDetailsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    foreach (string data in args.Result)
                    {
                        ipmiitems.Add(data);

                        IPMIItem item = Serializer.Deserialize<IPMIItem>(data);
                        if (item != null)
                        {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
                            tbMessage.Text = item.IP;

                            this.FWVer.Content = item.FWVer;
                            this.IPMIVer.Content = item.IPMIVer;
                            this.ACPIPowerState.Content = item.ACPIPowerState;

                            this.pgIPMI.Visibility = System.Windows.Visibility.Visible;

                            this.cvGrids.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                        else
                        {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
                            tbMessage.Text = "Not Available";
                            // Hidden rather than Collapsed, so in WPF the grids keep their layout
                            // space while not drawn.
                            this.cvGrids.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    errors.Add("OnGetIPMIDetailsCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                // A failed command gives the same "Not Available" display as a first item that
                // deserializes to null, and also records the error text.
                tbMessage.FontWeight = FontWeights.Bold;
                tbMessage.FontSize = 16;
                tbMessage.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
                tbMessage.Text = "Not Available";
                this.cvGrids.Visibility = System.Windows.Visibility.Hidden;

                errors.Add("OnGetIPMIDetailsCommandComplete error:" + args.Error.Message);
            }
        }

        /// <summary>
        /// Every fan string is processed with no break, so with several items the last non-null one
        /// decides the radio buttons.
        /// </summary>
        private void OnGetFanCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    foreach (string data in args.Result)
                    {
                        fanitems.Add(data);

                        FanItem item = Serializer.Deserialize<FanItem>(data);
                        if (item != null)
                        {
                            // Each mode button is checked only on an exact, case-sensitive match
                            // with the trimmed CurrentMode, so at most one is checked. For
                            // example, " Full Speed " checks FanFullMode, while "full speed"
                            // checks none. A null CurrentMode throws here and is recorded by the
                            // catch below.
                            this.FanStandardMode.IsChecked = item.CurrentMode.Trim().Equals("Standard Speed");
                            this.FanFullMode.IsChecked = item.CurrentMode.Trim().Equals("Full Speed");
                            this.FanOptimalMode.IsChecked = item.CurrentMode.Trim().Equals("Optimal Speed");
                            this.FanPUE2Mode.IsChecked = item.CurrentMode.Trim().Equals("PUE2 Optimal Speed");
                            this.FanHeavyIOMode.IsChecked = item.CurrentMode.Trim().Equals("Heavy IO Speed");
                            this.FanPUE3Mode.IsChecked = item.CurrentMode.Trim().Equals("PUE3 Optimal Speed");

                            // A mode is selectable only when its Support field trims to the
                            // lowercase text "true"; "True" or "1" leave it disabled.
                            this.FanStandardMode.IsEnabled = item.SupportStandard.Trim().Equals("true");
                            this.FanFullMode.IsEnabled = item.SupportFull.Trim().Equals("true");
                            this.FanOptimalMode.IsEnabled = item.SupportOptimal.Trim().Equals("true");
                            this.FanPUE2Mode.IsEnabled = item.SupportPUE2.Trim().Equals("true");
                            this.FanHeavyIOMode.IsEnabled = item.SupportHeavyIO.Trim().Equals("true");
                            this.FanPUE3Mode.IsEnabled = item.SupportPUE3.Trim().Equals("true");

                            // Fan data shares pgIPMI with the device details, so either reply
                            // alone can make that page visible.
                            this.pgIPMI.Visibility = System.Windows.Visibility.Visible;
                        }
                    }

                }
                catch (Exception ex)
                {
                    errors.Add("OnGetFanCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                errors.Add("OnGetFanCommandComplete error:" + args.Error.Message);
            }
        }

        /// <summary>
        /// Copies IP, gateway, netmask and MAC text from each parsed item into the BMC setting
        /// boxes and shows pgBMCSetting. With several items the last one wins, and an empty result
        /// leaves the page collapsed.
        /// </summary>
        private void OnGetLanCfgCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    foreach (string data in args.Result)
                    {
                        lancfgitems.Add(data);

                        LanCfgItem item = Serializer.Deserialize<LanCfgItem>(data);
                        if (item != null)
                        {
                            this.lanIP.Text = item.LanIP;
                            this.lanGateway.Text = item.LanGateway;
                            this.lanMASK.Text = item.LanNetmask;
                            this.lanMAC.Text = item.LanMAC;

                            this.pgBMCSetting.Visibility = System.Windows.Visibility.Visible;
                        }

                    }

                }
                catch (Exception ex)
                {
                    errors.Add("OnGetLanCfgCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                errors.Add("OnGetLanCfgCommandComplete error:" + args.Error.Message);
            }
        }

        /// <summary>
        /// Fills the product and board fields from each parsed FRU item, the last item winning, and
        /// shows pgFRU.
        /// </summary>
        private void OnGetFRUCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    foreach (string data in args.Result)
                    {
                        fruitems.Add(data);

                        FRUItem item = Serializer.Deserialize<FRUItem>(data);
                        if (item != null)
                        {
                            this.PM.Text = item.ProductManufacturerName;
                            this.PN.Text = item.ProductName;
                            this.PPM.Text = item.ProductPartModelNumber;
                            this.PV.Text = item.ProductVersion;
                            this.PS.Text = item.ProductSerialNumber;
  
                            this.BM.Text = item.BoardManufacturerName;
                            this.BPN.Text = item.BoardProductName;
                            this.BS.Text = item.BoardSerialNumber;
                            this.BP.Text = item.BoardPartNumber;

                            this.pgFRU.Visibility = System.Windows.Visibility.Visible;
                        }

                    }

                }
                catch (Exception ex)
                {
                    errors.Add("OnGetFRUCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                errors.Add("OnGetFRUCommandComplete error:" + args.Error.Message);
            }

            // Runs after every FRU outcome, including failures, and rebuilds the sensor grid from
            // whatever sensorsitems holds at that moment. If the sensor reply has not arrived yet,
            // the grid has only the header row, and the sensor page is still made visible.
            this.Sensors = this.sensorsitems;
        }

        /// <summary>
        /// Only collects the raw strings. Deserializing and drawing happen in the Sensors setter,
        /// which is reached at the end whatever the outcome.
        /// </summary>
        private void OnGetSensorsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    foreach (string data in args.Result)
                    {
                        sensorsitems.Add(data);
                    }
                }
                catch (Exception ex)
                {
                    errors.Add("OnGetSensorsCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                errors.Add("OnGetSensorsCommandComplete error:" + args.Error.Message);
            }

            // The setter does not compare with the old value, so passing the same list again still
            // rebuilds the grid. That lets this assignment show rows added after the FRU handler's
            // call.
            this.Sensors = this.sensorsitems;
        }

        /// <summary>
        /// The value is placed into the IP filter of every query that RunQuery sends.
        /// </summary>
        private string _guid;
        public string GUID
        {
            get
            {
                return _guid;
            }
            set
            {
                // Only a real change resets the view and queries again; assigning the current
                // value does nothing, including when both values are null.
                if (_guid != value)
                {
                    _guid = value;

                    // ContentSensors returns the cached viewer, so this reassigns the same grid.
                    // Its old rows stay until the Sensors setter rebuilds it, while the collapsed
                    // page keeps them out of view.
                    this.pgSensor.Content = ContentSensors();

                    this.pgSensor.Visibility = System.Windows.Visibility.Collapsed;

                    this.pgIPMI.Visibility = System.Windows.Visibility.Collapsed;

                    this.pgBMCSetting.Visibility = System.Windows.Visibility.Collapsed;

                    this.pgFRU.Visibility = System.Windows.Visibility.Collapsed;

                    this.cvGrids.Visibility = System.Windows.Visibility.Collapsed;

                    // The pages are collapsed before the queries go out, so none shows the
                    // previous address's data until a reply for the new one opens it again.
                    RunQuery();

                    // Raised once RunQuery has started the queries, not after their replies
                    // arrive.
                    OnPropertyChanged("GUID");
                }
            }
        }


        private ICollection<string> _ipmiStatus;
        /// <summary>
        /// When assigned, each string is deserialized as an IPMIItem, and the first item becomes
        /// two rows, IP and Version, in IPMIStatusGrid.
        /// </summary>
        public ICollection<string> IPMIStatus
        {
            get
            {
                return _ipmiStatus;
            }
            set
            {
                try
                {
                    if (value != null)
                    {
                        // Reference comparison: the same collection instance is not read again,
                        // but the page is still made visible below.
                        if (_ipmiStatus != value)
                        {
                            // All strings are deserialized before the grid is cleared, so an
                            // exception from the deserializer leaves the previous rows in place.
                            List<IPMIItem> items = new List<IPMIItem>();
                            foreach (string ss in value)
                            {
                                IPMIItem item = Serializer.Deserialize<IPMIItem>(ss);
                                items.Add(item);
                            }

                            ClearHostStatusRow();
                            // A null first item makes items[0].IP throw. The catch below logs it,
                            // and _ipmiStatus keeps its old value, so the same collection is read
                            // again on its next assignment.
                            if (items.Count >= 1)
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);

                                tbMessage.Text = items[0].IP;

                                // AddHostStatusRow skips a pair whose value is null, so a missing
                                // Version leaves only the IP row.
                                AddHostStatusRow("IP", items[0].IP);
                                AddHostStatusRow("Version", items[0].Version);
                            }
                            _ipmiStatus = value;
                            OnPropertyChanged("IPMIStatus");
                        }
                        this.pgIPMI.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Null hides the page but keeps the old rows and the old _ipmiStatus.
                        this.pgIPMI.Visibility = Visibility.Collapsed;
                    }
 
                }
                catch (Exception ex)
                {
                    // Exceptions stop here; they are written through MyLog with stack trace and
                    // message and are not rethrown.
                    MyLog.writeLog("IPMIStatus", "Exception " + Environment.NewLine + ex.StackTrace +
                                " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                }
            }
        }


        ICollection<string> _sensors;
        public ICollection<string> Sensors
        {
            get
            {
                return _sensors;
            }
            set
            {
                try
                {
                    
                    // A non-null collection always replaces the whole grid: the header first, then
                    // one row per string. An empty collection leaves just the header.
                    if (value != null) 
                    {
                        ClearSensorsRow();

                        foreach (String str in value)
                        {
                            // A string that deserializes to null is skipped by AddSensorsRow, so
                            // there can be fewer rows than strings. An exception stops the loop,
                            // keeping the rows drawn so far, the old _sensors and the page's
                            // visibility.
                            SensorItem item = Serializer.Deserialize<SensorItem>(str);
                            AddSensorsRow(item);
                        }

                        
                        _sensors = value;
                        OnPropertyChanged("Sensors");

                        this.pgSensor.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        this.pgSensor.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    MyLog.writeLog("IPMISensors", "Exception " + Environment.NewLine + ex.StackTrace +
                                " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                }
            }
        }


        //IPMIStatus
        int row;
        /// <summary>
        /// Appends a name/value pair as a new auto-height row at index row, with a bordered cell in
        /// each of the two columns. A pair with a null side is dropped and uses no row.
        /// </summary>
        private void AddHostStatusRow(string Name, string Value)
        {
  
            if (Name != null && Value != null)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(0, GridUnitType.Auto);
                this.IPMIStatusGrid.RowDefinitions.Add(rd);

                TextBlock tb = new TextBlock();
                tb.Text = Name;
                Border brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 0);
                Grid.SetRow(brd, this.row);
                this.IPMIStatusGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = Value;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 1);
                Grid.SetRow(brd, this.row);
                this.IPMIStatusGrid.Children.Add(brd);

                // Moves to the next free row; ClearHostStatusRow sets it back to 0.
                this.row++;
            }
        }

        /// <summary>
        /// Removes the cells and restarts numbering at row 0, so the next pair goes to the top.
        /// </summary>
        private void ClearHostStatusRow()
        {
            this.IPMIStatusGrid.Children.Clear();
            this.row = 0;
        }

        ScrollViewer svIPMI;
        System.Windows.Controls.StackPanel stkIPMIStatus;
        Grid IPMIStatusGrid;
        /// <summary>
        /// Creates the viewer, panel and two-column grid on the first call only, then returns the
        /// same viewer. Column 0 sizes to its content; column 1 keeps the default star width and
        /// takes the rest.
        /// </summary>
        public ScrollViewer ContentIPMIStatus()
        {
            if (svIPMI == null)
            {
                this.stkIPMIStatus = new System.Windows.Controls.StackPanel();
                this.stkIPMIStatus.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.stkIPMIStatus.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.IPMIStatusGrid = new Grid();

                ColumnDefinition col0 = new ColumnDefinition();
                col0.Width = new GridLength(0, GridUnitType.Auto);
                this.IPMIStatusGrid.ColumnDefinitions.Add(col0);

                ColumnDefinition col1 = new ColumnDefinition();
                this.IPMIStatusGrid.ColumnDefinitions.Add(col1);
                
                Border brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = this.IPMIStatusGrid };

                this.stkIPMIStatus.Children.Add(brd);
 
                this.svIPMI = new ScrollViewer();
                this.svIPMI.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svIPMI.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svIPMI.Content = this.stkIPMIStatus;
            }

            return this.svIPMI;
        }

        //Sensors
        int sensorRow;
        /// <summary>
        /// Writes the bold column titles into row sensorRow, which is 0 when called from
        /// ClearSensorsRow. The counter then moves on, so sensor rows start at 1. The seven titles
        /// match the seven cells that AddSensorsRow fills.
        /// </summary>
        private void AddSensorsHeader()
        {
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(0, GridUnitType.Auto);
            this.SensorsGrid.RowDefinitions.Add(rd);

            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "State";

            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Horizontal;
            stk.Children.Add(tb);
            Border brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = stk };
            Grid.SetColumn(brd, 0);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Name";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 1);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Reading";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 2);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "LowNR";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 3);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "LowCT";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 4);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "HighCT";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 5);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "HighNR";
            brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(brd, 6);
            Grid.SetRow(brd, this.sensorRow);
            this.SensorsGrid.Children.Add(brd);

            this.sensorRow++;
        }
        /// <summary>
        /// A null sensor is ignored and takes no row. Column 0 shows a 16x16 icon chosen from the
        /// status text; the other six columns show the item's strings as they are. Example: after
        /// the header, three sensors land in rows 1, 2 and 3 and leave sensorRow at 4.
        /// </summary>
        private void AddSensorsRow(SensorItem sensor)
        {
            if (sensor != null)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(0, GridUnitType.Auto);
                this.SensorsGrid.RowDefinitions.Add(rd);

                TextBlock tb = new TextBlock();
                tb.Text = sensor.SensorStatus;
                Image img = new Image();
                img.Width = 16;
                img.Height = 16;

                // The status is trimmed and lowercased before the comparison, so "OK" and " ok "
                // both give Healthy.png. Any other text, including an empty one, gives
                // Critical.png. A null SensorStatus throws here, and the Sensors setter catches
                // it.
                if (sensor.SensorStatus.Trim().ToLower().Equals("ok"))
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Healthy.png", UriKind.RelativeOrAbsolute));
                else
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Critical.png", UriKind.RelativeOrAbsolute));

                StackPanel stk = new StackPanel();
                stk.Orientation = Orientation.Horizontal;
                stk.Children.Add(img);

                Border brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = stk };
                Grid.SetColumn(brd, 0);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.Sensor;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 1);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.Reading;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 2);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.LowNR;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 3);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.LowCT;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 4);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.HighCT;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 5);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);

                tb = new TextBlock();
                tb.Text = sensor.HighNR;
                brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(brd, 6);
                Grid.SetRow(brd, this.sensorRow);
                this.SensorsGrid.Children.Add(brd);


                this.sensorRow++;
            }
        }


        /// <summary>
        /// Clearing the children and setting sensorRow to 0 puts the header back at row 0, so each
        /// rebuild starts from a table holding only the titles.
        /// </summary>
        private void ClearSensorsRow()
        {
            this.SensorsGrid.Children.Clear();
            this.sensorRow = 0;
            this.AddSensorsHeader();
        }

        ScrollViewer svSensor;
        System.Windows.Controls.StackPanel stkSensors;
        Grid SensorsGrid;
        /// <summary>
        /// Builds the viewer once and returns the cached one after that. The constructor and the
        /// GUID setter both call it, and SensorsGrid is created only on that first call, so it is
        /// never replaced.
        /// </summary>
        public ScrollViewer ContentSensors()
        {
            if (svSensor == null)
            {
                this.stkSensors = new System.Windows.Controls.StackPanel();
                this.stkSensors.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.stkSensors.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.SensorsGrid = new Grid();

                ColumnDefinition col0 = new ColumnDefinition();
                // Column 0 fits the icon. Columns 1 to 6 keep the default star width and split the
                // remaining width equally.
                col0.Width = new GridLength(0, GridUnitType.Auto);
                this.SensorsGrid.ColumnDefinitions.Add(col0);

                ColumnDefinition col1 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col1);

                ColumnDefinition col2 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col2);

                ColumnDefinition col3 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col3);

                ColumnDefinition col4 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col4);

                ColumnDefinition col5 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col5);

                ColumnDefinition col6 = new ColumnDefinition();
                this.SensorsGrid.ColumnDefinitions.Add(col6);

                Border brd = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = this.SensorsGrid };

                this.stkSensors.Children.Add(brd);


                this.svSensor = new ScrollViewer();
                this.svSensor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svSensor.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svSensor.Content = this.stkSensors;
            }

            return this.svSensor;
        }
    }
}
