/*
 * Shows one monitored host in five tabs built in code: status rows, one colored button per
 * service, event rows, license-key rows and an empty summary tab. Setting GUID after Notify sends
 * three asynchronous GetDataObjects commands that share one query built from the GUID's two parts.
 * Each completion handler copies the reply strings into a property setter, which deserializes
 * them, rebuilds its grid or panel and shows or collapses its tab. The events query needs both the
 * host item and the service list, so whichever of those two handlers runs second sends it,
 * provided the host reply yields an item. Setter failures are appended to errorLog.txt instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using Microsoft.EnterpriseManagement.CompositionEngine;
using Microsoft.EnterpriseManagement.CompositionEngine.Extensibility;
using Microsoft.Practices.Unity;
using com.eldeto.scom;
using com.eldeto.scom.SELLEZOSerialization;
using com.eldeto.scom.SOLNETORClass;
using SOLNETORClass = com.eldeto.scom.SOLNETORClass;

namespace Eldeto.SCOM.Controls
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ComponentBuildUpRequired]
    public partial class HostDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Taken from the XAML resource HostDetailsInstance in the constructor; the setters assign
        /// new item lists to it.
        /// </summary>
        public HostDetailsData hostDetailsData;
        /// <summary>
        /// The tab control and its pages, panels and grids are created once by the constructor and
        /// the Content* methods. The Add* and Clear* helpers use these references without null
        /// checks, so they depend on that setup having run.
        /// </summary>
        private TabControl tab;
        private TabItem pageHostStatus;
        private StackPanel stkHostStatus;
        private Grid HostStatusGrid;
        private TabItem pageServiceStatus;
        private StackPanel stkServiceStatus;
        private TabItem pageSystemSummary;
        private TabItem pageLicenseKey;
        private StackPanel stkLicenseKey;
        private Grid LicenseGrid;
        private TabItem pageHostEvents;
        private StackPanel stkHostEvents;
        private Grid HostEventsGrid;
        /// <summary>
        /// Set by the host-status callback and cleared by RunQuery. It is read when the service
        /// reply arrives, to decide whether to fetch events, and again when event targets are
        /// labelled.
        /// </summary>
        private SOLNETORClass.HostItem hostitem = null;
        /// <summary>
        /// Holds the raw service reply strings, error text included. The service handler sets it
        /// and RunQuery clears it. It is read when deciding whether to send the events query and
        /// again when AddEventsRow labels targets; there it must not be null, or the foreach
        /// throws.
        /// </summary>
        private List<string> serviceitems = null;
       
        /// <summary>
        /// Holds the IP and the HostOID separated by a space; RunQuery splits it to build the
        /// shared query.
        /// </summary>
        private string _guid;
        /// <summary>
        /// These are the last values the setters accepted. Only _hostStatus is compared against a
        /// new value, so the service, events and license setters re-render on every assignment.
        /// </summary>
        private string _hostStatus;
        private ICollection<string> _serviceStatus;
        private IEnumerable<string> _hostEvents;
        private IEnumerable<string> _hostLicense;

        /// <summary>
        /// False until the composition engine calls Notify; until then RunQuery returns without
        /// sending anything.
        /// </summary>
        private Boolean initialized = false;

        /// <summary>
        /// Gets or sets the Gateway used by this control to communicate with the central Data Access service.
        /// </summary>
        /// <value>
        /// An IDataGateway object that is used to communicate with the central Data Access service.
        /// </value>
        [Dependency]
        public IDataGateway Gateway { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot lead to invoking null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called through INotifyInitialized. It only sets the flag and does not query, so a GUID
        /// set before this call is not fetched until GUID changes to a different value.
        /// </summary>
        public void Notify()
        {
            initialized = true;
        }

        /// <summary>
        /// Sends the host, service and license commands without waiting. Their replies may come
        /// back in any order, and each lands in its own handler. The events command is not sent
        /// here because its query uses the SSMAddress and HostOID of the host item from the host
        /// reply.
        /// </summary>
        private void RunQuery()
        {
            if (initialized)
            {
                // The previous GUID's host, services and events must not be used for this one.
                hostitem = null;
                serviceitems = null;
                // Hidden until a new events reply is rendered, so rows of the previous host stay
                // out of view meanwhile.
                pageHostEvents.Visibility = Visibility.Collapsed;
                String[] parts = _guid.Split(' ');
                // _guid must hold at least two space-separated parts, IP first and HostOID second;
                // with fewer, parts[1] throws. For example, "A B" gives
                // "[Eldeto.Server.SSM].[IP]='A' And [Eldeto.Server.SSM.Host].[HostOID]='B'".
                // Parts after the second are ignored.
                String query = "[Eldeto.Server.SSM].[IP]='" + parts[0] + "'" + " And " + "[Eldeto.Server.SSM.Host].[HostOID]='" + parts[1] + "'";
                // All three commands call the same provider operation and differ only in
                // ClassString, so one query string filters hosts, services and license objects
                // alike.
                var hostStatusCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                hostStatusCommand.Parameters.Add("ClassString", "Eldeto.Server.SSM.Host");
                hostStatusCommand.Parameters.Add("QueryString", query);
                hostStatusCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetHostStatusCommandComplete);
                Gateway.ExecuteAsync(hostStatusCommand);
                ///////////////////////////////////////////////////////////////////////////////////////////////////////////
                var serviceStatusCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                serviceStatusCommand.Parameters.Add("ClassString", "Eldeto.Server.SSM.Service");
                serviceStatusCommand.Parameters.Add("QueryString", query);
                serviceStatusCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetServiceStatusCommandComplete);
                Gateway.ExecuteAsync(serviceStatusCommand);
                ///////////////////////////////////////////////////////////////////////////////////////////////////////////
                var licenseCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                licenseCommand.Parameters.Add("ClassString", "Eldeto.Server.NodePK");
                licenseCommand.Parameters.Add("QueryString", query);
                licenseCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetLicenseCommandComplete);
                Gateway.ExecuteAsync(licenseCommand);

            }
        }

        #region Host Status
        /// <summary>
        /// Keeps only the first reply string, deserializes it into hostitem for the events query
        /// and the target labels, and passes the raw string on to HostStatus.
        /// </summary>
        void OnGetHostStatusCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            var hoststatuslist = new List<string>();

            if (args.Error == null)
            {
                try
                {
                    foreach (var item in args.Result)
                    {
                        hoststatuslist.Add(item);
                        // If deserialization throws, the raw string is already in the list, so the
                        // exception text becomes a second entry and HostStatus still receives the
                        // raw string.
                        hostitem = Serializer.Deserialize<HostItem>(item);
                        break;
                    }
                    // If the service reply came first, the events query is sent from here.
                    if (hostitem != null && serviceitems != null)
                    {
                        // The events query is rebuilt from the host item's SSMAddress and HostOID,
                        // not from the GUID parts.
                        String query = "[Eldeto.Server.SSM].[IP]='" + hostitem.SSMAddress + "'" + " And " + "[Eldeto.Server.SSM.Host].[HostOID]='" + hostitem.HostOID + "'";
                        var eventsCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                        eventsCommand.Parameters.Add("ClassString", "Eldeto.Server.Event");
                        eventsCommand.Parameters.Add("QueryString", query);
                        eventsCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetEventsCommandComplete);
                        Gateway.ExecuteAsync(eventsCommand);
                    }
                }
                catch (Exception ex)
                {
                    hoststatuslist.Add("OnGetHostStatusCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                // The error text stands in for the reply and reaches HostStatus. When it
                // deserializes to null, the setter shows it as the header over an emptied grid.
                hoststatuslist.Add("OnGetHostStatusCommandComplete error:" + args.Error.Message);
            }
            // An empty result sets HostStatus to null, which collapses the Host Status tab.
            // hostitem then stays null, so no events are requested.
            HostStatus = hoststatuslist.Count > 0 ? hoststatuslist[0] : null;
        }

        #endregion

        #region Service Status

        /// <summary>
        /// serviceitems gets a fresh list before anything else, so even after an error the field is
        /// non-null and the host handler can still go on to request events.
        /// </summary>
        void OnGetServiceStatusCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            serviceitems = new List<string>();

            if (args.Error == null)
            {
                try
                {

                    // Every reply string is kept here, while the host handler keeps one.
                    foreach (var item in args.Result)
                    {
                        serviceitems.Add(item);
                    }
                    // The events query is sent from here when the host-status reply has already
                    // arrived and set hostitem. If the service reply is handled first, the host
                    // handler sends it instead.
                    if (hostitem != null)
                    {
                        String query = "[Eldeto.Server.SSM].[IP]='" + hostitem.SSMAddress + "'" + " And " + "[Eldeto.Server.SSM.Host].[HostOID]='" + hostitem.HostOID + "'";
                        var eventsCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                        eventsCommand.Parameters.Add("ClassString", "Eldeto.Server.Event");
                        eventsCommand.Parameters.Add("QueryString", query);
                        eventsCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetEventsCommandComplete);
                        Gateway.ExecuteAsync(eventsCommand);
                    }
                }
                catch (Exception ex)
                {
                    // An exception in the loop leaves the strings gathered so far plus this
                    // message, and the events query after the loop is not sent from here.
                    serviceitems.Add("GetServiceStatus exception:" + ex.Message);
                }
            }
            else
            {
                serviceitems.Add("GetServiceStatus error:" + args.Error.Message);
            }
            // ServiceStatus receives the same list instance that AddEventsRow later reads to label
            // event targets.
            ServiceStatus = serviceitems;
        }

        #endregion

        #region Host Events

        /// <summary>
        /// Collects every event string, or a single message on error or exception, and hands the
        /// list to HostEvents. That setter adds a row only for strings that deserialize to an
        /// event.
        /// </summary>
        void OnGetEventsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            var eventlist = new List<string>();

            if (args.Error == null)
            {
                try
                {
                    foreach (var item in args.Result)
                    {
                        eventlist.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    eventlist.Add("GetEvents exception:" + ex.Message);
                }
            }
            else
            {
                eventlist.Add("GetEvents error:" + args.Error.Message);
            }

            HostEvents = eventlist;
        }
        #endregion 

        #region License
        /// <summary>
        /// Collects every license object string, or a single message on error or exception, and
        /// hands the list to HostLicense.
        /// </summary>
        void OnGetLicenseCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            var nodePKlist = new List<string>();

            if (args.Error == null)
            {
                try
                {
                    foreach (var item in args.Result)
                    {
                        nodePKlist.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    nodePKlist.Add("GetEvents exception:" + ex.Message);
                }
            }
            else
            {
                nodePKlist.Add("GetEvents error:" + args.Error.Message);
            }

            HostLicense = nodePKlist;
        }
        #endregion 

        /// <summary>
        /// The new value is stored and copied into GlobalVars.GUID before RunQuery runs. If
        /// RunQuery throws, for example on a value without a space or on null after Notify, the
        /// exception leaves the setter with both already updated and no PropertyChanged raised.
        /// </summary>
        public string GUID
        {
            set
            {
                if (_guid != value)
                {
                    _guid = value;
                    GlobalVars.GUID = _guid;
                    RunQuery();
                    
                    OnPropertyChanged("GUID");
                }
            }
            get { return _guid; }
        }

        /// <summary>
        /// Null collapses the Host Status tab. A new non-null string is deserialized and rendered,
        /// while a repeated one only shows the tab again. On an exception the value is not stored,
        /// so the same string is rendered again on its next assignment, and rows added before the
        /// failure stay in the grid.
        /// </summary>
        public String HostStatus
        {
            set
            {
                try
                {
                    if (value != null)
                    {
                        if (_hostStatus != value)
                        {
                            List<HostStatusItem> data = new List<HostStatusItem>();
                            
                            HostItem hostItem = Serializer.Deserialize<HostItem>(value);
                            if (hostItem != null)
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = hostItem.HostName;

                                ClearHostStatusRow();

                                AddHostStatusRow("Status", hostItem.Status);
                                AddHostStatusRow("Address", hostItem.Address);
                                // Parse throws on a null or unrecognised LastCheck, which ends
                                // rendering after the Status and Address rows. The offset is
                                // applied, so 10:00:00 at +02:00 is shown as 08:00:00.
                                DateTime dt = (DateTimeOffset.Parse(hostItem.LastCheck)).UtcDateTime;
                                // Gives year/month/day followed by the 24-hour time in square
                                // brackets.
                                string strUTC = String.Format("{0:yyyy/MM/dd [HH:mm:ss]}", dt);
                                AddHostStatusRow("LastCheck (UTC)", strUTC);
                                AddHostStatusRow("StateType", hostItem.StateType);
                                AddHostStatusRow("StatusInformation", hostItem.StatusInformation);
                            }
                            else
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                // With no host item, the raw string, possibly a message from the
                                // handler, becomes the header above an emptied grid.
                                tbMessage.Text = value;
                                ClearHostStatusRow();
                            }

                            hostDetailsData.HostStatusItems = data;

                            _hostStatus = value;


                            OnPropertyChanged("HostStatus");
                        }
                        // This also runs for an unchanged value, so the tab is shown whenever a
                        // non-null value arrives.
                        pageHostStatus.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageHostStatus.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    // Create a writer and open the file:
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        // The relative file name resolves against the process's current directory.
                        // Only the stack trace is written, not the exception message.
                        Log("HostStatus: " + e.StackTrace, w); 
                    }
                }
            }
            get { return _hostStatus; }
        }

        /// <summary>
        /// Writes one entry: a line break, "Log Entry :" with the local long time and long date, a
        /// line holding only a colon, the message after two spaces and a colon, and a dashed
        /// separator. The caller owns the writer and closes it.
        /// </summary>
        public static void Log(string logMessage, TextWriter w)
        {
            w.Write("\r\nLog Entry : ");
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
            w.WriteLine("  :");
            w.WriteLine("  :{0}", logMessage);
            w.WriteLine("-------------------------------");
        }
        /// <summary>
        /// Null collapses the Service Status tab. Any non-null collection clears the panel and adds
        /// one button per string that deserializes to a service item; strings giving null are
        /// skipped.
        /// </summary>
        public ICollection<string> ServiceStatus
        {
            set
            {
                try
                {
                    if (value != null)
                    {
                        List<ServiceStatusItem> data = new List<ServiceStatusItem>();
                        ClearServiceButton();

                        foreach (var item in value)
                        {
                            SOLNETORClass.ServiceItem serviceItem = Serializer.Deserialize<SOLNETORClass.ServiceItem>(item);
                            if (serviceItem != null)
                            {
                                // A null Status throws inside AddServiceButton. The catch then
                                // logs it, buttons already added stay, and the tab's visibility is
                                // left as it was.
                                AddServiceButton(serviceItem.Status, serviceItem.ServiceName);
                            }
                        }

                        hostDetailsData.ServiceStatusItems = data;
                        _serviceStatus = value;
                        OnPropertyChanged("ServiceStatus");
                        pageServiceStatus.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageServiceStatus.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    // Create a writer and open the file:
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        Log("ServiceStatus: " + e.StackTrace, w);
                    }
                }
            }
            get { return _serviceStatus; }
        }

        /// <summary>
        /// Null collapses the Host Events tab. Otherwise the grid is cleared back to its header row
        /// and one row is added per event. An exception, such as an unparsable time, stops at that
        /// event: earlier rows stay and the tab's visibility does not change.
        /// </summary>
        public IEnumerable<string> HostEvents
        {
            set
            {
                try
                {
                    if (value != null)
                    {
                        ClearEventsRow();
                        foreach (var item in value)
                        {
                            // A null result adds no row, since AddEventsRow ignores null.
                            SOLNETORClass.EventItem eventItem = Serializer.Deserialize<SOLNETORClass.EventItem>(item);
                            AddEventsRow(eventItem);
                        }
                        
                        _hostEvents = value;
                        OnPropertyChanged("HostEvents");
                        pageHostEvents.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageHostEvents.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    // Create a writer and open the file:
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        Log("HostEvents: " + e.StackTrace, w);
                    }
                }
            }
            get { return _hostEvents; }
        }

        /// <summary>
        /// Follows the same pattern as HostEvents for the License Keys tab. The grid is cleared to
        /// its header, one row is added per deserialized item, and an exception keeps the rows
        /// added so far.
        /// </summary>
        public IEnumerable<string> HostLicense
        {
            set
            {
                try
                {
                    if (value != null)
                    {
                        ClearLicenseRow();
                        foreach (var item in value)
                        {
                            SOLNETORClass.NodePKItem nodePKitem = Serializer.Deserialize<SOLNETORClass.NodePKItem>(item);
                            AddLicenseRow(nodePKitem);
                        }

                        _hostLicense = value;
                        OnPropertyChanged("HostLicense");
                        pageLicenseKey.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageLicenseKey.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    // Create a writer and open the file:
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        Log("HostLicense: " + e.StackTrace, w);
                    }
                }
            }
            get { return _hostLicense; }
        }

        /// <summary>
        /// The next free row index in HostStatusGrid. ClearHostStatusRow resets it to 0, and it
        /// advances only when a row is actually added.
        /// </summary>
        private int row = 0;
        /// <summary>
        /// Puts a bordered name cell in column 0 and a value cell in column 1 on the current row. A
        /// null name or value adds nothing and does not use a row index, so a null StateType leaves
        /// no gap before StatusInformation.
        /// </summary>
        private void AddHostStatusRow(String Name, String Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition rd = new RowDefinition();

                rd.Height = new GridLength(0, GridUnitType.Auto);
                HostStatusGrid.RowDefinitions.Add(rd);
                //======================================
                TextBlock tb = new TextBlock();
                tb.Text = Name;

                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, 0);
                Grid.SetRow(b, row);
                HostStatusGrid.Children.Add(b);

                // Only the Status row gets an icon before its text. A value of exactly UP,
                // compared case-sensitively, shows Healthy.png; any other value shows
                // Critical.png.
                if (Name.Equals("Status"))
                {
                    tb = new TextBlock();
                    tb.Text = Value;

                    Image img = new Image();
                    img.Width = 16;
                    img.Height = 16;

                    if (Value.Equals("UP"))
                    {
                        img.Source = new BitmapImage(new Uri("Healthy.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        img.Source = new BitmapImage(new Uri("Critical.png", UriKind.RelativeOrAbsolute));
                    }

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    sp.Children.Add(img);
                    sp.Children.Add(tb);

                    b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = sp };
                    Grid.SetColumn(b, 1);
                    Grid.SetRow(b, row);
                    HostStatusGrid.Children.Add(b);
                }
                else
                {
                    tb = new TextBlock();
                    tb.Text = Value;

                    b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                    Grid.SetColumn(b, 1);
                    Grid.SetRow(b, row);
                    HostStatusGrid.Children.Add(b);
                }
                row++;
            }
        }

        /// <summary>
        /// Removes all cells and restarts numbering at 0 before a host item or a raw header text is
        /// rendered.
        /// </summary>
        private void ClearHostStatusRow()
        {
            HostStatusGrid.Children.Clear();
            row = 0;
        }

        /// <summary>
        /// AddServiceButton overwrites these on every call, so they refer only to the last button,
        /// border and template created.
        /// </summary>
        private Border border1;
        private Button btn1;
        private ControlTemplate ct;
        
        private void btn1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void btn2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private ScrollViewer svHostStatus = null;
        /// <summary>
        /// Builds the host-status scroll view on the first call and returns the same one
        /// afterwards. That first call creates HostStatusGrid, which the row helpers need; the
        /// constructor makes it.
        /// </summary>
        public ScrollViewer ContentHostStatus()
        {
            if (svHostStatus == null)
            {
                stkHostStatus = new StackPanel();

                HostStatusGrid = new Grid();

                ColumnDefinition cd = new ColumnDefinition();

                // Column 0 sizes to the longest name. Column 1 keeps the default star width and
                // takes the remaining space.
                cd.Width = new GridLength(0, GridUnitType.Auto);
                HostStatusGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition(); 
                HostStatusGrid.ColumnDefinitions.Add(cd);

                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = HostStatusGrid };

                stkHostStatus.Children.Add(b);
                svHostStatus = new ScrollViewer();
                svHostStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svHostStatus.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svHostStatus.Content = stkHostStatus;
            }
            return svHostStatus;
        }

        /// <summary>
        /// A Status of exactly OK gives a green background and anything else red. The button shows
        /// the service name, uses the MyButton template from this control's resources, and is
        /// stacked under the earlier buttons.
        /// </summary>
        private void AddServiceButton(String Status, String ServiceName)
        {
            border1 = new Border();

            if (Status.Equals("OK"))
                border1.Background = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
            else
                border1.Background = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

            border1.Height = 30;
            border1.BorderThickness = new Thickness(5);
            border1.CornerRadius = new CornerRadius(5);

            btn1 = new Button();

            btn1.Content = ServiceName;
            btn1.Click += new RoutedEventHandler(btn1_Click);
            btn1.FontSize = 12;
            this.ct = (ControlTemplate)this.Resources["MyButton"];
            btn1.Template = ct;

            border1.VerticalAlignment = VerticalAlignment.Top;
            border1.Child = btn1;
            stkServiceStatus.Children.Add(border1);
        }

        private void ClearServiceButton()
        {
            stkServiceStatus.Children.Clear();
        }

                
        private ScrollViewer svServiceStatus = null;
        /// <summary>
        /// Creates on first call the stack panel that AddServiceButton fills and ClearServiceButton
        /// empties, wrapped in a scroll view with automatic scroll bars.
        /// </summary>
        public ScrollViewer ContentServiceStatus()
        {
            if (svServiceStatus == null)
            {
                stkServiceStatus = new StackPanel();
                svServiceStatus = new ScrollViewer();
                svServiceStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceStatus.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceStatus.Content = stkServiceStatus;
            }
            return svServiceStatus;
        }

        private ScrollViewer svEvent = null;
        /// <summary>
        /// The next row index in HostEventsGrid. After ClearEventsRow, row 0 holds the header.
        /// </summary>
        int eventsRow = 0;

        /// <summary>
        /// Writes bold titles for the five columns at eventsRow and advances it by one.
        /// </summary>
        private void AddEventsHeader()
        {
            RowDefinition rd = new RowDefinition();

            rd.Height = new GridLength(0, GridUnitType.Auto);
            HostEventsGrid.RowDefinitions.Add(rd);
            //======================================
            // Severity
            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Severity";

            Image img = new Image();
            img.Width = 16;
            img.Height = 16;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(tb);

            Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = sp };
            Grid.SetColumn(b, 0);
            Grid.SetRow(b, eventsRow);
            HostEventsGrid.Children.Add(b);
            //======================================
            // Event Type
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Event Type";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, 1);
            Grid.SetRow(b, eventsRow);
            HostEventsGrid.Children.Add(b);
            //======================================
            // Message
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Message";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, 2);
            Grid.SetRow(b, eventsRow);
            HostEventsGrid.Children.Add(b);
            //======================================
            // Date (UTC)
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Date (UTC)";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, 3);
            Grid.SetRow(b, eventsRow);
            HostEventsGrid.Children.Add(b);
            //======================================
            // Target
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Target";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, 4);
            Grid.SetRow(b, eventsRow);
            HostEventsGrid.Children.Add(b);
            //======================================
            eventsRow++;
        }

        /// <summary>
        /// Adds one five-cell row: severity name, event type, message, UTC time and target label; a
        /// null event adds nothing. The target label needs serviceitems and, on a match, hostitem.
        /// The events query is sent only once both have been set.
        /// </summary>
        public void AddEventsRow(SOLNETORClass.EventItem eventitem)
        {
            if (eventitem != null)
            {
                RowDefinition rd = new RowDefinition();

                rd.Height = new GridLength(0, GridUnitType.Auto);
                HostEventsGrid.RowDefinitions.Add(rd);
                //======================================
                // Severity
                TextBlock tb = new TextBlock();

                // A severity outside -1 to 4, or null, matches no case and leaves the cell empty.
                switch (eventitem.Severity)
                {
                    case "-1":
                        tb.Text = "ALL";
                        break;
                    case "0":
                        tb.Text = "DEBUG";
                        break;
                    case "1":
                        tb.Text = "INFO";
                        break;
                    case "2":
                        tb.Text = "WARNING";
                        break;
                    case "3":
                        tb.Text = "ERROR";
                        break;
                    case "4":
                        tb.Text = "FATAL";
                        break;
                }

                Image img = new Image();
                img.Width = 16;
                img.Height = 16;

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Children.Add(tb);

                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = sp };
                Grid.SetColumn(b, 0);
                Grid.SetRow(b, eventsRow);
                HostEventsGrid.Children.Add(b);
                //======================================
                // Event Type
                tb = new TextBlock();
                // The raw type code is the default text. Only the four codes below are replaced by
                // names, so any other code is shown as received.
                tb.Text = eventitem.Type;

                switch (eventitem.Type)
                {
                    case "1020001":
                        tb.Text = "SSM_SERVER_NOTIFICATION_PROBLEM_SENT";
                        break;
                    case "1020002":
                        tb.Text = "SSM_SERVER_NOTIFICATION_RECOVERY_SENT";
                        break;
                    case "1040001":
                        tb.Text = "SSM_SERVER_POLICY_PROBLEM";
                        break;
                    case "1040002":
                        tb.Text = "SSM_SERVER_POLICY_RECOVERY";
                        break;
                }

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, 1);
                Grid.SetRow(b, eventsRow);
                HostEventsGrid.Children.Add(b);
                //======================================
                // Message
                tb = new TextBlock();
                tb.Text = eventitem.Message;

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, 2);
                Grid.SetRow(b, eventsRow);
                HostEventsGrid.Children.Add(b);
                //======================================
                // Date (UTC)
                tb = new TextBlock();

                // Parse throws on a null or unrecognised time, which ends the HostEvents loop at
                // this event. The offset is applied before formatting.
                DateTime dt = (DateTimeOffset.Parse(eventitem.Time)).UtcDateTime;
                String strUTC = String.Format("{0:yyyy/MM/dd [HH:mm:ss]}", dt);
                tb.Text = strUTC;

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, 3);
                Grid.SetRow(b, eventsRow);
                HostEventsGrid.Children.Add(b);
                //======================================
                // Target
                tb = new TextBlock();
                // The default label is the raw TargetOID. The loop replaces it from the first
                // service item whose HostOID or ServiceOID equals it, testing HostOID first on
                // each item. A host match gives the host name alone; a service match gives host
                // name, a slash and service name. A null HostOID or ServiceOID on an item throws.
                tb.Text = eventitem.TargetOID;
               
                foreach (var item in serviceitems)
                {
                    SOLNETORClass.ServiceItem serviceItem = Serializer.Deserialize<SOLNETORClass.ServiceItem>(item);
                    if (serviceItem != null)
                    {
                        if (serviceItem.HostOID.Equals(eventitem.TargetOID))
                        {
                            tb.Text = hostitem.HostName;
                            break;
                        }
                        else if (serviceItem.ServiceOID.Equals(eventitem.TargetOID))
                        {
                            tb.Text = hostitem.HostName + "/" + serviceItem.ServiceName;
                            break;
                        }
                    }
                }

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, 4);
                Grid.SetRow(b, eventsRow);
                HostEventsGrid.Children.Add(b);
                //======================================
                eventsRow++;
            }
        }

        /// <summary>
        /// Restarts numbering and adds the header again, so after a clear the first event goes to
        /// row 1.
        /// </summary>
        private void ClearEventsRow()
        {
            HostEventsGrid.Children.Clear();
            eventsRow = 0;
            AddEventsHeader();
        }

        /// <summary>
        /// Creates HostEventsGrid on first call with five columns: the first sized to content and
        /// the others sharing the remaining width. The constructor calls it before any events can
        /// be rendered.
        /// </summary>
        public ScrollViewer ContentEvents()
        {
            if (svEvent == null)
            {
                stkHostEvents = new StackPanel();
                stkHostEvents.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkHostEvents.VerticalAlignment = VerticalAlignment.Stretch;

                HostEventsGrid = new Grid();

                ColumnDefinition cd = new ColumnDefinition();

                cd.Width = new GridLength(0, GridUnitType.Auto);
                HostEventsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                HostEventsGrid.ColumnDefinitions.Add(cd);

                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = HostEventsGrid };

                stkHostEvents.Children.Add(b);
                
                svEvent = new ScrollViewer();
                svEvent.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svEvent.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svEvent.Content = stkHostEvents;
            }
            return svEvent;
        }

        private ScrollViewer svLicenseKey = null;
        /// <summary>
        /// The next row index in LicenseGrid. After ClearLicenseRow, row 0 holds the header.
        /// </summary>
        int licenseRow = 0;

        /// <summary>
        /// col advances after each cell, placing the three titles in columns 0, 1 and 2.
        /// </summary>
        private void AddLicenseHeader()
        {
            int col = 0;
            RowDefinition rd = new RowDefinition();

            rd.Height = new GridLength(0, GridUnitType.Auto);
            LicenseGrid.RowDefinitions.Add(rd);
            //======================================
            // KeyName
            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "KeyName";
            Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, col++);
            Grid.SetRow(b, licenseRow);
            LicenseGrid.Children.Add(b);
            //======================================
            // CreationDate
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Creation Date";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, col++);
            Grid.SetRow(b, licenseRow);
            LicenseGrid.Children.Add(b);
            //======================================
            //  ExpirationDate
            tb = new TextBlock();
            tb.FontWeight = FontWeights.Bold;
            tb.Text = "Expiration Date";

            b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
            Grid.SetColumn(b, col++);
            Grid.SetRow(b, licenseRow);
            LicenseGrid.Children.Add(b);

            licenseRow++;
        }

        /// <summary>
        /// Adds the key name and the two dates as received, without the UTC formatting used
        /// elsewhere; a null item adds nothing.
        /// </summary>
        public void AddLicenseRow(SOLNETORClass.NodePKItem nodePKitem)
        {
            int col = 0;
            if (nodePKitem != null)
            {
                RowDefinition rd = new RowDefinition();

                rd.Height = new GridLength(0, GridUnitType.Auto);
                LicenseGrid.RowDefinitions.Add(rd);
                //======================================
                // KeyName
                TextBlock tb = new TextBlock();
                tb.Text = nodePKitem.KeyName;

                Image img = new Image();
                img.Width = 16;
                img.Height = 16;

                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, col++);
                Grid.SetRow(b, licenseRow);
                LicenseGrid.Children.Add(b);
                //======================================
                // CreationDate
                tb = new TextBlock();

                // The date is parsed only to test its UTC year: 1970 blanks the cell, and any
                // other year shows the original string. The offset is applied first, so a local
                // time early on the first day of 1971 at +02:00 counts as 1970. Parse throws on
                // null or unrecognised text, which ends the HostLicense loop.
                DateTime dt = (DateTimeOffset.Parse(nodePKitem.CreationDate)).UtcDateTime;
                if (dt.Year == 1970)
                    tb.Text = "";
                else
                    tb.Text = nodePKitem.CreationDate;

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, col++);
                Grid.SetRow(b, licenseRow);
                LicenseGrid.Children.Add(b);
                //======================================
                //  ExpirationDate
                tb = new TextBlock();

                DateTime dt1 = (DateTimeOffset.Parse(nodePKitem.ExpirationDate)).UtcDateTime;
                // The same test with year 4901 decides whether the expiration cell is blank.
                if (dt1.Year == 4901)
                    tb.Text = "";
                else
                    tb.Text = nodePKitem.ExpirationDate;

                b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = tb };
                Grid.SetColumn(b, col++);
                Grid.SetRow(b, licenseRow);
                LicenseGrid.Children.Add(b);
                //======================================
                licenseRow++;
            }
        }

        private void ClearLicenseRow()
        {
            LicenseGrid.Children.Clear();
            licenseRow = 0;
            AddLicenseHeader();
        }

        /// <summary>
        /// Creates LicenseGrid on first call. The first column sizes to content and the others
        /// share the remaining width.
        /// </summary>
        public ScrollViewer ContentLicense()
        {
            if (svLicenseKey == null)
            {
                stkLicenseKey = new StackPanel();
                stkLicenseKey.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkLicenseKey.VerticalAlignment = VerticalAlignment.Stretch;

                LicenseGrid = new Grid();

                ColumnDefinition cd = new ColumnDefinition();

                cd.Width = new GridLength(0, GridUnitType.Auto);
                LicenseGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                LicenseGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                LicenseGrid.ColumnDefinitions.Add(cd);

                cd = new ColumnDefinition();
                LicenseGrid.ColumnDefinitions.Add(cd);


                Border b = new Border() { BorderBrush = new SolidColorBrush(Colors.Black), BorderThickness = new Thickness(1), Child = LicenseGrid };

                stkLicenseKey.Children.Add(b);
                svLicenseKey = new ScrollViewer();
                svLicenseKey.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svLicenseKey.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svLicenseKey.Content = stkLicenseKey;
            }
            return svLicenseKey;
        }

        /// <summary>
        /// InitializeComponent must run first, because it loads the resources read next and the
        /// XAML-named cvGrids and tbMessage. Every tab starts collapsed and is shown only when its
        /// setter gets a non-null value. The System Summary tab gets no content, and nothing here
        /// makes it visible.
        /// </summary>
        public HostDetailsControl()
        {
            InitializeComponent();

            hostDetailsData = (HostDetailsData)this.Resources["HostDetailsInstance"];
            tab = new TabControl();
            tab.VerticalAlignment = VerticalAlignment.Stretch;
            tab.HorizontalAlignment = HorizontalAlignment.Stretch;
            tab.Visibility = Visibility.Visible;

            pageHostStatus = new TabItem();
            pageHostStatus.Header = "Host Status";
            pageHostStatus.VerticalAlignment = VerticalAlignment.Stretch;
            pageHostStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            // These Content* calls also create the grids and panels the setters fill, so the
            // setters depend on the constructor having finished.
            pageHostStatus.Content = ContentHostStatus();
            pageHostStatus.Visibility = Visibility.Collapsed;
            tab.Items.Add(pageHostStatus);

            pageServiceStatus = new TabItem();
            pageServiceStatus.Header = "Service Status";
            pageServiceStatus.VerticalAlignment = VerticalAlignment.Stretch;
            pageServiceStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageServiceStatus.Content = ContentServiceStatus();
            pageServiceStatus.Visibility = Visibility.Collapsed;
            tab.Items.Add(pageServiceStatus);

            pageSystemSummary = new TabItem();
            pageSystemSummary.Header = "System Summary";
            pageSystemSummary.VerticalAlignment = VerticalAlignment.Stretch;
            pageSystemSummary.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageSystemSummary.Visibility = Visibility.Collapsed;
            tab.Items.Add(pageSystemSummary);

            pageHostEvents = new TabItem();
            pageHostEvents.Header = "Host Events";
            pageHostEvents.VerticalAlignment = VerticalAlignment.Stretch;
            pageHostEvents.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageHostEvents.Visibility = Visibility.Collapsed;
            pageHostEvents.Content = ContentEvents();
            tab.Items.Add(pageHostEvents);

            pageLicenseKey = new TabItem();
            pageLicenseKey.Header = "License Keys";
            pageLicenseKey.VerticalAlignment = VerticalAlignment.Stretch;
            pageLicenseKey.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageLicenseKey.Visibility = Visibility.Collapsed;
            pageLicenseKey.Content = ContentLicense();
            tab.Items.Add(pageLicenseKey);

            cvGrids.Children.Add(tab);

            cvGrids.Visibility = Visibility.Visible;
        }
    }
}
