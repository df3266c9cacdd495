/*
 * Shows the details of one monitored host in a tab control with pages for host status, service
 * status, host events and license keys. Setting GUID, after Notify has marked the control ready,
 * clears the cached host and services, hides the events page and sends host, service and license
 * queries through the injected data gateway. Each completion handler gathers the returned strings,
 * or error text, and assigns them to a matching property whose setter deserializes them, rebuilds
 * that page's grid rows or buttons, and shows or hides the page. The events query goes out from
 * whichever of the host and service handlers finishes second, because event rows need both
 * results. The constructor builds every page once through the Content methods, which create the
 * grids and panels that the Add and Clear methods later fill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Microsoft.EnterpriseManagement.CompositionEngine;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using com.eldeto.scom;
using com.eldeto.scom.SOLNETORClass;
using SELLEZOSerialization = com.eldeto.scom.SELLEZOSerialization;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Eldeto.SCOM.Controls
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared), ComponentBuildUpRequired]
    public partial class HostDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Initialized flag for true build-up.  Initialized == OnBuildup()
        /// </summary>
        bool initialized;
        /// <summary>
        /// Taken from the "HostDetailsInstance" resource in the constructor; the HostStatus and
        /// ServiceStatus setters assign their item lists to it.
        /// </summary>
        public HostDetailsData hostDetailsData;
        /// <summary>
        /// Data Gateway
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        /// <summary>
        /// Raised by OnPropertyChanged from the GUID setter and from each data setter after its
        /// page has been rebuilt.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Tab control built in the constructor and added to cvGrids; it holds the five pages below
        /// in insertion order.
        /// </summary>
        TabControl tb;
        /// <summary>
        /// Each page starts collapsed. The matching property setter makes it visible on a non-null
        /// value and collapses it again on null.
        /// </summary>
        TabItem pageHostStatus;
        StackPanel stkHostStatus;
        /// <summary>
        /// Two-column grid created by ContentHostStatus and filled row by row by AddHostStatusRow.
        /// </summary>
        Grid HostStatusGrid;
        TabItem pageServiceStatus;
        /// <summary>
        /// Wrap panel created by ContentServiceStatus; AddServiceButton appends one coloured button
        /// per service to it.
        /// </summary>
        WrapPanel stkServiceStatus;
        /// <summary>
        /// Added to the tab control without content and never made visible in this class.
        /// </summary>
        TabItem pageSystemSummary;
        TabItem pageLicenseKey;
        StackPanel stkLicenseKey;
        /// <summary>
        /// Header plus one row per license item, created by ContentLicense and filled by
        /// AddLicenseRow.
        /// </summary>
        Grid LicenseGrid;
        TabItem pageHostEvents;
        StackPanel stkHostEvents;
        /// <summary>
        /// Five-column grid created by ContentEvents: a header row, then one row per event.
        /// </summary>
        Grid HostEventsGrid;

        /// <summary>
        /// First host record from the most recent host reply, or null until that reply arrives. It
        /// is the field that the two handlers read to decide when to send the events query, and
        /// AddEventsRow reads HostName from it for the Target column.
        /// </summary>
        com.eldeto.scom.SOLNETORClass.HostItem hostitem;
        /// <summary>
        /// Raw serialized service strings from the most recent service reply, or a single error
        /// line. RunQuery resets it to null, which tells the host handler that services have not
        /// yet arrived.
        /// </summary>
        List<string> serviceitems;
		
	/// <summary>
	/// Value set through GUID: a space-separated pair where the first part is the IP and the second
	/// the HostOID used in every query.
	/// </summary>
	string _guid;
        
        

        /// <summary>
        /// Copies nothing and raises the event only when at least one handler is attached, so
        /// calling it before any binding exists is harmless.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Marks the control as built up. Until it runs, RunQuery does nothing, so a GUID set
        /// earlier sends no queries; because the GUID setter only reacts to a changed value,
        /// setting the same GUID again after Notify does not send them either.
        /// </summary>
        public void Notify()
        {
            this.initialized = true;
        }

        /// <summary>
        /// Sends three independent queries that share one query string. Their replies may arrive in
        /// any order, and each handler updates only its own page, except for the event query, which
        /// depends on two of them.
        /// </summary>
        void RunQuery()
        {
            if (this.initialized)
            {
                // The previous GUID's host, services and events must not be used for this one.
                hostitem = null;
                serviceitems = null;
                // Hiding the events page here keeps the previous host's events out of view until
                // the new events reply repopulates the page and shows it again.
                this.pageHostEvents.Visibility = Visibility.Collapsed;
                // GUID must contain at least two space-separated parts, or indexing guids[1]
                // throws. For GUID "A B" the filter becomes [Eldeto.Server.SSM].[IP]='A' And
                // [Eldeto.Server.SSM.Host].[HostOID]='B'. Extra spaces create extra parts and
                // shift nothing, but an empty first part is used as the IP.
                string[] guids = _guid.Split(' ');
                // The host, service and license queries use this same filter and differ only in
                // the ClassString they ask for.
                string QueryString = "[Eldeto.Server.SSM].[IP]='" + guids[0] + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + guids[1] + "'";
                var hostcmd = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                hostcmd.Parameters.Add("ClassString", "Eldeto.Server.SSM.Host");
                hostcmd.Parameters.Add("QueryString", QueryString);
                hostcmd.CommandCompleted += OnGetHostStatusCommandComplete;
                // Returns without waiting; OnGetHostStatusCommandComplete runs when the reply or
                // an error arrives.
                this.Gateway.ExecuteAsync(hostcmd);

                var servicecmd = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                servicecmd.Parameters.Add("ClassString", "Eldeto.Server.SSM.Service");
                servicecmd.Parameters.Add("QueryString", QueryString);
                servicecmd.CommandCompleted += OnGetServiceStatusCommandComplete;
                this.Gateway.ExecuteAsync(servicecmd);

                var licensecmd = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                licensecmd.Parameters.Add("ClassString", "Eldeto.Server.NodePK");
                licensecmd.Parameters.Add("QueryString", QueryString);
                licensecmd.CommandCompleted += OnGetLicenseCommandComplete;
                // License rows do not depend on the host or service replies, so this handler sends
                // no follow-up query.
                this.Gateway.ExecuteAsync(licensecmd);

            }

        }



        /// <summary>
        /// Passes only the first result string on to HostStatus. When the reply is empty, strlist
        /// stays empty, HostStatus is set to null, the host page is hidden and hostitem stays null,
        /// so the events query is never sent.
        /// </summary>
        void OnGetHostStatusCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            List<string> strlist = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    // The loop ends after the first item; further host records in the reply are
                    // ignored.
                    foreach (string item in args.Result)
                    {
                        strlist.Add(item);
                        // Stores the parsed host in the field so the event handler chain and
                        // AddEventsRow can use it. The property setter parses the same string
                        // again on its own.
                        hostitem = SELLEZOSerialization.Serializer.Deserialize<HostItem>(item);
                        break;
                        
                    }
                    // If the service reply came first, the event query is sent from here.
                    if (hostitem != null && serviceitems != null)
                    {
                        // The events filter is rebuilt from the parsed host record rather than
                        // from GUID, so it uses the address and HostOID the server returned.
                        string QueryString = "[Eldeto.Server.SSM].[IP]='" + hostitem.SSMAddress + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + hostitem.HostOID + "'";
                        var eventcmd = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                        eventcmd.Parameters.Add("ClassString", "Eldeto.Server.Event");
                        eventcmd.Parameters.Add("QueryString", QueryString);
                        eventcmd.CommandCompleted += OnGetEventsCommandComplete;
                        this.Gateway.ExecuteAsync(eventcmd);
                    }
                }
                catch (Exception e)
                {
                    // The exception text takes the place of a record and is handed to HostStatus
                    // like one.
                    strlist.Add("OnGetHostStatusCommandComplete exception:" + e.Message);
                }
            }
            else
            {
                // A gateway error produces a single error line that becomes the HostStatus value.
                strlist.Add("OnGetHostStatusCommandComplete error:" + args.Error.Message);
            }
            // Only the first entry matters here, whether it is the record or the error text.
            this.HostStatus = strlist.Count > 0 ? strlist[0] : null;
        }

        /// <summary>
        /// Creates serviceitems before anything else, so that once this handler has run the host
        /// handler sees services as arrived even if the list stays empty. With an error or
        /// exception the list holds one message line, and no events query is sent from here.
        /// </summary>
        void OnGetServiceStatusCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            serviceitems = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    foreach (string item in args.Result)
                    {
                        serviceitems.Add(item);
                    }
                    if (hostitem != null)
                    {
                        // The event query is sent only after serviceitems has been filled,
                        // because AddEventsRow resolves each event's target against serviceitems
                        // and hostitem. It is sent from here if the host reply has already set
                        // hostitem; if the service reply comes first, the host handler sends it.
                        string QueryString = "[Eldeto.Server.SSM].[IP]='" + hostitem.SSMAddress + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + hostitem.HostOID + "'";
                       
                        var eventcmd = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                        eventcmd.Parameters.Add("ClassString", "Eldeto.Server.Event");
                        eventcmd.Parameters.Add("QueryString", QueryString);
                        eventcmd.CommandCompleted += OnGetEventsCommandComplete;
                        this.Gateway.ExecuteAsync(eventcmd);
                    }
                }
                catch (Exception e)
                {
                    // The error line becomes part of serviceitems, so it is also what
                    // ServiceStatus tries to deserialize and what AddEventsRow scans for targets.
                    serviceitems.Add("GetServiceStatus exception:" + e.Message);
                }
            }
            else
            {
                serviceitems.Add("GetServiceStatus error:" + args.Error.Message);
            }
            // The same list object is stored in the field and in the property, so later changes to
            // one are visible through the other.
            this.ServiceStatus = serviceitems;

        }

        /// <summary>
        /// Collects every event string, or a single error line, and hands the list to HostEvents,
        /// which rebuilds the events page and shows it.
        /// </summary>
        void OnGetEventsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            List<string> strlist = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    foreach (string item in args.Result)
                    {
                        strlist.Add(item);
                    }
                }
                catch (Exception e)
                {
                    strlist.Add("GetEvents exception:" + e.Message);
                }
            }
            else
            {
                strlist.Add("GetEvents error:" + args.Error.Message);
            }
            // An empty reply still sets a non-null list, so the events page becomes visible with
            // only its header row.
            this.HostEvents = strlist;

        }

        /// <summary>
        /// Same pattern as the events handler: every item, or one error line, is passed on to
        /// HostLicense, which rebuilds the license grid.
        /// </summary>
        void OnGetLicenseCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            List<string> strlist = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    foreach (string item in args.Result)
                    {
                        strlist.Add(item);
                    }
                }
                catch (Exception e)
                {
                    strlist.Add("GetEvents exception:" + e.Message);
                }
            }
            else
            {
                strlist.Add("GetEvents error:" + args.Error.Message);
            }
            // An empty result still shows the license page with just the header row.
            this.HostLicense = strlist;


        }

        /// <summary>
        /// Backing fields for the four data properties; each is assigned only after its page has
        /// been rebuilt without an exception.
        /// </summary>
        string _hostStatus;
        ICollection<string> _serviceStatus;
        IEnumerable<string> _hostEvents;
        IEnumerable<string> _hostLicense;


	    /// <summary>
	    /// Reacts only to a changed value. It publishes the value to GlobalVars.GUID, sends the
	    /// queries and then raises PropertyChanged, so listeners are notified after the requests
	    /// have already gone out.
	    /// </summary>
	    public string GUID
        {
            get { return this._guid; }
            set
            {
                if (this._guid != value)
                {
                    this._guid = value;
                    GlobalVars.GUID = _guid;
                    RunQuery();
                    OnPropertyChanged("GUID");
                }
            }
        }

        /// <summary>
        /// Null hides the host page. A value equal to the stored one skips the rebuild but still
        /// shows the page. Otherwise the text is parsed as a host record: on success the header
        /// shows the host name and the grid is rebuilt; on failure the raw value becomes the header
        /// text and the grid is emptied.
        /// </summary>
        public string HostStatus
        {
            get { return this._hostStatus; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        if (_hostStatus != value)
                        {
                            List<HostStatusItem> status_itemlist = new List<HostStatusItem>();
                            // This local hostitem hides the field of the same name, so the setter
                            // never updates the field that the events logic reads.
                            HostItem hostitem = SELLEZOSerialization.Serializer.Deserialize<HostItem>(value);
                            if (hostitem != null)
                            {
                                // Header text styling is the same on both branches; only the text
                                // differs.
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = hostitem.HostName;
                                ClearHostStatusRow();
                                AddHostStatusRow("Status", hostitem.Status);
                                AddHostStatusRow("Address", hostitem.Address);
                                // DateTimeOffset.Parse honours any offset in LastCheck, and the
                                // result is converted to UTC, so 10:00 at +02:00 is shown as
                                // 08:00. A string it cannot parse throws; the catch below logs it,
                                // the rows added so far stay, and _hostStatus is not updated, so
                                // setting the same value again tries the rebuild once more.
                                DateTime lastCheckUtc = DateTimeOffset.Parse(hostitem.LastCheck).UtcDateTime;
                                string ts = string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", lastCheckUtc);

                                AddHostStatusRow("LastCheck (UTC)", ts);
                                AddHostStatusRow("StateType", hostitem.StateType);
                                AddHostStatusRow("StatusInformation", hostitem.StatusInformation);
                            }
                            else
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = value;
                                ClearHostStatusRow();
                            }
            
                            // status_itemlist is never filled in this setter, so the data object
                            // receives an empty list.
                            this.hostDetailsData.HostStatusItems = status_itemlist;
                            this._hostStatus = value;
                            OnPropertyChanged("HostStatus");

                        }
                        this.pageHostStatus.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.pageHostStatus.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while rebuilding is written to the log with its stack trace
                    // instead of reaching the caller, which here is an async completion handler.
                    com.Eldeto.Log.MyLog.writeLog("HostStatus", "Exception " + System.Environment.NewLine + e.StackTrace + " " + System.Environment.NewLine + "[" + e.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);

                }

            }
        }

        /// <summary>
        /// Unlike HostStatus this setter has no equality check, so each assignment clears and
        /// rebuilds all the buttons. Strings that deserialize to null, such as error lines if the
        /// serializer returns null for them, add no button.
        /// </summary>
        public ICollection<string> ServiceStatus
        {
            get { return this._serviceStatus; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        // Never filled here; the data object ends up with an empty list.
                        List<ServiceStatusItem> status_itemlist = new List<ServiceStatusItem>();
                        this.ClearServiceButton();
                        foreach (string item in value)
                        {
                            ServiceItem serviceitem = SELLEZOSerialization.Serializer.Deserialize<ServiceItem>(item);
                            if (serviceitem != null)
                            {
                                // AddServiceButton calls Equals on the status, so a record with a
                                // null Status throws, the catch logs it and the remaining services
                                // get no button.
                                this.AddServiceButton(serviceitem.Status, serviceitem.ServiceName);
                            }
                        }
                        this.hostDetailsData.ServiceStatusItems = status_itemlist;
                        this._serviceStatus = value;
                        OnPropertyChanged("ServiceStatus");
                        this.pageServiceStatus.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.pageServiceStatus.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    com.Eldeto.Log.MyLog.writeLog("ServiceStatus", "Exception " + System.Environment.NewLine + e.StackTrace + " " + System.Environment.NewLine + "[" + e.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);

                }

            }
        }

        /// <summary>
        /// ClearEventsRow also puts the header back, so the grid always starts with the header row.
        /// Each string is parsed and passed to AddEventsRow, which skips nulls. An exception from
        /// one event stops the loop; rows already added stay, and the stored value and visibility
        /// are left unchanged.
        /// </summary>
        public IEnumerable<string> HostEvents
        {
            get { return this._hostEvents; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        ClearEventsRow();
                        foreach (string item in value)
                        {
                            EventItem eventitem = SELLEZOSerialization.Serializer.Deserialize<EventItem>(item);
                            // AddEventsRow walks serviceitems for every event, so it depends on
                            // the service reply having arrived before the events query was sent.
                            AddEventsRow(eventitem);
                        }
                        this._hostEvents = value;
                        OnPropertyChanged("HostEvents");
                        this.pageHostEvents.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.pageHostEvents.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    com.Eldeto.Log.MyLog.writeLog("HostEvents", "Exception " + System.Environment.NewLine + e.StackTrace + " " + System.Environment.NewLine + "[" + e.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);

                }

            }
        }

        /// <summary>
        /// Rebuilds the license grid from scratch: the header first, then one row per item that
        /// parses. A date that cannot be parsed throws inside AddLicenseRow, which leaves a partial
        /// grid and logs the error here.
        /// </summary>
        public IEnumerable<string> HostLicense
        {
            get { return this._hostLicense; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        ClearLicenseRow();
                        foreach (string item in value)
                        {
                            // Items that deserialize to null are skipped by AddLicenseRow without
                            // taking up a row.
                            NodePKItem nodePKitem = SELLEZOSerialization.Serializer.Deserialize<NodePKItem>(item);
                            AddLicenseRow(nodePKitem);
                        }
                        this._hostLicense = value;
                        OnPropertyChanged("HostLicense");
                        this.pageLicenseKey.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.pageLicenseKey.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    com.Eldeto.Log.MyLog.writeLog("HostLicense", "Exception " + System.Environment.NewLine + e.StackTrace + " " + System.Environment.NewLine + "[" + e.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);

                }

            }
        }



        // Page Host Status

        int row = 0;

        /// <summary>
        /// Adds a name cell in column 0 and a value cell in column 1 at the current row. A null
        /// Name or Value adds nothing and does not advance row, so the next row moves up: with a
        /// null Address, LastCheck lands in row 1.
        /// </summary>
        private void AddHostStatusRow(string Name, string Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(0, GridUnitType.Auto);

                this.HostStatusGrid.RowDefinitions.Add(rowDefinition);
                TextBlock txtBlock = new TextBlock();
                txtBlock.Text = Name;
                Border nameBorder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = txtBlock };

                Grid.SetColumn(nameBorder, 0);
                Grid.SetRow(nameBorder, row);
                this.HostStatusGrid.Children.Add(nameBorder);

                // Only the Status row gets an icon. The comparison with "UP" is exact and
                // case-sensitive, so "Up" or any other value shows Critical.png.
                if (Name.Equals("Status"))
                {

                    txtBlock = new TextBlock();
                    txtBlock.Text = Value;
                    Image statusimage = new Image();
                    statusimage.Width = 16;
                    statusimage.Height = 16;
                    if (Value.Equals("UP"))
                    {
                        // The relative URI is resolved against the application's base location
                        // when the image loads.
                        statusimage.Source = new BitmapImage(new Uri(@"Healthy.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        statusimage.Source = new BitmapImage(new Uri(@"Critical.png", UriKind.RelativeOrAbsolute));
                    }

                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    stackPanel.Children.Add(statusimage);
                    stackPanel.Children.Add(txtBlock);

                    nameBorder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = stackPanel };
                    Grid.SetColumn(nameBorder, 1);
                    Grid.SetRow(nameBorder, row);
                    this.HostStatusGrid.Children.Add(nameBorder);

                } 

                else
                {
                    txtBlock = new TextBlock();
                    txtBlock.Text = Value;

                    nameBorder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = txtBlock };
                    Grid.SetColumn(nameBorder, 1);
                    Grid.SetRow(nameBorder, row);
                    this.HostStatusGrid.Children.Add(nameBorder);
                
                }

                // Incremented after both cells have been placed so that the name and value share
                // the same row index.
                row++;
            }
        }

       

       
        /// <summary>
        /// Removes the cells and resets row so that the next AddHostStatusRow writes to row 0
        /// again.
        /// </summary>
        private void ClearHostStatusRow()
        {
            this.HostStatusGrid.Children.Clear();
            row = 0;
        }


        ScrollViewer svHostStatus;
        /// <summary>
        /// Builds the host status page once and returns the cached ScrollViewer on later calls. The
        /// first column is auto-sized for the names; the second column keeps the default star width
        /// and takes the remaining space for the values. It must run before any AddHostStatusRow
        /// call, because that method uses HostStatusGrid, which is why the constructor calls it.
        /// </summary>
        public ScrollViewer ContentHostStatus()
        {
            if (this.svHostStatus == null)
            {
                stkHostStatus = new StackPanel();
                HostStatusGrid = new Grid();
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = new GridLength(0, GridUnitType.Auto);
                HostStatusGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                HostStatusGrid.ColumnDefinitions.Add(columnDefinition);

                Border border = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = HostStatusGrid };

                stkHostStatus.Children.Add(border);
                svHostStatus = new ScrollViewer();
                svHostStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svHostStatus.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svHostStatus.Content = stkHostStatus;
            }

            return svHostStatus;
        }


        //Page Service Status

        Border border1;
        Button btn1;
        ControlTemplate ct;

        ScrollViewer svServiceStatus;

        /// <summary>
        /// Wraps a templated button showing the service name in a rounded border. The border is
        /// green when Status is exactly "OK" and red for any other value. Status must not be null,
        /// because Equals is called on it.
        /// </summary>
        private void AddServiceButton(string Status, string ServiceName)
        {

            border1 = new Border();
            if (Status.Equals("OK"))
            {
                border1.Background = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
            }
            else
            {
                border1.Background = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            }
            border1.Height = 30;
            border1.BorderThickness = new Thickness(5);
            border1.CornerRadius = new CornerRadius(5);
            btn1 = new Button();
            btn1.Content = ServiceName;
            btn1.Click += btn1_Click;
            btn1.FontSize = 12;
            // Takes the template from the control's "MyButton" resource on every call, so every
            // button shares the same template.
            ct = (ControlTemplate)this.Resources["MyButton"];
            btn1.Template = ct;
            border1.VerticalAlignment = VerticalAlignment.Top;
            border1.Child = btn1;
            this.stkServiceStatus.Children.Add(border1);
        }


        /// <summary>
        /// Removes every button; stkServiceStatus must already exist, which ContentServiceStatus
        /// ensures.
        /// </summary>
        private void ClearServiceButton()
        {
            stkServiceStatus.Children.Clear();
        }


        /// <summary>
        /// Built once like the other pages. A WrapPanel lets the service buttons flow into as many
        /// lines as the width allows, with scrollbars appearing only when needed.
        /// </summary>
        public ScrollViewer ContentServiceStatus()
        {
            if (this.svServiceStatus == null)
            {
                stkServiceStatus = new WrapPanel();

                svServiceStatus = new ScrollViewer();
                svServiceStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceStatus.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceStatus.Content = stkServiceStatus;
            }

            return svServiceStatus;
        }


        //Page HostEvents

        int eventsRow = 0;
        ScrollViewer svEvent;

        /// <summary>
        /// Writes the five bold column titles into the current row, in the same column order that
        /// AddEventsRow uses: severity, type, message, UTC date and target.
        /// </summary>
        private void AddEventsHeader()
        {
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = new GridLength(0, GridUnitType.Auto);

            this.HostEventsGrid.RowDefinitions.Add(rowDefinition);

            TextBlock textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Severity";
            Image statusimage = new Image();
            statusimage.Width = 16;
            statusimage.Height = 16;
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(textblock);


            Border Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = stackPanel };
            Grid.SetColumn(Hborder, 0);
            Grid.SetRow(Hborder, eventsRow);
            this.HostEventsGrid.Children.Add(Hborder);

            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Event Type";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, 1);
            Grid.SetRow(Hborder, eventsRow);
            this.HostEventsGrid.Children.Add(Hborder);
            
            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Message";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, 2);
            Grid.SetRow(Hborder, eventsRow);
            this.HostEventsGrid.Children.Add(Hborder);

            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Date (UTC)";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, 3);
            Grid.SetRow(Hborder, eventsRow);
            this.HostEventsGrid.Children.Add(Hborder);

            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Target";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, 4);
            Grid.SetRow(Hborder, eventsRow);
            this.HostEventsGrid.Children.Add(Hborder);

            eventsRow++;


        }
        /// <summary>
        /// Adds one five-cell row and advances eventsRow; a null event adds nothing. Severity
        /// strings "-1" to "4" map to names, and any other value leaves the cell empty. Known type
        /// codes are replaced by their names, and any other type is shown as received.
        /// </summary>
        public void AddEventsRow(EventItem eventitem)
        {
            if (eventitem != null)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(0, GridUnitType.Auto);

                this.HostEventsGrid.RowDefinitions.Add(rowDefinition);

                TextBlock textblock = new TextBlock();
                switch (eventitem.Severity)
                {
                    case "-1":
                        textblock.Text = "ALL";
                        break;
                    case "0":
                        textblock.Text = "DEBUG";
                        break;
                    case "1":
                        textblock.Text = "INFO";
                        break;
                    case "2":
                        textblock.Text = "WARNING";
                        break;
                    case "3":
                        textblock.Text = "ERROR";
                        break;
                    case "4":
                        textblock.Text = "FATAL";
                        break;

                }
                Image statusimage = new Image();
                statusimage.Width = 16;
                statusimage.Height = 16;
                StackPanel stackPanel = new StackPanel();
                stackPanel.Orientation = Orientation.Horizontal;
                stackPanel.Children.Add(textblock);


                Border Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = stackPanel };
                Grid.SetColumn(Hborder, 0);
                Grid.SetRow(Hborder, eventsRow);
                this.HostEventsGrid.Children.Add(Hborder);
                
                textblock = new TextBlock();
                textblock.Text = eventitem.Type;
                // The raw type is set first, so an unlisted code such as "1030000" stays visible
                // as is.
                switch (eventitem.Type)
                {
                    case "1020001":
                        textblock.Text = "SSM_SERVER_NOTIFICATION_PROBLEM_SENT";
                        break;
                    case "1020002":
                        textblock.Text = "SSM_SERVER_NOTIFICATION_RECOVERY_SENT";
                        break;
                    case "1040001":
                        textblock.Text = "SSM_SERVER_POLICY_PROBLEM";
                        break;
                    case "1040002":
                        textblock.Text = "SSM_SERVER_POLICY_RECOVERY";
                        break;
                }
                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, 1);
                Grid.SetRow(Hborder, eventsRow);
                this.HostEventsGrid.Children.Add(Hborder);

                textblock = new TextBlock();
                textblock.Text = eventitem.Message;
                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, 2);
                Grid.SetRow(Hborder, eventsRow);
                this.HostEventsGrid.Children.Add(Hborder);

                textblock = new TextBlock();
                // The event time is converted to UTC and formatted as yyyy/MM/dd [HH:mm:ss]. An
                // unparsable time throws and ends the loop in HostEvents, leaving this row's first
                // three cells in place.
                DateTime eventTimeUtc = DateTimeOffset.Parse(eventitem.Time).UtcDateTime;
                string ts = string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", eventTimeUtc);
                textblock.Text = ts;
                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, 3);
                Grid.SetRow(Hborder, eventsRow);
                this.HostEventsGrid.Children.Add(Hborder);

                textblock = new TextBlock();
                textblock.Text = eventitem.TargetOID;
                // Each service item is checked against the event's TargetOID, first by HostOID and
                // then by ServiceOID, and the first match wins. With no match, the raw TargetOID
                // is shown. serviceitems must not be null here, which holds as long as events are
                // only requested once the service reply has arrived.
                foreach (string item in serviceitems)
                {
                    ServiceItem serviceitem = SELLEZOSerialization.Serializer.Deserialize<ServiceItem>(item);
                    if (serviceitem != null)
                    {
                        // HostOID and ServiceOID must not be null on a parsed service record,
                        // because Equals is called on them; hostitem must be set too, which the
                        // order in which events are requested provides.
                        if (serviceitem.HostOID.Equals(eventitem.TargetOID))
                        {
                            textblock.Text = hostitem.HostName;
                            break;
                        }
                        else if (serviceitem.ServiceOID.Equals(eventitem.TargetOID))
                        {
                            textblock.Text = hostitem.HostName + "/" + serviceitem.ServiceName;
                            break;
                        }
                    }
                }
                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, 4);
                Grid.SetRow(Hborder, eventsRow);
                this.HostEventsGrid.Children.Add(Hborder);

                // Advanced only for events that were actually added, so skipped null events leave
                // no gaps.
                eventsRow++;
            }
        }

        /// <summary>
        /// Clears the cells, resets the index and re-adds the header, so callers always get a grid
        /// that starts with its header row.
        /// </summary>
        private void ClearEventsRow()
        {
            this.HostEventsGrid.Children.Clear();
            eventsRow = 0;
            AddEventsHeader();
        }
        /// <summary>
        /// Built once. The first column is auto-sized for severity and the other four share the
        /// remaining width equally as star columns.
        /// </summary>
        public ScrollViewer ContentEvents()
        {
            if (this.svEvent == null)
            {
                stkHostEvents = new StackPanel();
                stkHostEvents.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkHostEvents.VerticalAlignment = VerticalAlignment.Stretch;
                HostEventsGrid = new Grid();
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = new GridLength(0, GridUnitType.Auto);
                HostEventsGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(columnDefinition);

                Border border = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = HostEventsGrid };

                stkHostEvents.Children.Add(border);

                svEvent = new ScrollViewer();
                svEvent.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svEvent.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svEvent.Content = stkHostEvents;
            }

            return svEvent;
        }


        //Page License

        int licenseRow = 0;
        ScrollViewer svLicenseKey;

        /// <summary>
        /// Places the three titles in columns 0, 1 and 2 through licenseCol++ and then advances the
        /// shared licenseRow.
        /// </summary>
        private void AddLicenseHeader()
        {
            int licenseCol = 0;
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = new GridLength(0, GridUnitType.Auto);
            this.LicenseGrid.RowDefinitions.Add(rowDefinition);

            TextBlock textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "KeyName";
            Border Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, licenseCol++);
            Grid.SetRow(Hborder, this.licenseRow);
            this.LicenseGrid.Children.Add(Hborder);

            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Creation Date";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, licenseCol++);
            Grid.SetRow(Hborder, this.licenseRow);
            this.LicenseGrid.Children.Add(Hborder);

            textblock = new TextBlock();
            textblock.FontWeight = FontWeights.Bold;
            textblock.Text = "Expiration Date";
            Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
            Grid.SetColumn(Hborder, licenseCol++);
            Grid.SetRow(Hborder, this.licenseRow);
            this.LicenseGrid.Children.Add(Hborder);

            licenseRow++;


        }
        /// <summary>
        /// Adds key name, creation date and expiration date in columns 0 to 2. Unlike event times,
        /// the dates are shown as the original strings, not reformatted; they are parsed only to
        /// test the year.
        /// </summary>
        public void AddLicenseRow(NodePKItem nodePKitem)
        {
            int licenseCol = 0;
            if (nodePKitem != null)
            {
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(0, GridUnitType.Auto);

                this.LicenseGrid.RowDefinitions.Add(rowDefinition);

                TextBlock textblock = new TextBlock();
                textblock.Text = nodePKitem.KeyName;
                Image statusimage = new Image();
                statusimage.Width = 16;
                statusimage.Height = 16;

                Border Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, licenseCol++);
                Grid.SetRow(Hborder, this.licenseRow);
                this.LicenseGrid.Children.Add(Hborder);

                textblock = new TextBlock();
                DateTime creationDateUtc = DateTimeOffset.Parse(nodePKitem.CreationDate).UtcDateTime;
                // A creation date whose UTC year is 1970 is shown as an empty cell. Because the
                // year is checked after conversion to UTC, an offset that moves the value across a
                // year boundary changes the outcome.
                if (creationDateUtc.Year == 1970)
                {
                    textblock.Text = "";
                }
                else
                {
                    textblock.Text = nodePKitem.CreationDate;
                }

                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, licenseCol++);
                Grid.SetRow(Hborder, this.licenseRow);
                this.LicenseGrid.Children.Add(Hborder);

                textblock = new TextBlock();
                DateTime expirationDateUtc = DateTimeOffset.Parse(nodePKitem.ExpirationDate).UtcDateTime;
                // Likewise, an expiration date whose UTC year is 4901 is shown empty; any other
                // year shows the raw string.
                if (expirationDateUtc.Year == 4901)
                {
                    textblock.Text = "";
                }
                else
                {
                    textblock.Text = nodePKitem.ExpirationDate;
                }
                Hborder = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = textblock };
                Grid.SetColumn(Hborder, licenseCol++);
                Grid.SetRow(Hborder, this.licenseRow);
                this.LicenseGrid.Children.Add(Hborder);

                this.licenseRow++;
            }
        }

        /// <summary>
        /// Resets the grid and index and writes a fresh header, mirroring ClearEventsRow.
        /// </summary>
        private void ClearLicenseRow()
        {
            this.LicenseGrid.Children.Clear();
            this.licenseRow = 0;
            this.AddLicenseHeader();
        }
        /// <summary>
        /// Built once: an auto-sized first column for key names followed by three star columns,
        /// wrapped in a bordered panel inside a ScrollViewer that scrolls in both directions when
        /// needed.
        /// </summary>
        public ScrollViewer ContentLicense()
        {
            if (this.svLicenseKey == null)
            {
                stkLicenseKey = new StackPanel();
                stkLicenseKey.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkLicenseKey.VerticalAlignment = VerticalAlignment.Stretch;
                this.LicenseGrid = new Grid();
                ColumnDefinition columnDefinition = new ColumnDefinition();
                columnDefinition.Width = new GridLength(0, GridUnitType.Auto);
                this.LicenseGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                this.LicenseGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                this.LicenseGrid.ColumnDefinitions.Add(columnDefinition);
                columnDefinition = new ColumnDefinition();
                this.LicenseGrid.ColumnDefinitions.Add(columnDefinition);

                Border border = new Border { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = this.LicenseGrid };

                this.stkLicenseKey.Children.Add(border);
                svLicenseKey = new ScrollViewer();
                svLicenseKey.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svLicenseKey.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svLicenseKey.Content = stkLicenseKey;
            }

            return svLicenseKey;

        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btn2_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// InitializeComponent must run first, because the resource lookup and cvGrids both come
        /// from the XAML. Each page is created collapsed, and its Content method builds the grid or
        /// panel that the setters later fill, so no setter may run before the constructor has
        /// finished.
        /// </summary>
        public HostDetailsControl()
        {
            InitializeComponent();
            // The cast throws if the resource exists but has another type, so the XAML must
            // declare HostDetailsInstance as HostDetailsData.
            this.hostDetailsData = (HostDetailsData)this.Resources["HostDetailsInstance"];
         
            tb = new TabControl();
            tb.VerticalAlignment = VerticalAlignment.Stretch;
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.Visibility = Visibility.Visible;


            pageHostStatus = new TabItem();
            pageHostStatus.Header = "Host Status";
            pageHostStatus.VerticalAlignment = VerticalAlignment.Stretch;
            pageHostStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageHostStatus.Content = ContentHostStatus();
            pageHostStatus.Visibility = Visibility.Collapsed;
            tb.Items.Add(pageHostStatus);

            pageServiceStatus = new TabItem();
            pageServiceStatus.Header = "Service Status";
            pageServiceStatus.VerticalAlignment = VerticalAlignment.Stretch;
            pageServiceStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageServiceStatus.Content = ContentServiceStatus();
            pageServiceStatus.Visibility = Visibility.Collapsed;
            tb.Items.Add(pageServiceStatus);

            // This page gets no content and stays collapsed, since no code in this class changes
            // its visibility.
            pageSystemSummary = new TabItem();
            pageSystemSummary.Header = "System Summary";
            pageSystemSummary.VerticalAlignment = VerticalAlignment.Stretch;
            pageSystemSummary.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageSystemSummary.Visibility = Visibility.Collapsed;
            tb.Items.Add(pageSystemSummary);

            pageHostEvents = new TabItem();
            pageHostEvents.Header = "Host Events";
            pageHostEvents.VerticalAlignment = VerticalAlignment.Stretch;
            pageHostEvents.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageHostEvents.Visibility = Visibility.Collapsed;
            pageHostEvents.Content = ContentEvents();
            tb.Items.Add(pageHostEvents);

            pageLicenseKey = new TabItem();
            pageLicenseKey.Header = "License Keys";
            pageLicenseKey.VerticalAlignment = VerticalAlignment.Stretch;
            pageLicenseKey.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageLicenseKey.Visibility = Visibility.Collapsed;
            pageLicenseKey.Content = ContentLicense();
            tb.Items.Add(pageLicenseKey);

            // cvGrids is the XAML container; the whole tab control, with all its pages, lives
            // inside it.
            cvGrids.Children.Add(tb);

            cvGrids.Visibility = Visibility.Visible;


        }

        
    }
}
