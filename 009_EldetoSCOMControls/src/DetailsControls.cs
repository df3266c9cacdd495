/*
 * Two WPF user controls look up one object by GUID through an IDataGateway and show its fields as
 * bordered name/value rows in a grid inside a single "Details" tab, with a headline in tbMessage.
 * Gateway is filled through the Unity Dependency attribute, and Notify must be called before a
 * change of GUID makes RunQuery send an asynchronous command, whose completion handler reads the
 * first result string. ServiceDetailsControl passes that string on through its ServiceProperties
 * setter, while SSMDetailsControl builds its rows in the handler itself. The other classes hold
 * data, HostDetailsData with change notification.
 */
namespace Eldeto.SCOM.Controls
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;
	using System.Windows.Threading;
	using Microsoft.EnterpriseManagement.CompositionEngine;
	using Microsoft.EnterpriseManagement.Presentation.DataAccess;
	using Microsoft.Practices.Unity;
	using com.eldeto.scom;
	using com.eldeto.scom.SOLNETORClass;
	using com.eldeto.scom.SELLEZOSerialization;
	
	/// <summary>
	/// GUID is static, so one value is shared by all code in the process and is read as
	/// GlobalVars.GUID without creating an instance.
	/// </summary>
	public class GlobalVars
	{
		public GlobalVars()
		{
		}
		public static string GUID = "";
	}
	
	/// <summary>
	/// Plain name/value pair; the parameterless constructor leaves both strings null.
	/// </summary>
	public class PropertyItem
	{
		public string Name { get; set; }
		public string Value { get; set; }
		
		public PropertyItem()
		{
		}
	}
	
	public class HostStatusItem
	{
		public string Name { get; set; }
		public string Value { get; set; }
		
		public HostStatusItem()
		{
		}
	}
	
	/// <summary>
	/// Status and name are both kept as plain strings, with no check against a fixed set of states.
	/// </summary>
	public class ServiceStatusItem
	{
		public string Status { get; set; }
		public string Name { get; set; }
		
		public ServiceStatusItem()
		{
		}
	}
	
	/// <summary>
	/// One event record with every field kept as a string, so Date is text and is not parsed or
	/// validated here.
	/// </summary>
	public class HostEventItem
	{
		public string Severity { get; set; }
		public string EventType { get; set; }
		public string Message { get; set; }
		public string Date { get; set; }
		public string Target { get; set; }
		
		public HostEventItem()
		{
		}
	}
	
	public class HostPropertyItem
	{
		public string Name { get; set; }
		public string Value { get; set; }
		
		public HostPropertyItem()
		{
		}
	}
	
	/// <summary>
	/// Holds four collections. Each setter ignores null, so the last non-null collection stays in
	/// place. Every accepted assignment raises PropertyChanged with the property name, even when
	/// the same instance is assigned again. This class raises nothing for changes made inside a
	/// collection.
	/// </summary>
	public class HostDetailsData : INotifyPropertyChanged
	{
		private ICollection<HostStatusItem> _hostStatusItems;
		public ICollection<HostStatusItem> HostStatusItems
		{
			get
			{
				return _hostStatusItems;
			}
			set
			{
				// A null assignment is dropped without notice; the old collection and anything
				// bound to it stay as they were.
				if (value != null)
				{
					this._hostStatusItems = value;
					this.OnPropertyChanged("HostStatusItems");
				}
			}
		}
		
		private ICollection<ServiceStatusItem> _serviceStatusItems;
		public ICollection<ServiceStatusItem> ServiceStatusItems
		{
			get
			{
				return _serviceStatusItems;
			}
			set
			{
				if (value != null)
				{
					this._serviceStatusItems = value;
					this.OnPropertyChanged("ServiceStatusItems");
				}
			}
		}
		
		private ICollection<HostEventItem> _hostEventItems;
		public ICollection<HostEventItem> HostEventItems
		{
			get
			{
				return _hostEventItems;
			}
			set
			{
				if (value != null)
				{
					this._hostEventItems = value;
					this.OnPropertyChanged("HostEventItems");
				}
			}
		}
		
		private ICollection<HostPropertyItem> _hostPropertyItems;
		public ICollection<HostPropertyItem> HostPropertyItems
		{
			get
			{
				return _hostPropertyItems;
			}
			set
			{
				if (value != null)
				{
					this._hostPropertyItems = value;
					this.OnPropertyChanged("HostPropertyItems");
				}
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; with no subscribers the call
		/// does nothing.
		/// </summary>
		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ComponentBuildUpRequired]
	public partial class ServiceDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
	{
		// Implement INotifyPropertyChanged interface.
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The name passed must match the property name exactly, or WPF bindings on that property
		/// will not refresh.
		/// </summary>
		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        /// <summary>
        /// Set once by Notify and never cleared. RunQuery checks it, so a GUID set before Notify is
        /// stored but fetches nothing until GUID changes again.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// RunQuery calls this once initialized is true, so it has to be set before Notify is
        /// called.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }
        /// <summary>
        /// Only sets the flag; it does not run a query for a GUID that is already stored.
        /// </summary>
        public void Notify()
        {
            this.initialized = true;
        }
        /// <summary>
        /// Builds a new command on every call, with the class string for service objects and the
        /// current _guid, and attaches OnGetServiceCommandComplete to that command only. The result
        /// arrives later in the handler, not as a return value of this method.
        /// </summary>
        private void RunQuery()
        {
            if (this.initialized)
            {
                AsyncDataCommand<string> cmd = new AsyncDataCommand<string>(@"Eldeto.Core.Controls.Data!DataProvider/GetDataObject");
                cmd.Parameters.Add("ClassString", "Eldeto.Server.SSM.Service");
                cmd.Parameters.Add("GUID", _guid);
                cmd.CommandCompleted += OnGetServiceCommandComplete;
                this.Gateway.ExecuteAsync(cmd);
            }
        }
        /// <summary>
        /// Reads at most the first result string, because the break ends the loop after one item.
        /// Example: results ["a","b"] give objs ["a"], so ServiceProperties receives "a". If
        /// Deserialize throws, the raw item is already objs[0] and the exception text lands in
        /// objs[1], so the raw item is still passed on. An empty result leaves objs empty and
        /// ServiceProperties unchanged.
        /// </summary>
        void OnGetServiceCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            List<string> objs = new List<string>();

            if (args.Error == null)
            {
                try
                {
                    foreach (string item in args.Result)
                    {

                        objs.Add(item);
                        ServiceItem service = Serializer.Deserialize<ServiceItem>(item);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    objs.Add("OnGetServiceCommandComplete exception:" + ex.Message);
                }
            }
            else
            {
                // The error text goes through ServiceProperties like data. What shows then depends
                // on Serializer.Deserialize: a null result puts the text in the headline, and a
                // throw sends it to the log.
                objs.Add("OnGetServiceCommandComplete error:" + args.Error.Message);
            }
            if (objs.Count > 0)
            {
                ServiceProperties = objs[0];
            }
        }

        private string _guid;
        public string GUID
        {
            get
            {
                return _guid; 
            }
            set
            {
                // Assigning the same string again is ignored, so no query is repeated; a refetch
                // needs a different GUID. RunQuery runs before PropertyChanged is raised, but its
                // answer arrives later.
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
        /// Null hides the Details tab and keeps the old value. A new non-null value is
        /// deserialized. On success the headline shows the service name and the grid is rebuilt. On
        /// a null result the raw string becomes the headline and the grid is emptied. An unchanged
        /// value skips the rebuild but still shows the tab. Any exception is appended to
        /// errorLog.txt, and because _serviceProperties is assigned after the rebuild, a failing
        /// value is processed again on its next assignment.
        /// </summary>
        public string ServiceProperties
        {
            get 
            { 
                return _serviceProperties; 
            }
            set 
            {
                try
                {
                    if (value != null)
                    {
                        if (_serviceProperties != value)
                        {
                            ServiceItem serviceitem = Serializer.Deserialize<ServiceItem>(value);
                            if (serviceitem != null)
                            {
                                this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                                this.tbMessage.FontSize = 16;
                                this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                this.tbMessage.Text = serviceitem.ServiceName;

                                // Clearing first resets row to 0, so the rows below start again at
                                // the top of the grid.
                                ClearServicePropertiesRow();
                                // Rows are added in this order. A null field is skipped and the
                                // next field takes its row index; for example, a null HostName
                                // puts HostAddress in row 1.
                                AddServicePropertiesRow("SSMAddress", serviceitem.SSMAddress);
                                AddServicePropertiesRow("HostName", serviceitem.HostName);
                                AddServicePropertiesRow("HostAddress", serviceitem.HostAddress);
                                AddServicePropertiesRow("ServiceName", serviceitem.ServiceName);

                                // Null or unparsable text is shown as received, and the rows after
                                // it are still added. Text without an offset is read as local
                                // time. For example, "2014-03-05T10:20:30+02:00" becomes 08:20:30
                                // UTC.
                                DateTimeOffset checkTime;
                                // TryParse follows the current culture's date conventions, so text
                                // such as 03/05/2014 can parse to different dates under different
                                // culture settings.
                                bool parsed = DateTimeOffset.TryParse(serviceitem.LastCheck, out checkTime);

                                // In this custom format, the slash and colon become the current
                                // culture's date and time separators and the brackets are literal.
                                // So 08:20:30 on 5 March 2014 prints as 2014/03/05 [08:20:30]
                                // where those separators are / and :.
                                string formattedTime = parsed ? string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", checkTime.UtcDateTime) : serviceitem.LastCheck;
                                AddServicePropertiesRow("LastCheck (UTC)", formattedTime);
                                // The Status row also gets an icon, chosen in
                                // AddServicePropertiesRow.
                                AddServicePropertiesRow("Status", serviceitem.Status);
                                AddServicePropertiesRow("StatusInformation", serviceitem.StatusInformation);
                                AddServicePropertiesRow("StateType", serviceitem.StateType);

                            }
                            else
                            {
                                this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                                this.tbMessage.FontSize = 16;
                                this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                this.tbMessage.Text = value;
                                ClearServicePropertiesRow();
                            }
                            // Both branches store the value and notify, so a string that did not
                            // deserialize still counts as current and is skipped when set again.
                            _serviceProperties = value;
                            OnPropertyChanged("ServiceProperties");
                        }

                        // Runs for every non-null value, whether or not it changed.
                        pageServiceProperties.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageServiceProperties.Visibility = Visibility.Collapsed;
                    }

                }
                catch(Exception ex)
                {
                    // File.AppendText creates errorLog.txt if needed and appends to it; the
                    // relative path resolves against the process's current directory. Only the
                    // stack trace is written, not the exception message, and the exception does
                    // not leave the setter.
                    using (StreamWriter w1 = File.AppendText("errorLog.txt"))
                    {
                        // Update the underlying file.
                        ServiceDetailsControl.Log("ServiceProperties: " + ex.StackTrace, w1);
                    }                    
                }
            }
        }

        
        /// <summary>
        /// Writes one entry that opens with a line break and ends with a dashed separator, stamped
        /// with the local time and date in the current culture's long formats. It neither flushes
        /// nor closes w; the caller owns the writer, as the using blocks show.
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
        /// Holds the single Details tab; it is created in the constructor and added to cvGrids.
        /// </summary>
        private TabControl tb;

        private TabItem pageServiceProperties;

        private StackPanel stkServiceProperties;

        private Grid ServicePropertiesGrid;

        /// <summary>
        /// Index of the next grid row to fill; AddServicePropertiesRow increments it after each
        /// added pair and ClearServicePropertiesRow sets it back to 0.
        /// </summary>
        private int row;

        private ScrollViewer svServiceProperties;

        /// <summary>
        /// Adds one Auto-height row with a bordered label in column 0 and a bordered value in
        /// column 1, both at grid row row. When Name or Value is null, nothing is added and row
        /// does not advance. ServicePropertiesGrid must already exist, which
        /// ContentServiceProperties ensures during construction.
        /// </summary>
        private void AddServicePropertiesRow(string Name, string Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);
                this.ServicePropertiesGrid.RowDefinitions.Add(row1);

                TextBlock tb1 = new TextBlock();
                tb1.Text = Name;
                Border border1 = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = tb1
                };
                Grid.SetColumn(border1, 0);
                Grid.SetRow(border1, row);
                this.ServicePropertiesGrid.Children.Add(border1);

                // Only a label exactly equal to "Status" gets the icon layout.
                if (Name.Equals("Status"))
                {
                    tb1 = new TextBlock();
                    tb1.Text = Value;

                    Image image = new Image();
                    image.Width = 16;
                    image.Height = 16;

                    // Ordinal, case-sensitive match: "OK" shows Healthy.png, while "ok", "WARNING"
                    // or any other text shows Critical.png.
                    if (Value.Equals("OK"))
                    {
                        image.Source = new System.Windows.Media.Imaging.BitmapImage(
                                    new System.Uri("Healthy.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        image.Source = new System.Windows.Media.Imaging.BitmapImage(
                                new System.Uri("Critical.png", UriKind.RelativeOrAbsolute));
                    }


                    // Icon first, then the text, side by side in one cell.
                    StackPanel statusPanel = new StackPanel();
                    statusPanel.Orientation = Orientation.Horizontal;

                    statusPanel.Children.Add(image);
                    statusPanel.Children.Add(tb1);
                    border1 = new Border
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = statusPanel
                    };
                    Grid.SetColumn(border1, 1);
                    Grid.SetRow(border1, row);
                    this.ServicePropertiesGrid.Children.Add(border1);
                }
                else
                {
                    tb1 = new TextBlock();
                    tb1.Text = Value;
                    border1 = new Border
                    {
                        BorderBrush = new SolidColorBrush(Colors.Black),
                        BorderThickness = new Thickness(1),
                        Child = tb1
                    };
                    Grid.SetColumn(border1, 1);
                    Grid.SetRow(border1, row);
                    this.ServicePropertiesGrid.Children.Add(border1);
                }

                // Advanced once per pair, so the label and the value share the same row index.
                row++;
            }
        }

        /// <summary>
        /// Removes the cells and restarts numbering at 0; row definitions added earlier stay in the
        /// grid and are reused from index 0.
        /// </summary>
        private void ClearServicePropertiesRow()
        {
            this.ServicePropertiesGrid.Children.Clear();
            row = 0;
        }

        /// <summary>
        /// Builds the scroll viewer, panel, bordered grid and its two columns once, and returns the
        /// same instance on later calls. It is the only place ServicePropertiesGrid is created, so
        /// the row methods depend on it having run.
        /// </summary>
        public ScrollViewer ContentServiceProperties()
        {
            if (this.svServiceProperties == null)
            {
                this.stkServiceProperties = new StackPanel();
                this.stkServiceProperties.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.stkServiceProperties.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.ServicePropertiesGrid = new Grid();

                ColumnDefinition column0 = new ColumnDefinition();
                // Column 0 sizes to the widest label; column 1 keeps the default star width and
                // takes the remaining space.
                column0.Width = new GridLength(0, GridUnitType.Auto);
                this.ServicePropertiesGrid.ColumnDefinitions.Add(column0);

                ColumnDefinition column1 = new ColumnDefinition();
                this.ServicePropertiesGrid.ColumnDefinitions.Add(column1);

                Border border = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = this.ServicePropertiesGrid
                };
                this.stkServiceProperties.Children.Add(border);

                this.svServiceProperties = new ScrollViewer();
                this.svServiceProperties.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svServiceProperties.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                this.svServiceProperties.Content = this.stkServiceProperties;
            }

            return this.svServiceProperties;
        }

        /// <summary>
        /// InitializeComponent must run first because cvGrids is used afterwards. The Details tab
        /// starts collapsed and appears once ServiceProperties receives a non-null value; the outer
        /// cvGrids is shown from the start, unlike in SSMDetailsControl.
        /// </summary>
        public ServiceDetailsControl()
        {
            this.InitializeComponent();

            this.tb = new TabControl();
            this.tb.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.tb.Visibility = Visibility.Visible;

            this.pageServiceProperties = new TabItem();
            this.pageServiceProperties.Header = "Details";
            this.pageServiceProperties.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.pageServiceProperties.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.pageServiceProperties.Content = ContentServiceProperties();
            this.pageServiceProperties.Visibility = Visibility.Collapsed;
            this.tb.Items.Add(pageServiceProperties);

            cvGrids.Children.Add(this.tb);
            cvGrids.Visibility = Visibility.Visible;
        }
	}
	
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ComponentBuildUpRequired]
	public partial class SSMDetailsControl : UserControl, INotifyPropertyChanged, INotifyInitialized
	{
		// Implement INotifyPropertyChanged interface.
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        /// <summary>
        /// Same rule as in ServiceDetailsControl: a GUID change before Notify fetches nothing.
        /// </summary>
        bool initialized = false;
        [Dependency]
        public IDataGateway Gateway { get; set; }
        public void Notify()
        {
            this.initialized = true;
        }
        /// <summary>
        /// Same command as in the service control, but with the class string for SSM objects, and
        /// the answer is handled by OnGetSSMCommandComplete.
        /// </summary>
        private void RunQuery()
        {
            if (this.initialized)
            {
                AsyncDataCommand<string> cmd = new AsyncDataCommand<string>(@"Eldeto.Core.Controls.Data!DataProvider/GetDataObject");
                cmd.Parameters.Add("ClassString", "Eldeto.Server.SSM");
                cmd.Parameters.Add("GUID", _guid);
                cmd.CommandCompleted += OnGetSSMCommandComplete;
                this.Gateway.ExecuteAsync(cmd);
            }
        }
        /// <summary>
        /// Handles only the first result and builds the UI here without going through
        /// SSMProperties, so _ssmProperties stays unchanged. A non-null SSMItem puts its IP in the
        /// headline and rebuilds the rows. A null item, an exception or a gateway error each show
        /// "Not Available" and collapse cvGrids. An empty result changes nothing on screen.
        /// </summary>
        void OnGetSSMCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
        {
            List<string> objs = new List<string>();

            if (args.Error == null)
            {
                try
                {
                    foreach (string item in args.Result)
                    {

                        objs.Add(item);
                        SSMItem ssm = Serializer.Deserialize<SSMItem>(item);
                        if (ssm != null)
                        {
                            this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                            this.tbMessage.FontSize = 16;
                            this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            this.tbMessage.Text = ssm.IP;

                            ClearSSMPropertiesRow();
                            AddSSMPropertiesRow("IP", ssm.IP);
                            AddSSMPropertiesRow("HostCount", ssm.HostCount);
                            AddSSMPropertiesRow("ServiceCount", ssm.ServiceCount);

                            // As above, null or bad text is shown as received.
                            DateTimeOffset checkTime;
                            bool parsed = DateTimeOffset.TryParse(ssm.LastCheck, out checkTime);

                            string formattedTime = parsed ? string.Format("{0:yyyy/MM/dd [HH:mm:ss]}", checkTime.UtcDateTime) : ssm.LastCheck;
                            AddSSMPropertiesRow("LastCheck (UTC)", formattedTime);

                            // cvGrids starts collapsed, so this is where the details first become
                            // visible after a query.
                            cvGrids.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                            this.tbMessage.FontSize = 16;
                            this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                            this.tbMessage.Text = "Not Available";
                            cvGrids.Visibility = Visibility.Collapsed;
                        }
                        // Ends the loop after the first item in both branches.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from deserializing or building rows is caught here and shown
                    // as the same "Not Available" state.
                    objs.Add("OnGetSSMCommandComplete exception:" + ex.Message);
                    this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                    this.tbMessage.FontSize = 16;
                    this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                    this.tbMessage.Text = "Not Available";
                    cvGrids.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                objs.Add("OnGetSSMCommandComplete error:" + args.Error.Message);
                this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                this.tbMessage.FontSize = 16;
                this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                this.tbMessage.Text = "Not Available";
                cvGrids.Visibility = Visibility.Collapsed;
            }
        }

        private string _guid;
        public string GUID
        {
            get
            {
                return _guid; 
            }
            set
            {
                // As in ServiceDetailsControl.GUID, only a changed value sends a query, and the
                // query is sent before PropertyChanged is raised.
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
        /// Only reached by direct assignment, since nothing in this class sets it. Unlike the query
        /// handler, it shows LastCheck as received without UTC formatting, and a null
        /// deserialization leaves the headline, rows and cvGrids untouched while still storing the
        /// value. Null hides the tab, and exceptions go to errorLog.txt.
        /// </summary>
        public string SSMProperties
        {
            get 
            { 
                return _ssmProperties; 
            }
            set 
            {
                try
                {
                    if (value != null)
                    {
                        if (_ssmProperties != value)
                        {
                            SSMItem ssmitem = Serializer.Deserialize<SSMItem>(value);
                            if (ssmitem != null)
                            {
                                this.tbMessage.FontWeight = System.Windows.FontWeights.Bold;
                                this.tbMessage.FontSize = 16;
                                this.tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
                                this.tbMessage.Text = ssmitem.IP;

                                ClearSSMPropertiesRow();
                                AddSSMPropertiesRow("IP", ssmitem.IP);
                                AddSSMPropertiesRow("HostCount", ssmitem.HostCount);
                                AddSSMPropertiesRow("ServiceCount", ssmitem.ServiceCount);
                                AddSSMPropertiesRow("LastCheck", ssmitem.LastCheck);
                                cvGrids.Visibility = Visibility.Visible;
                            }
                            _ssmProperties = value;
                            OnPropertyChanged("SSMProperties");
                        }

                        // The tab is shown for every non-null value, even one that did not
                        // deserialize.
                        pageSSMProperties.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pageSSMProperties.Visibility = Visibility.Collapsed;
                    }

                }
                catch(Exception ex)
                {
                    using (StreamWriter w1 = File.AppendText("errorLog.txt"))
                    {
                        // Update the underlying file.
                        SSMDetailsControl.Log("SSMProperties: " + ex.StackTrace, w1);
                    }                    
                }
            }
        }

        
        /// <summary>
        /// Writes the same entry format as ServiceDetailsControl.Log.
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
       

        private TabControl tb;

        private TabItem pageSSMProperties;

        private StackPanel stkSSMProperties;

        private Grid SSMPropertiesGrid;

        /// <summary>
        /// Next free grid row; reset by ClearSSMPropertiesRow and advanced by AddSSMPropertiesRow.
        /// </summary>
        private int row;

        private ScrollViewer svSSMProperties;

        /// <summary>
        /// Works like AddServicePropertiesRow but without the Status icon case, so every value is
        /// plain text. A null name or value adds nothing and leaves row unchanged; for example,
        /// after a clear, a null HostCount puts ServiceCount in row 1.
        /// </summary>
        private void AddSSMPropertiesRow(string Name, string Value)
        {
            if (Name != null && Value != null)
            {
                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);
                this.SSMPropertiesGrid.RowDefinitions.Add(row1);

                TextBlock tb1 = new TextBlock();
                tb1.Text = Name;
                Border border1 = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = tb1
                };
                Grid.SetColumn(border1, 0);
                Grid.SetRow(border1, row);
                this.SSMPropertiesGrid.Children.Add(border1);

                tb1 = new TextBlock();
                tb1.Text = Value;
                border1 = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = tb1
                };
                Grid.SetColumn(border1, 1);
                Grid.SetRow(border1, row);
                this.SSMPropertiesGrid.Children.Add(border1);

                row++;
            }
        }

        /// <summary>
        /// Removes the cells and restarts at row 0; earlier row definitions stay and are reused.
        /// </summary>
        private void ClearSSMPropertiesRow()
        {
            this.SSMPropertiesGrid.Children.Clear();
            row = 0;
        }

        /// <summary>
        /// Created once and cached. The constructor calls it, which is what gives the row methods a
        /// SSMPropertiesGrid to fill.
        /// </summary>
        public ScrollViewer ContentSSMProperties()
        {
            if (this.svSSMProperties == null)
            {
                this.stkSSMProperties = new StackPanel();
                this.stkSSMProperties.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.stkSSMProperties.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                this.SSMPropertiesGrid = new Grid();

                ColumnDefinition column0 = new ColumnDefinition();
                column0.Width = new GridLength(0, GridUnitType.Auto);
                this.SSMPropertiesGrid.ColumnDefinitions.Add(column0);

                ColumnDefinition column1 = new ColumnDefinition();
                this.SSMPropertiesGrid.ColumnDefinitions.Add(column1);

                Border border = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.Black),
                    BorderThickness = new Thickness(1),
                    Child = this.SSMPropertiesGrid
                };
                this.stkSSMProperties.Children.Add(border);

                this.svSSMProperties = new ScrollViewer();
                this.svSSMProperties.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                this.svSSMProperties.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

                this.svSSMProperties.Content = this.stkSSMProperties;
            }

            return this.svSSMProperties;
        }

        /// <summary>
        /// Both the Details tab and cvGrids start collapsed; cvGrids is shown only after a query
        /// yields a non-null SSMItem or SSMProperties deserializes one.
        /// </summary>
        public SSMDetailsControl()
        {
            this.InitializeComponent();

            this.tb = new TabControl();
            this.tb.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.tb.Visibility = Visibility.Visible;

            this.pageSSMProperties = new TabItem();
            this.pageSSMProperties.Header = "Details";
            this.pageSSMProperties.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.pageSSMProperties.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.pageSSMProperties.Content = ContentSSMProperties();
            this.pageSSMProperties.Visibility = Visibility.Collapsed;
            this.tb.Items.Add(pageSSMProperties);

            cvGrids.Children.Add(this.tb);
            cvGrids.Visibility = Visibility.Collapsed;
        }
	}
}
