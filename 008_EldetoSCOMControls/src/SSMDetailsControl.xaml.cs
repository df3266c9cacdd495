/*
 * Shows one SSM as an orange header and a two-column property grid on a single Details tab.
 * Setting GUID after Notify sends one GetDataObject command for that GUID. The completion handler
 * renders the first reply object itself, with LastCheck converted to UTC. The SSMProperties setter
 * renders the same kind of object from a serialized string but leaves LastCheck as received.
 * Setter failures are appended to errorLog.txt.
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

    public partial class SSMDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
    {
        /// <summary>
        /// Injected through the Dependency attribute after construction. RunQuery calls it, so it
        /// must be set before a GUID is applied after Notify.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when any handler is attached.
        /// </summary>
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
        /// Builds the single Details tab, collapsed, and leaves cvGrids collapsed too until an SSM
        /// item is rendered. ContentSSMProperties must run here because it creates the grid the row
        /// helpers use.
        /// </summary>
        public SSMDetailsControl()
        {
            InitializeComponent();
            tab = new TabControl();
            tab.VerticalAlignment = VerticalAlignment.Stretch;
            tab.HorizontalAlignment = HorizontalAlignment.Stretch;
            tab.Visibility = Visibility.Visible;

            pageSSMProperties = new TabItem();
            pageSSMProperties.Header = "Details";
            pageSSMProperties.VerticalAlignment = VerticalAlignment.Stretch;
            pageSSMProperties.HorizontalAlignment = HorizontalAlignment.Stretch;
            pageSSMProperties.Content = ContentSSMProperties();
            pageSSMProperties.Visibility = Visibility.Collapsed;

            tab.Items.Add(pageSSMProperties);
            cvGrids.Children.Add(tab);

            cvGrids.Visibility = Visibility.Collapsed;
        }

        TabControl tab;
        TabItem pageSSMProperties;

        /// <summary>
        /// Asks for one object of class Eldeto.Server.SSM with the current _guid, and the reply
        /// arrives in OnGetSSMCommandComplete. Does nothing before Notify.
        /// </summary>
        private void RunQuery()
        {
            if (initialized)
            {
                AsyncDataCommand<String> dataCommand = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObject");
                dataCommand.Parameters.Add("ClassString", "Eldeto.Server.SSM");
                dataCommand.Parameters.Add("GUID", _guid);
                dataCommand.CommandCompleted += new EventHandler<AsyncDataCommandCompletedEventArgs<IEnumerable<string>>>(OnGetSSMCommandComplete);
                Gateway.ExecuteAsync(dataCommand);
            }
        }

        /// <summary>
        /// Renders only the first result string, because both branches break. An empty result
        /// leaves the header text and the grid as they were. Any exception, including a null
        /// Result, ends in "Not Available" with the grid collapsed. This path
        /// never changes the Details tab's visibility; only the SSMProperties setter does.
        /// </summary>
        private void OnGetSSMCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<String>> args)
        {
            List<String> results = new List<string>();
            if (args.Error == null)
            {
                try
                {
                    foreach (String s in args.Result)
                    {
                        results.Add(s);
                        SSMItem ss = Serializer.Deserialize<SSMItem>(s);
                        if (ss != null)
                        {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            // The IP serves both as the header text and as the first grid row.
                            tbMessage.Text = ss.IP;
                            ClearSSMPropertiesRow();
                            AddSSMPropertiesRow("IP",ss.IP);
                            AddSSMPropertiesRow("HostCount", ss.HostCount);
                            AddSSMPropertiesRow("ServiceCount", ss.ServiceCount);
                            // The offset in LastCheck is applied, so 10:00:00 at +02:00 becomes
                            // 08:00:00. An unparsable or null LastCheck is shown as received.
                            DateTimeOffset myDateTime;
                            bool parsed = DateTimeOffset.TryParse(ss.LastCheck, out myDateTime);
                            String lastCheck = parsed ? string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", myDateTime.UtcDateTime) : ss.LastCheck;
                            AddSSMPropertiesRow("LastCheck (UTC)", lastCheck);
                            cvGrids.Visibility = Visibility.Visible;
                            break;
                        }
                        else
                        {
                            tbMessage.FontWeight = FontWeights.Bold;
                            tbMessage.FontSize = 16;
                            tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            tbMessage.Text = "Not Available";
                            cvGrids.Visibility = Visibility.Collapsed;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    results.Add("OnGetSSMCommandComplete exception:" + e.Message);

                    tbMessage.FontWeight = FontWeights.Bold;
                    tbMessage.FontSize = 16;
                    tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                    tbMessage.Text = "Not Available";
                    cvGrids.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                results.Add("OnGetSSMCommandComplete error:" + args.Error.Message);

                tbMessage.FontWeight = FontWeights.Bold;
                tbMessage.FontSize = 16;
                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                tbMessage.Text = "Not Available";
                cvGrids.Visibility = Visibility.Collapsed;
            }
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

        private string _ssmProperties;
        /// <summary>
        /// Null collapses the Details tab. A new string is deserialized and rendered, while a
        /// repeated one only shows the tab again. A null deserialization leaves the header and grid
        /// untouched but still stores the value. LastCheck is shown unconverted, and an exception
        /// is logged without storing the value.
        /// </summary>
        public string SSMProperties
        {
            get { return _ssmProperties; }
            set
            {
                try
                {
                    if (value != null)
                    {
                        if (_ssmProperties != value)
                        {
                            SSMItem ss = Serializer.Deserialize<SSMItem>(value);
                            if (ss != null)
                            {
                                tbMessage.FontWeight = FontWeights.Bold;
                                tbMessage.FontSize = 16;
                                tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                tbMessage.Text = ss.IP;
                                ClearSSMPropertiesRow();
                                AddSSMPropertiesRow("IP", ss.IP);
                                AddSSMPropertiesRow("HostCount", ss.HostCount);
                                AddSSMPropertiesRow("ServiceCount", ss.ServiceCount);
                                AddSSMPropertiesRow("LastCheck", ss.LastCheck);
                                cvGrids.Visibility = Visibility.Visible;
                            }
                            _ssmProperties = value;
                            OnPropertyChanged("SSMProperties");
                        }
                        pageSSMProperties.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageSSMProperties.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    using (StreamWriter w = File.AppendText("errorLog.txt"))
                    {
                        // Only the stack trace is written, to errorLog.txt relative to the current
                        // directory.
                        Log("SSMProperties: " + e.StackTrace, w);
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
         * SSM Properties
         */
        ScrollViewer svSSMProperties;
        StackPanel stkSSMProperties;
        Grid SSMPropertiesGrid;
        /// <summary>
        /// The next row index in SSMPropertiesGrid; ClearSSMPropertiesRow sets it back to 0.
        /// </summary>
        int row = 0;

        /// <summary>
        /// A null name or value adds nothing and does not use a row index, so a null HostCount
        /// moves ServiceCount and LastCheck up by one row.
        /// </summary>
        private void AddSSMPropertiesRow(String Name, String Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);
                SSMPropertiesGrid.RowDefinitions.Add(row1);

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
                SSMPropertiesGrid.Children.Add(b1);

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
                SSMPropertiesGrid.Children.Add(b1);

                row++;
            }
        }

        private void ClearSSMPropertiesRow()
        {
            SSMPropertiesGrid.Children.Clear();
            row = 0;
        }

        /// <summary>
        /// Created on first call and reused afterwards. Column 0 fits the names and column 1 takes
        /// the remaining width.
        /// </summary>
        public ScrollViewer ContentSSMProperties()
        {
            if (svSSMProperties == null)
            {
                stkSSMProperties = new StackPanel();
                stkSSMProperties.HorizontalAlignment = HorizontalAlignment.Stretch;
                stkSSMProperties.VerticalAlignment = VerticalAlignment.Stretch;

                SSMPropertiesGrid = new Grid();
                ColumnDefinition c1 = new ColumnDefinition();
                c1.Width = new GridLength(0, GridUnitType.Auto);
                SSMPropertiesGrid.ColumnDefinitions.Add(c1);

                c1 = new ColumnDefinition();
                SSMPropertiesGrid.ColumnDefinitions.Add(c1);

                Border b = new Border()
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = SSMPropertiesGrid
                }; ;
                stkSSMProperties.Children.Add(b);

                svSSMProperties = new ScrollViewer();
                svSSMProperties.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svSSMProperties.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                svSSMProperties.Content = stkSSMProperties;
            }
            return svSSMProperties;
        }
    }

    /// <summary>
    /// A name and value pair of strings with no behavior.
    /// </summary>
    public class PropertyItem
    {
        public String Name { get; set; }
        public String Value { get; set; }
    }
}
