/*
 * Shows one monitored service as an orange header and a two-column property grid on a single
 * Details tab. Setting GUID after Notify sends one GetDataObject command for that GUID. Its
 * handler keeps the first reply string, or a message on failure, and assigns it to
 * ServiceProperties. That setter deserializes the string, fills the grid with LastCheck in UTC and
 * a status icon, and shows or collapses the tab, so all rendering goes through it. Setter failures
 * are appended to errorLog.txt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;
using System.ComponentModel.Composition;
using Eldeto.Core.Controls.Data;
using System.ComponentModel;
using Microsoft.EnterpriseManagement.CompositionEngine;
using Microsoft.Practices.Unity;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Microsoft.EnterpriseManagement.CompositionEngine.Extensibility;
using com.eldeto.scom.SOLNETORClass;
using com.eldeto.scom.SELLEZOSerialization;
using System.IO;

namespace Eldeto.SCOM.Controls
{
    [ComponentBuildUpRequired]
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public partial class ServiceDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Injected through the Dependency attribute after construction; RunQuery calls it once
        /// initialized.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Only sets the flag. A GUID assigned earlier is not queried until GUID changes to a
        /// different value.
        /// </summary>
        public void Notify()
        {
            this.initialized = true;
        }
        private bool initialized;

        /// <summary>
        /// cvGrids starts visible here, but the Details tab stays collapsed until ServiceProperties
        /// receives a non-null value. ContentServiceProperties must run first because it creates
        /// the grid the row helpers use.
        /// </summary>
        public ServiceDetailsControl()
        {
            InitializeComponent();
            tab = new TabControl();
            tab.VerticalAlignment = VerticalAlignment.Stretch;
            tab.HorizontalAlignment = HorizontalAlignment.Stretch;
            tab.Visibility = Visibility.Visible;

            pageServiceProperties = new TabItem();
            pageServiceProperties.Header = "Details";
            pageServiceProperties.VerticalAlignment = VerticalAlignment.Stretch;
            pageServiceProperties.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageServiceProperties.Content = ContentServiceProperties();
            pageServiceProperties.Visibility = Visibility.Collapsed;

            tab.Items.Add(pageServiceProperties);
            cvGrids.Children.Add(tab);

            cvGrids.Visibility = Visibility.Visible;
        }

        TabControl tab;
        TabItem pageServiceProperties;

        /// <summary>
        /// Asks for one object of class Eldeto.Server.SSM.Service with the current _guid, and the
        /// reply arrives in OnGetServiceCommandComplete. Does nothing before Notify.
        /// </summary>
        private void RunQuery()
        {
            if (initialized)
            {
                AsyncDataCommand<String> dataCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObject");
                dataCommand.Parameters.Add("ClassString", "Eldeto.Server.SSM.Service");
                dataCommand.Parameters.Add("GUID", _guid);
                dataCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetServiceCommandComplete);
                Gateway.ExecuteAsync(dataCommand);
            }
        }

        /// <summary>
        /// Only the first reply string is passed on. The deserialization here matters only when it
        /// throws: the exception message is then added after the raw string, so results[0] is still
        /// the raw string.
        /// </summary>
        private void OnGetServiceCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args)
        {
            List<String> results = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    foreach (String s in args.Result)
                    {
                        results.Add(s);
                        ServiceItem serv = Serializer.Deserialize<ServiceItem>(s);
                        break;
                    }
                }
                catch (Exception e)
                {
                    results.Add("OnGetServiceCommandComplete exception:" + e.Message);
                }
            }
            else
            {
                results.Add("OnGetServiceCommandComplete error:" + args.Error.Message);
            }
            // An empty reply gives null, which collapses the tab. A failed call gives its error
            // message, which the setter shows as the header when it deserializes to null.
            ServiceProperties = results.Count > 0 ? results[0] : null;
        }

        private string _guid;
        /// <summary>
        /// Only a changed value triggers RunQuery and PropertyChanged, so assigning the current
        /// GUID again does nothing.
        /// </summary>
        public string GUID
        {
            get { return _guid; }
            set
            {
                if (_guid != value)
                {
                    _guid = value;
                    RunQuery();
                    OnPropertyChanged("GUID");
                }
            }
        }

        private string _serviceProperties;
        /// <summary>
        /// Null collapses the tab, and rendering runs only for a changed value. When
        /// deserialization gives null, the raw string itself becomes the header text over an empty
        /// grid. Unlike the
        /// SSM setter, LastCheck is converted to UTC here. An exception is logged and the value is
        /// not stored, so rows added before it stay in the grid.
        /// </summary>
        public string ServiceProperties
        {
            get { return _serviceProperties; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        if (_serviceProperties != value)
                        {
                            ServiceItem serv = Serializer.Deserialize<ServiceItem>(value);
                            if (serv != null)
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = serv.ServiceName;
                                ClearServicePropertiesRow();
                                AddServicePropertiesRow("SSMAddress", serv.SSMAddress);
                                AddServicePropertiesRow("HostName", serv.HostName);
                                AddServicePropertiesRow("HostAddress", serv.HostAddress);
                                AddServicePropertiesRow("ServiceName", serv.ServiceName);
                                // The offset in LastCheck is applied, so 10:00:00 at +02:00 is
                                // shown as 08:00:00. An unparsable or null LastCheck is shown as
                                // received, and the remaining rows are still added.
                                DateTimeOffset myDateTime;
                                bool parsed = DateTimeOffset.TryParse(serv.LastCheck, out myDateTime);
                                String lastCheck = parsed ? string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", myDateTime.UtcDateTime) : serv.LastCheck;
                                AddServicePropertiesRow("LastCheck (UTC)", lastCheck);
                                // With every earlier value non-null, Status lands in the sixth
                                // row, after SSMAddress, HostName, HostAddress, ServiceName and
                                // LastCheck.
                                AddServicePropertiesRow("Status", serv.Status);
                                AddServicePropertiesRow("StatusInformation", serv.StatusInformation);
                                AddServicePropertiesRow("StateType", serv.StateType);
                            }
                            else
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = value;
                                ClearServicePropertiesRow();
                            }
                            _serviceProperties = value;
                            OnPropertyChanged("ServiceProperties");
                        }
                        pageServiceProperties.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageServiceProperties.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        // Only the stack trace is written, to errorLog.txt relative to the current
                        // directory.
                        Log("ServiceProperties: " + e.StackTrace, w);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one entry: a line break, a header with the local long time and long date, the
        /// message line, and a dashed separator.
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

        /*
         * Service Properties
         */
        ScrollViewer svServiceProperties;
        StackPanel stkServiceProperties;
        Grid ServicePropertiesGrid;
        /// <summary>
        /// The next row index in ServicePropertiesGrid; ClearServicePropertiesRow sets it back to
        /// 0.
        /// </summary>
        int row = 0;

        /// <summary>
        /// Adds a name cell and a value cell at the current row and advances row. A null name or
        /// value adds nothing, so a null HostAddress moves ServiceName and the later rows up by
        /// one.
        /// </summary>
        private void AddServicePropertiesRow(String Name, String Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);
                ServicePropertiesGrid.RowDefinitions.Add(row1);

                //Name
                TextBlock t1 = new TextBlock();
                t1.Text = Name;
                Border b1 = new Border()
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = t1
                };
                Grid.SetColumn(b1, 0);
                Grid.SetRow(b1, row);
                ServicePropertiesGrid.Children.Add(b1);

                // The Status row shows an icon before its text. A value of exactly OK, compared
                // case-sensitively, gives Healthy.png and any other value Critical.png; the host
                // control's status row tests for UP instead.
                if (Name.Equals("Status"))
                {
                    t1 = new TextBlock();
                    t1.Text = Value;
                    Image img = new Image();
                    img.Width = 16;
                    img.Height = 16;
                    if (Value.Equals("OK"))
                    {
                        img.Source = new BitmapImage(new Uri(@"Healthy.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        img.Source = new BitmapImage(new Uri(@"Critical.png", UriKind.RelativeOrAbsolute));
                    }
                    StackPanel st = new StackPanel();
                    st.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    st.Children.Add(img);
                    st.Children.Add(t1);
                    b1 = new Border()
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = st
                    };
                    Grid.SetColumn(b1, 1);
                    Grid.SetRow(b1, row);
                    ServicePropertiesGrid.Children.Add(b1);
                }
                else
                {
                    t1 = new TextBlock();
                    t1.Text = Value;
                    b1 = new Border()
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = t1
                    };
                    Grid.SetColumn(b1, 1);
                    Grid.SetRow(b1, row);
                    ServicePropertiesGrid.Children.Add(b1);
                }

                row++;
            }
        }

        /// <summary>
        /// Removes all cells and restarts numbering at 0 before a service item or a raw header text
        /// is rendered.
        /// </summary>
        private void ClearServicePropertiesRow()
        {
            ServicePropertiesGrid.Children.Clear();
            row = 0;
        }

        /// <summary>
        /// Created on first call and reused afterwards. Column 0 fits the names and column 1 takes
        /// the remaining width.
        /// </summary>
        public ScrollViewer ContentServiceProperties()
        {
            if (svServiceProperties == null)
            {
                stkServiceProperties = new StackPanel();
                stkServiceProperties.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkServiceProperties.VerticalAlignment = VerticalAlignment.Stretch;

                ServicePropertiesGrid = new Grid();
                ColumnDefinition c1 = new ColumnDefinition();
                c1.Width = new GridLength(0, GridUnitType.Auto);
                ServicePropertiesGrid.ColumnDefinitions.Add(c1);

                c1 = new ColumnDefinition();
                ServicePropertiesGrid.ColumnDefinitions.Add(c1);

                Border b = new Border()
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = ServicePropertiesGrid
                }; ;
                stkServiceProperties.Children.Add(b);

                svServiceProperties = new ScrollViewer();
                svServiceProperties.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceProperties.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svServiceProperties.Content = stkServiceProperties;
            }
            return svServiceProperties;
        }
    }

    /// <summary>
    /// A status and name pair of strings. HostDetailsControl's ServiceStatus setter builds a list
    /// of this type.
    /// </summary>
    public class ServiceStatusItem
    {
        public String Status { get; set; }
        public String Name { get; set; }
    }
}
