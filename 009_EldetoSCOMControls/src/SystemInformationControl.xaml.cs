/*
 * Shows system information for one monitored host, pulled from the data gateway. Notify marks the
 * control ready and calls RunQuery, which sends one host-status query and nine category queries
 * with the same IP and HostOID criterion. Each category handler stores its raw result strings in
 * its own list and records "true" or "false" in Asyncitems. ShowSummaryPage waits until no entry
 * is "init", then shows only the tree items whose query returned data and opens the first visible
 * one. TreeViewItem_Selected deserializes the stored strings of the chosen category and builds one
 * TabControl per record through AddTabControl, ClearHostStatusRow and AddHostStatusRow. These
 * share the fields pageHostStatus, HostStatusGrid and row.
 */
namespace Eldeto.SCOM.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.EnterpriseManagement.CompositionEngine;
    using Microsoft.EnterpriseManagement.Presentation.DataAccess;
    using Microsoft.Practices.Unity;
    using com.eldeto.scom;
    using SOLNETORClass = com.eldeto.scom.SOLNETORClass;
    using SELLEZOSerialization = com.eldeto.scom.SELLEZOSerialization;
    using System.Linq;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ComponentBuildUpRequired]
    public partial class SystemInformationControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Set by Notify; RunQuery sends nothing while this is false, so queries wait until the
        /// composition engine has called Notify.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Vertical stack inside svTabControls that holds one TabControl per displayed record;
        /// ClearCanvas empties it before each category is drawn.
        /// </summary>
        private StackPanel stkTabControls;
        /// <summary>
        /// Both fields point at the TabControl and TabItem most recently built by AddTabControl;
        /// each call replaces them, and earlier tabs stay reachable only through stkTabControls.
        /// </summary>
        private TabControl tab;
        private TabItem pageHostStatus;
        StackPanel stkHostStatus;
        /// <summary>
        /// Grid of the newest tab, replaced by each ContentHostStatus call; AddHostStatusRow and
        /// ClearHostStatusRow always act on whichever grid was built last.
        /// </summary>
        Grid HostStatusGrid;
        /// <summary>
        /// Accepts a serialized host record. A new non-null value rebuilds the host tab and raises
        /// PropertyChanged, while null collapses that tab. Exceptions are logged and never leave
        /// the setter.
        /// </summary>
        public string HostStatus
        {
            get
            {
                return _hostStatus;
            }
            set
            {
                try
                {
                    // The null branch below only hides the current tab and leaves _hostStatus
                    // unchanged, so setting the same string again afterwards skips the rebuild and
                    // just shows the tab again.
                    if (value != null)
                    {
                        // An unchanged string skips deserialization, the rebuild and the change
                        // notification, but still reaches the visibility step below.
                        if (_hostStatus != value)
                        {
                            // Deserialize runs inside the try, so an exception it throws is logged
                            // in the catch block and _hostStatus keeps its old value.
                            SOLNETORClass.HostItem item = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.HostItem>(value);
                            // Only a non-null record gets a tab; for a null result the banner
                            // shows the raw string instead, and no tab is built for that value.
                            if (item != null)
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = "Host Name: "+item.HostName;
                                // The host gets its own tab, as each category record does, and
                                // rows restart at index 0, so the table holds only this host's
                                // fields.
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Host Status";
                                AddHostStatusRow("Status", item.Status);
                                AddHostStatusRow("Address", item.Address);
                                AddHostStatusRow("LastCheck", item.LastCheck);
                                AddHostStatusRow("StateType", item.StateType);
                                AddHostStatusRow("StatusInformation", item.StatusInformation);
                            }
                            else
                            {
                                // Same orange bold style as the host-name banner, but the text is
                                // the unparsed value, so a plain message string can be shown
                                // through this property.
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = value;
                            }
                            // Stored after the UI work, so the next set compares against this
                            // string even when it could not be parsed.
                            _hostStatus = value;
                            OnPropertyChanged("HostStatus");
                        }
                        // This targets the last TabItem built, which is the host tab only if no
                        // category has been drawn since.
                        pageHostStatus.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Hides whichever TabItem pageHostStatus currently refers to; the
                        // TabControl around it stays in stkTabControls.
                        pageHostStatus.Visibility = Visibility.Collapsed;
                    }

                }
                catch (Exception e)
                {
                    // The stack trace and message go to the log, and the exception does not reach
                    // the caller of the setter.
                    com.Eldeto.Log.MyLog.writeLog("HostStatus"
                        , "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]"
                        , com.Eldeto.Log.MyLog.LogLevel.Error, true);
                }
            }
        }
        /// <summary>
        /// Next free row index in HostStatusGrid. It is shared by every tab, so it must be reset to
        /// 0 whenever a new grid is started.
        /// </summary>
        private int row;
        /// <summary>
        /// Builds a fresh TabControl holding one TabItem and appends it to stkTabControls. It also
        /// points pageHostStatus and, through ContentHostStatus, HostStatusGrid at the new objects,
        /// so the row calls that follow fill this tab. Callers set the Header afterwards, since it
        /// starts as an empty string.
        /// </summary>
        private void AddTabControl()
        {
            // A new TabControl per record, not a new tab in a shared control, so several records
            // of one category appear as separate stacked tab strips.
            tab = new TabControl();
            tab.VerticalAlignment = VerticalAlignment.Stretch;
            tab.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            tab.Visibility = Visibility.Visible;
            pageHostStatus = new TabItem();
            pageHostStatus.Header = "";
            pageHostStatus.VerticalAlignment = VerticalAlignment.Stretch;
            pageHostStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            // ContentHostStatus also replaces the HostStatusGrid field, which is why AddTabControl
            // has to run before ClearHostStatusRow and the AddHostStatusRow calls.
            pageHostStatus.Content = ContentHostStatus();
            pageHostStatus.Visibility = Visibility.Visible;
            tab.Items.Add(pageHostStatus);
            // Appended last, so records appear top to bottom in the order the caller builds them.
            stkTabControls.Children.Add(tab);

        }
        /// <summary>
        /// Adds one name/value row to the current HostStatusGrid. A null name or value adds nothing
        /// and leaves the row index unchanged, so missing fields leave no blank rows. Errors go to
        /// tbError instead of propagating.
        /// </summary>
        private void AddHostStatusRow(string Name, string Value)
        {
            try
            {
                // Both must be non-null. For example, a BIOS record with a null release date gets
                // five rows, numbered 0 to 4, instead of six.
                if (Name != null && Value!=null  )
                {
                    // One Auto-height row definition per added pair, so the grid grows exactly as
                    // rows are filled and the height fits the text.
                    RowDefinition row0 = new RowDefinition();
                    row0.Height = new GridLength(0, GridUnitType.Auto);
                    HostStatusGrid.RowDefinitions.Add(row0);

                    TextBlock tb = new TextBlock();
                    tb.Text = Name;
                    Border border = new Border
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = tb
                    };
                    Grid.SetColumn(border, 0);
                    // Both cells use the current row value, which is incremented only after both
                    // are placed.
                    Grid.SetRow(border, row);
                    HostStatusGrid.Children.Add(border);

                    tb = new TextBlock();
                    // The value column is fixed at 300 wide, while the name column in
                    // ContentHostStatus sizes to its widest label.
                    tb.Width = 300;
                    tb.Text = Value;
                    border = new Border
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = tb
                    };
                    Grid.SetColumn(border, 1);
                    Grid.SetRow(border, row);
                    HostStatusGrid.Children.Add(border);


                    // Advancing here, after both cells exist, keeps row equal to the number of row
                    // definitions added since the last ClearHostStatusRow.
                    row++;
                }
            }
            catch (Exception e)
            {
                // Only the message is kept, and it overwrites any earlier text in tbError.
                tbError.Text = e.Message;
            }

        }
        /// <summary>
        /// Removes the cells and resets the shared counter. Row definitions are not removed;
        /// callers clear a grid that AddTabControl has just created, which has none yet.
        /// </summary>
        private void ClearHostStatusRow()
        {
            HostStatusGrid.Children.Clear();
            row = 0;
        }
        /// <summary>
        /// Removes every TabControl, including the host tab built by the HostStatus setter, so each
        /// category selection starts from an empty area.
        /// </summary>
        private void ClearCanvas()
        {
            stkTabControls.Children.Clear();
        }
        /// <summary>
        /// Builds the content of one record tab: a two-column Grid inside a border, inside a
        /// StackPanel, inside a ScrollViewer of height 200 that scrolls vertically when needed. The
        /// stkHostStatus, HostStatusGrid and svHostStatus fields are all overwritten with the new
        /// objects.
        /// </summary>
        public ScrollViewer ContentHostStatus()
        {
            stkHostStatus = new StackPanel();
            stkHostStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            stkHostStatus.VerticalAlignment = VerticalAlignment.Stretch;

            // Assigned to the field before rows are added, because AddHostStatusRow reads
            // HostStatusGrid and not a value passed to it.
            HostStatusGrid = new Grid();

            ColumnDefinition column0 = new ColumnDefinition();
            // Auto width lets the label column fit its longest name.
            column0.Width = new GridLength(0, GridUnitType.Auto);
            HostStatusGrid.ColumnDefinitions.Add(column0);
            // A ColumnDefinition with no width set takes the default star width, so the value
            // column gets the remaining space.
            column0 = new ColumnDefinition();
            HostStatusGrid.ColumnDefinitions.Add(column0);

            Border border = new Border

            {
                BorderBrush = new SolidColorBrush(Colors.Black),
                BorderThickness = new Thickness(1),
                Child = HostStatusGrid
            };

            stkHostStatus.Children.Add(border);

            svHostStatus = new ScrollViewer();
            svHostStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // A fixed 200 height means a record with many rows scrolls inside its own tab.
            svHostStatus.Height = 200;
            svHostStatus.Content = stkHostStatus;


            return svHostStatus;
        }
        /// <summary>
        /// Last accepted HostStatus string, used only for the change check in the setter.
        /// </summary>
        private string _hostStatus;
        public event PropertyChangedEventHandler PropertyChanged;

        private ScrollViewer svHostStatus;
        private ScrollViewer svTabControls;

        /// <summary>
        /// Reads the event into the check and the call, so a record with no subscribers raises
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Unity fills this property when the control is built up; RunQuery sends all ten commands
        /// through it.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }

        /// <summary>
        /// Marks the control ready and starts the queries only when GlobalVars.GUID is not empty.
        /// An empty GUID leaves _guid at "" and sends no commands.
        /// </summary>
        public void Notify()
        {
            this.initialized = true;
            // The GUID string is copied into _guid here, so RunQuery uses the value seen at Notify
            // time even if GlobalVars.GUID changes later.
            if (!GlobalVars.GUID.Equals(""))
            {
                _guid = GlobalVars.GUID;
                RunQuery();
            }
        }

        /// <summary>
        /// Holds two space-separated parts: the first is matched to the IP field and the second to
        /// HostOID.
        /// </summary>
        private string _guid = "";
        /// <summary>
        /// Sends ten asynchronous GetDataObjects commands that share one criteria string, each to a
        /// different class. Each has its own completion handler. They run independently, so
        /// handlers may finish in any order, and ShowSummaryPage relies on Asyncitems rather than
        /// on that order.
        /// </summary>
        private void RunQuery()
        {
            if (initialized)
            {
                // Example: _guid "hostA 7" splits into para[0] "hostA" and para[1] "7".
                string[] para = _guid.Split(' ');
                // Single quotes in each part are doubled so they stay inside the quoted literal.
                // For example, x'y becomes 'x''y'. With "hostA 7" the filter compares IP to
                // 'hostA' and HostOID to '7'.
                var criteria = "[Eldeto.Server.SSM].[IP]='" + para[0].Replace("'", "''") + "'" + " And [Eldeto.Server.SSM.Host].[HostOID]='" + para[1].Replace("'", "''") + "'";
                // The host-status command has no Asyncitems key, so ShowSummaryPage never waits
                // for it; its handler only sets the banner text.
                var command = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command.Parameters.Add("ClassString", "Eldeto.Server.SSM.Host");
                command.Parameters.Add("QueryString", criteria);
                // The handler is attached before ExecuteAsync so a result that completes quickly
                // is not missed.
                command.CommandCompleted += OnGetHostStatusCommandComplete;
                this.Gateway.ExecuteAsync(command);

                // The remaining nine commands follow the same pattern and differ only in class
                // name and handler; each handler's key must match one set to "init" in the
                // constructor.
                var command2 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command2.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.ComputerSystems");
                command2.Parameters.Add("QueryString", criteria);
                command2.CommandCompleted += OnGetComputerSystemsCommandComplete;
                this.Gateway.ExecuteAsync(command2);

                var command3 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command3.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.OS");
                command3.Parameters.Add("QueryString", criteria);
                command3.CommandCompleted += OnGetOSCommandComplete;
                this.Gateway.ExecuteAsync(command3);

                var command4 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command4.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Processors");
                command4.Parameters.Add("QueryString", criteria);
                command4.CommandCompleted += OnGetProcessorsCommandComplete;
                this.Gateway.ExecuteAsync(command4);

                var command5 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command5.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Memory");
                command5.Parameters.Add("QueryString", criteria);
                command5.CommandCompleted += OnGetMemoryCommandComplete;
                this.Gateway.ExecuteAsync(command5);

                var command6 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command6.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.DiskDrives");
                command6.Parameters.Add("QueryString", criteria);
                command6.CommandCompleted += OnGetDiskDrivesCommandComplete;
                this.Gateway.ExecuteAsync(command6);

                var command7 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command7.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Networks");
                command7.Parameters.Add("QueryString", criteria);
                command7.CommandCompleted += OnGetNetworksCommandComplete;
                this.Gateway.ExecuteAsync(command7);

                var command8 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command8.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.BIOS");
                command8.Parameters.Add("QueryString", criteria);
                command8.CommandCompleted += OnGetBIOSCommandComplete;
                this.Gateway.ExecuteAsync(command8);

                var command9 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command9.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.IPMI");
                command9.Parameters.Add("QueryString", criteria);
                command9.CommandCompleted += OnGetIPMICommandComplete;
                this.Gateway.ExecuteAsync(command9);

                var command10 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command10.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Baseboards");
                command10.Parameters.Add("QueryString", criteria);
                command10.CommandCompleted += OnGetBaseboardsCommandComplete;
                this.Gateway.ExecuteAsync(command10);
            }
        }
        /// <summary>
        /// Error and exception messages from the completion handlers are collected here.
        /// </summary>
        private List<string> errors = new List<string>();
        /// <summary>
        /// Raw serialized records as returned by the gateway, one list per query. They are
        /// deserialized only when a category is selected.
        /// </summary>
        private List<string> hostitems = new List<string>();
        private List<string> computersystemsitems = new List<string>();
        private List<string> ositems = new List<string>();
        private List<string> processorsitems = new List<string>();
        private List<string> memoryitems = new List<string>();
        private List<string> diskdrivesitems = new List<string>();
        private List<string> networksitems = new List<string>();
        private List<string> biositems = new List<string>();
        private List<string> ipmiitems = new List<string>();
        private List<string> baseboardsitems = new List<string>();
        
        /// <summary>
        /// One entry per category query, valued "init", "true" or "false". The constructor seeds
        /// all nine keys with "init", and ShowSummaryPage acts only once none is still "init".
        /// </summary>
        private Dictionary<string, string> Asyncitems = new Dictionary<string,string>();

        /// <summary>
        /// Sets the banner from the first result record and ignores the rest. It does not touch
        /// Asyncitems, so it has no effect on when ShowSummaryPage runs.
        /// </summary>
        private void OnGetHostStatusCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            if (args.Error == null)
            {
                try
                {
                    // Each string is added to hostitems before it is parsed, so even a record that
                    // fails to deserialize is kept.
                    foreach (string item in args.Result)
                    {
                        hostitems.Add(item);
                        SOLNETORClass.HostItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.HostItem>(item);
                        if (DataItems == null)
                        {
                            // Both branches break, so at most one record is examined whatever the
                            // result holds.
                            break;
                        }
                        tbMessage.FontWeight = FontWeights.Bold;
                        tbMessage.FontSize = 16;
                        tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                        tbMessage.Text = "Host Name: " + DataItems.HostName;
                        break;
                    }
                }
                catch (Exception e)
                {
                    errors.Add("OnGetHostStatusCommandComplete exception:" + e.Message);
                }
            }
            else
            {
                errors.Add("OnGetHostStatusCommandComplete error:" + args.Error.Message);
            }
        }
        /// <summary>
        /// Stores the raw computer-system records. The finally block updates this category's
        /// Asyncitems entry and calls ShowSummaryPage on every path.
        /// </summary>
        private void OnGetComputerSystemsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {

            try
            {
                // The early return still runs the finally block, which records "false" because
                // Error is set.
                if (args.Error != null)
                {
                    errors.Add("OnGetComputerSystemsCommandComplete error:" + args.Error.Message);
                    return;
                }
                // Strings are stored as they are; parsing happens in TreeViewItem_Selected.
                foreach (string item in args.Result)
                {
                    computersystemsitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetComputerSystemsCommandComplete exception:" + e.Message);
            }
            finally
            {
                // Any returned record marks the category "true", even if none deserialize later.
                // An empty or failed result marks it "false", so its tree item stays collapsed.
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetComputerSystemsCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetComputerSystemsCommand"] = "false";
                }
                ShowSummaryPage();
            }

        }
        /// <summary>
        /// Same pattern as the computer-system handler, for the operating-system records stored in
        /// ositems.
        /// </summary>
        private void OnGetOSCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("GetOSCommand error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    ositems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("GetOSCommand exception:" + e.Message);
            }
            finally
            {
                // With three OS records the key becomes "true"; with an empty result or any error
                // it becomes "false", and either way it is no longer "init".
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetOSCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetOSCommand"] = "false";
                }
                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for processor records, with GetProcessorsCommand as the key that
        /// ShowSummaryPage reads for tviProcessor.
        /// </summary>
        private void OnGetProcessorsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetProcessorsCommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    processorsitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetProcessorsCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetProcessorsCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetProcessorsCommand"] = "false";
                }
                ShowSummaryPage();
            }

        }
        /// <summary>
        /// Same pattern for memory records in memoryitems and the GetMemoryCommand key behind
        /// tviMemory.
        /// </summary>
        private void OnGetMemoryCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("GetMemoryCommand error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    memoryitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetMemoryCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetMemoryCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetMemoryCommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for disk-drive records in diskdrivesitems and the GetDiskDrivesCommand key
        /// behind tviDiskDrive.
        /// </summary>
        private void OnGetDiskDrivesCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetDiskDrivesCommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    diskdrivesitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetDiskDrivesCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetDiskDrivesCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetDiskDrivesCommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for network records in networksitems and the GetNetworksCommand key behind
        /// tviNetwork.
        /// </summary>
        private void OnGetNetworksCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetNetworksCommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    networksitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetNetworksCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetNetworksCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetNetworksCommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for BIOS records in biositems and the GetBIOSCommand key behind tviBIOS.
        /// </summary>
        private void OnGetBIOSCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetBIOSCommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    biositems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetBIOSCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetBIOSCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetBIOSCommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for IPMI records in ipmiitems and the GetIPMICommand key behind tviIPMI.
        /// </summary>
        private void OnGetIPMICommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetIPMICommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    ipmiitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetIPMICommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetIPMICommand"] = "true";
                }
                else
                {
                    Asyncitems["GetIPMICommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Same pattern for baseboard records in baseboardsitems and the GetBaseboardsCommand key
        /// behind tviBaseBoard.
        /// </summary>
        private void OnGetBaseboardsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            try
            {
                if (args.Error != null)
                {
                    errors.Add("OnGetBaseboardsCommandComplete error:" + args.Error.Message);
                    return;
                }
                foreach (string item in args.Result)
                {
                    baseboardsitems.Add(item);
                }
            }
            catch (Exception e)
            {
                errors.Add("OnGetBaseboardsCommandComplete exception:" + e.Message);
            }
            finally
            {
                if (args.Error == null && args.Result.Count() > 0)
                {
                    Asyncitems["GetBaseboardsCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetBaseboardsCommand"] = "false";
                }

                ShowSummaryPage();
            }
        }
        /// <summary>
        /// Static, so one lock object is shared by every instance of this control, not one per
        /// instance.
        /// </summary>
        private static readonly object thisLock = new object();
        /// <summary>
        /// Builds the scrolling area that holds record tabs and seeds the nine category keys with
        /// "init". The keys must exist before any completion handler or ShowSummaryPage reads them.
        /// </summary>
        public SystemInformationControl()
        {
            
            // Must come first: cvGrids and the tree items used later are created by the XAML that
            // InitializeComponent loads.
            this.InitializeComponent();
            stkTabControls = new StackPanel();
            stkTabControls.HorizontalAlignment = HorizontalAlignment.Stretch;
            stkTabControls.VerticalAlignment = VerticalAlignment.Stretch;
            stkTabControls.Orientation = Orientation.Vertical;

            svTabControls = new ScrollViewer();
            svTabControls.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // The outer viewer is 400 high, and each record tab inside it scrolls at 200.
            svTabControls.Height = 400;
            svTabControls.Content = stkTabControls;

            cvGrids.Children.Add(svTabControls);
            cvGrids.Visibility = Visibility.Visible;

            // The nine keys below match the handler keys exactly; a missing key would make the
            // ShowSummaryPage indexer throw, which would end up in tbError.
            this.Asyncitems.Clear();
            this.Asyncitems["GetComputerSystemsCommand"] = "init";
            this.Asyncitems["GetOSCommand"] = "init";
            this.Asyncitems["GetProcessorsCommand"] = "init";
            this.Asyncitems["GetMemoryCommand"] = "init";
            this.Asyncitems["GetDiskDrivesCommand"] = "init";
            this.Asyncitems["GetNetworksCommand"] = "init";
            this.Asyncitems["GetBIOSCommand"] = "init";
            this.Asyncitems["GetIPMICommand"] = "init";
            this.Asyncitems["GetBaseboardsCommand"] = "init";
        }

        /// <summary>
        /// Thread Lock: Only one thread execute function body.
        /// </summary>
        private void ShowSummaryPage()
        {
            lock (thisLock)
            {
                try
                {
                    // While any category is still "init" nothing is shown, so only the call after
                    // the ninth category reports does the work. For example, with eight keys
                    // reported and BIOS still "init", the method returns here.
                    foreach (KeyValuePair<string, string> item in this.Asyncitems)
                    {
                        if (item.Value.Equals("init"))
                        {
                            return;
                        }
                    }
                    // A category's tree item is visible only for "true"; "false" from an error or
                    // an empty result collapses it.
                    tviMemory.Visibility = Asyncitems["GetMemoryCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviDiskDrive.Visibility = Asyncitems["GetDiskDrivesCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviNetwork.Visibility = Asyncitems["GetNetworksCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviProcessor.Visibility = Asyncitems["GetProcessorsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;

                    tviBIOS.Visibility = Asyncitems["GetBIOSCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviIPMI.Visibility = Asyncitems["GetIPMICommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviOperatingSystem.Visibility = Asyncitems["GetOSCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviComputerSystem.Visibility = Asyncitems["GetComputerSystemsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviBaseBoard.Visibility = Asyncitems["GetBaseboardsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;

                    // Items are checked in the order tviHardware holds them, and the first visible
                    // one is opened automatically.
                    foreach (TreeViewItem tvi in tviHardware.Items)
                    {
                        if (tvi.Visibility == Visibility.Visible)
                        {
                            // Called directly rather than through a selection event; the handler
                            // does not read its event args, so null is passed.
                            TreeViewItem_Selected(tvi, null);
                            return;
                        }
                    }
                    // Reached only when all nine categories came back empty or failed, leaving
                    // nothing to open.
                    tbCategory.Text = "Not Available";

                }
                catch (Exception e)
                {
                    tbError.Text = e.Message;
                }
            }

        }

        /// <summary>
        /// Draws the chosen category: it clears the message fields and all tabs, then picks the
        /// record list by the item's Name. For each stored string that deserializes to a non-null
        /// record it builds a new tab and fills its rows. Any exception stops the drawing and shows
        /// its message in tbError.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {

            // A sender that is not a TreeViewItem gives null here; the switch then throws inside
            // the try and the message lands in tbError.
            TreeViewItem item = sender as TreeViewItem;

            tbError.Text = "";
            tbCategory.Text = "";
            // Clearing first means a category change replaces the previous tabs instead of adding
            // to them.
            ClearCanvas();
            try
            {
                // The case strings must match the x:Name values of the tree items; an unmatched
                // name shows "Not Available".
                switch (item.Name)
                {
                    case "tviBIOS":
                        tbCategory.Text = item.Header.ToString();
                        // Example: two stored BIOS strings that both parse give two stacked
                        // TabControls, each with one "BIOS" tab; a string that gives null adds no
                        // tab.
                        foreach (string bios in biositems)
                        {
                            SOLNETORClass.SysInfo_BIOSItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_BIOSItem>(bios);
                            if (DataItems != null)
                            {
                                // AddTabControl runs before ClearHostStatusRow because it swaps in
                                // the new grid; the clear then resets row to 0 for that grid.
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "BIOS";
                                AddHostStatusRow("Manufacturer", DataItems.biosManufacturer);
                                AddHostStatusRow("Version", DataItems.biosVersion);
                                AddHostStatusRow("ReleaseDate", DataItems.biosReleaseDate);
                                AddHostStatusRow("SMBIOSMajorVersion", DataItems.biosSMBIOSMajorVersion);
                                AddHostStatusRow("SMBIOSMinorVersion", DataItems.biosSMBIOSMinorVersion);
                                AddHostStatusRow("SMBIOSPresent", DataItems.biosSMBIOSPresent);
                            }
                        }
                        break;
                    // Each case below repeats the BIOS steps with its own list, record type, tab
                    // header and field rows.
                    case "tviBaseBoard":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string baseboard in baseboardsitems)
                        {
                            SOLNETORClass.SysInfo_BaseboardsItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_BaseboardsItem>(baseboard);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "BaseBoard";
                                AddHostStatusRow("Product", DataItems.boardProduct);
                                AddHostStatusRow("Manufacturer", DataItems.boardManufacturer);
                                AddHostStatusRow("SerialNumber", DataItems.boardSerialNumber);
                                AddHostStatusRow("AssetTag", DataItems.boardAssetTag);
                                AddHostStatusRow("Version", DataItems.boardVersion);
                            }
                        }
                        break;
                    case "tviComputerSystem":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string computersystem in computersystemsitems)
                        {
                            SOLNETORClass.SysInfo_ComputerSystemsItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_ComputerSystemsItem>(computersystem);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Computer System";
                                AddHostStatusRow("Name", DataItems.csName);
                                AddHostStatusRow("Manufacturer", DataItems.csManufacturer);
                                AddHostStatusRow("Model", DataItems.csModel);
                                AddHostStatusRow("NumOfProcessors", DataItems.csNumOfProcessors);
                                AddHostStatusRow("TotalMemory", DataItems.csTotalMemory);
                            }
                        }
                        break;
                    case "tviDiskDrive":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string diskdrive in diskdrivesitems)
                        {
                            SOLNETORClass.SysInfo_DiskDrivesItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_DiskDrivesItem>(diskdrive);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Disk Drive";
                                AddHostStatusRow("Name", DataItems.diskName);
                                AddHostStatusRow("InterfaceType", DataItems.diskInterfaceType);
                                AddHostStatusRow("Size", DataItems.diskSize);
                                AddHostStatusRow("Model", DataItems.diskModel);
                                AddHostStatusRow("SerialNumber", DataItems.diskSerialNumber);
                                AddHostStatusRow("ControllerName", DataItems.diskControllerName);
                            }
                        }
                        break;
                    case "tviMemory":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string memory in memoryitems)
                        {
                            SOLNETORClass.SysInfo_MemoryItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_MemoryItem>(memory);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Memory";
                                AddHostStatusRow("Tag", DataItems.memTag);
                                AddHostStatusRow("DeviceLocator", DataItems.memDeviceLocator);
                                AddHostStatusRow("Manufacturer", DataItems.memManufacturer);
                                AddHostStatusRow("ManufacturingDate", DataItems.memManufacturingDate);
                                AddHostStatusRow("PartNumber", DataItems.memPartNumber);
                                AddHostStatusRow("SerialNumber", DataItems.memSerialNumber);
                                AddHostStatusRow("Capacity", DataItems.memCapacity);
                                AddHostStatusRow("Speed", DataItems.memSpeed);
                            }
                        }
                        break;
                    case "tviNetwork":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string network in networksitems)
                        {
                            SOLNETORClass.SysInfo_NetworksItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_NetworksItem>(network);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Network";
                                AddHostStatusRow("IPv4Address", DataItems.netIPv4Address);
                                AddHostStatusRow("IPv6Address", DataItems.netIPv6Address);
                                AddHostStatusRow("MACAddress", DataItems.netMACAddress);
                                AddHostStatusRow("MACAddress2", DataItems.netMACAddress2);
                                AddHostStatusRow("MACAddress3", DataItems.netMACAddress3);
                                AddHostStatusRow("MACAddress4", DataItems.netMACAddress4);
                                AddHostStatusRow("SubnetMask", DataItems.netSubnetMask);
                                AddHostStatusRow("Description", DataItems.netDescription);
                            }
                        }

                        break;
                    case "tviProcessor":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string processor in processorsitems)
                        {
                            SOLNETORClass.SysInfo_ProcessorsItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_ProcessorsItem>(processor);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Processor";
                                AddHostStatusRow("Name", DataItems.cpuName);
                                AddHostStatusRow("Description", DataItems.cpuDescription);
                                AddHostStatusRow("SocketDesignation", DataItems.cpuSocketDesignation);
                                AddHostStatusRow("Manufacturer", DataItems.cpuManufacturer);
                                AddHostStatusRow("CurrentSpeed", DataItems.cpuCurrentSpeed);
                                AddHostStatusRow("CoreCount", DataItems.cpuCoreCount);
                                AddHostStatusRow("CoreEnabled", DataItems.cpuCoreEnabled);
                            }
                        }
                        break;
                    case "tviIPMI":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string ipmi in ipmiitems)
                        {
                            SOLNETORClass.SysInfo_IPMIItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_IPMIItem>(ipmi);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "IPMI";
                                AddHostStatusRow("IPAddress", DataItems.bmcIPAddress);
                                AddHostStatusRow("MACAddress", DataItems.bmcMACAddress);
                                AddHostStatusRow("IPMIRevision", DataItems.bmcIPMIRevision);
                                AddHostStatusRow("Type", DataItems.bmcType);
                                AddHostStatusRow("FWRevision", DataItems.bmcFWRevision);
                                AddHostStatusRow("NMRevision", DataItems.bmcNMRevision);
                                AddHostStatusRow("MEFWVersion", DataItems.bmcMEFWVersion);
                            }
                        }
                        break;
                    case "tviOperatingSystem":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string OS in ositems)
                        {
                            SOLNETORClass.SysInfo_OSItem DataItems = SELLEZOSerialization.Serializer.Deserialize<SOLNETORClass.SysInfo_OSItem>(OS);
                            if (DataItems != null)
                            {
                                this.AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Operating System";
                                AddHostStatusRow("Caption", DataItems.osCaption);
                                AddHostStatusRow("Version", DataItems.osVersion);
                                AddHostStatusRow("Manufacturer", DataItems.osManufacturer);
                                AddHostStatusRow("CSDVersion", DataItems.osCSDVersion);
                            }
                        }
                        break;
                    // Covers tree items without a case of their own, such as a parent node, which
                    // show no tabs.
                    default:
                        tbCategory.Text = "Not Available";
                        break;
                }

            }
            catch (Exception ex)
            {
                tbError.Text = ex.Message;
            }

        }

    }
}
