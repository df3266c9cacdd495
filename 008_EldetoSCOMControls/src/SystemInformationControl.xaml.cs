/*
 * Shows one host's system information as a tree of hardware categories, with a detail view of
 * bordered name/value rows for each record. Notify takes a space-separated IP and host OID from
 * GlobalVars.GUID. RunQuery then sends ten asynchronous GetDataObjects commands through the
 * injected gateway: one for the host and nine for the categories. Each category handler stores its
 * raw serialized strings in its own list and records in Asyncitems whether any rows came back.
 * ShowSummaryPage waits until none of the nine is still "init", shows only the categories that
 * have data and selects the first visible one. TreeViewItem_Selected then deserializes that
 * category's strings and builds one tab control per record through AddTabControl and
 * AddHostStatusRow.
 */
#pragma warning disable 1591
namespace Eldeto.SCOM.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using Microsoft.EnterpriseManagement.CompositionEngine;
	using System.ComponentModel.Composition;
	using System.Windows.Threading;
	using Microsoft.EnterpriseManagement.Presentation.DataAccess;
	using Microsoft.EnterpriseManagement.Presentation.Controls;
	using Microsoft.Practices.Unity;
	using System.ComponentModel.Design;
	using com.eldeto.scom.SOLNETORClass;
	using com.eldeto.scom.SELLEZOSerialization;
	using System.IO;


	[Export()]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ComponentBuildUpRequired]
	public partial class SystemInformationControl : UserControl, INotifyPropertyChanged, INotifyInitialized
	{
		/// <summary>
		/// Only Notify sets this. RunQuery does nothing while it is false, so no command is sent
		/// before Notify has run.
		/// </summary>
		bool initialized = false;
		/// <summary>
		/// Because it is static, every instance of this control runs ShowSummaryPage under the same
		/// lock, not only the handlers of one instance.
		/// </summary>
		private static object thisLock = new object();
		/// <summary>
		/// Copied from GlobalVars.GUID by Notify. RunQuery splits it on spaces and uses the first
		/// part as the IP and the second as the host OID.
		/// </summary>
		private string _guid = "";
		/// <summary>
		/// Collects failure text from the completion handlers. Each entry starts with a handler or
		/// command name, then "error:" for an error the command reported or "exception:" for one
		/// thrown while reading its result.
		/// </summary>
		private List<string> errors = new List<string>();
		/// <summary>
		/// Each list here keeps the raw serialized strings of one command's result in arrival
		/// order. The category lists are deserialized only when their tree item is selected, and a
		/// repeated selection parses them again.
		/// </summary>
		List<string> hostitems = new List<string>();

		List<string> computersystemsitems = new List<string>();

		List<string> ositems = new List<string>();

		List<string> processorsitems = new List<string>();

		List<string> memoryitems = new List<string>();

		List<string> diskdrivesitems = new List<string>();

		List<string> networksitems = new List<string>();

		List<string> biositems = new List<string>();

		List<string> ipmiitems = new List<string>();

		List<string> baseboardsitems = new List<string>();
        /// <summary>
        /// Maps each of the nine category command keys to "init" (not finished), "true" (rows came
        /// back) or "false" (no rows or an error). The constructor fills it, the handlers update
        /// it, and ShowSummaryPage reads it.
        /// </summary>
        Dictionary<string, string> Asyncitems = new Dictionary<string, string>();

        /// <summary>
        /// Set by the Unity container during build-up. RunQuery calls ExecuteAsync on it, so it
        /// must be set before Notify runs with a non-empty GUID.
        /// </summary>
        [Dependency]
        public IDataGateway Gateway { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Only the HostStatus setter raises this, and only when the value actually changes.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Marks the control ready even when there is nothing to query. An empty GlobalVars.GUID
		/// leaves _guid untouched and sends no commands.
		/// </summary>
		public void Notify()
		{
			initialized = true;
            if (!GlobalVars.GUID.Equals(""))
            {
                _guid = GlobalVars.GUID;
                RunQuery();
            }
		}

		private void RunQuery()
		{
			// Guards against a call before Notify has run; at that point no host key is known yet.
			if (initialized)
			{
				// The split needs at least two space-separated parts, since both parts[0] and
				// parts[1] are read below.
				string[] parts = _guid.Split(' ');
				// Each single quote is doubled so a quote inside a value stays inside its literal.
				// For example, _guid "ip1 o'x" gives "[Eldeto.Server.SSM].[IP]='ip1' And
				// [Eldeto.Server.SSM.Host].[HostOID]='o''x'".
				String sqlquery = "[Eldeto.Server.SSM].[IP]=" + "'" + parts[0].Replace("'", "''") + "'" + " And [Eldeto.Server.SSM.Host].[HostOID]=" + "'" + parts[1].Replace("'", "''") + "'";

				// All ten commands use the same provider path and the same filter. Only
				// ClassString differs, and each command has its own completion handler.
				var command = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
				command.Parameters.Add("ClassString", "Eldeto.Server.SSM.Host");
				command.Parameters.Add("QueryString", sqlquery);

				// The handler is attached before ExecuteAsync, so a completion raised during or
				// soon after the call still reaches it.
				command.CommandCompleted += OnGetHostStatusCommandComplete;
				Gateway.ExecuteAsync(command);

                // The host command above has no key in Asyncitems. Each of the nine category
                // commands from here on does, and ShowSummaryPage waits for all nine.
                var command1 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command1.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.ComputerSystems");
                command1.Parameters.Add("QueryString", sqlquery);

                command1.CommandCompleted += OnGetComputerSystemsCommandComplete;
                Gateway.ExecuteAsync(command1);

                var command2 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command2.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.OS");
                command2.Parameters.Add("QueryString", sqlquery);

                command2.CommandCompleted += OnGetOSCommandComplete;
                Gateway.ExecuteAsync(command2);

                var command3 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command3.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Processors");
                command3.Parameters.Add("QueryString", sqlquery);

                command3.CommandCompleted += OnGetProcessorsCommandComplete;
                Gateway.ExecuteAsync(command3);

                var command4 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command4.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Memory");
                command4.Parameters.Add("QueryString", sqlquery);

                command4.CommandCompleted += OnGetMemoryCommandComplete;
                Gateway.ExecuteAsync(command4);

                var command5 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command5.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.DiskDrives");
                command5.Parameters.Add("QueryString", sqlquery);

                command5.CommandCompleted += OnGetDiskDrivesCommandComplete;
                Gateway.ExecuteAsync(command5);

                var command6 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command6.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Networks");
                command6.Parameters.Add("QueryString", sqlquery);

                command6.CommandCompleted += OnGetNetworksCommandComplete;
                Gateway.ExecuteAsync(command6);

                var command7 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command7.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.BIOS");
                command7.Parameters.Add("QueryString", sqlquery);

                command7.CommandCompleted += OnGetBIOSCommandComplete;
                Gateway.ExecuteAsync(command7);

                var command8 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command8.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.IPMI");
                command8.Parameters.Add("QueryString", sqlquery);

                command8.CommandCompleted += OnGetIPMICommandComplete;
                Gateway.ExecuteAsync(command8);

                var command9 = new AsyncDataCommand<string>("Eldeto.Core.Controls.Data!DataProvider/GetDataObjects");
                command9.Parameters.Add("ClassString", "Eldeto.Server.SSM.SystemInfo.Baseboards");
                command9.Parameters.Add("QueryString", sqlquery);

                command9.CommandCompleted += OnGetBaseboardsCommandComplete;
                Gateway.ExecuteAsync(command9);

			}
        }

		/// <summary>
		/// Handles the host command. Only the host name header in tbMessage is updated here; the
		/// tree and ShowSummaryPage are not involved, so this result can arrive before or after the
		/// categories.
		/// </summary>
		private void OnGetHostStatusCommandComplete(
			object sender,
			AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
		{
			if (args.Error == null)
			{
				try
				{
					// Only the first result string is stored and used, because the loop breaks
					// after one pass whether or not it deserializes.
					foreach (string item in args.Result)
					{
						hostitems.Add(item);
						HostItem hitem = Serializer.Deserialize<HostItem>(item);

						// A null from Deserialize leaves tbMessage as it was, with no error
						// recorded.
						if (hitem != null)
						{
							tbMessage.FontWeight = FontWeights.Bold;
							tbMessage.FontSize = 16;
							tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
							tbMessage.Text = "Host Name: " + hitem.HostName;
						}
						break;
					}
					
				}
				catch (Exception e)
				{
					// A failure while deserializing or setting the text is only added to errors;
					// nothing is shown on screen for it.
					errors.Add("OnGetHostStatusCommandComplete exception:" + e.Message);
				}
			}
			else
			{
				errors.Add("OnGetHostStatusCommandComplete error:" + args.Error.Message);
			}
		}

		/// <summary>
		/// Every category handler follows the same pattern. It stores the strings when there is no
		/// error, logs any failure, and always sets its Asyncitems key in finally before calling
		/// ShowSummaryPage.
		/// </summary>
		private void OnGetComputerSystemsCommandComplete(object sender, AsyncDataCommandCompletedEventArgs<IEnumerable<string>> args)
		{
			try
			{
				// This return still runs the finally block, so a failed command is marked "false"
				// rather than staying at "init".
				if (args.Error != null)
				{
                    errors.Add("OnGetComputerSystemsCommandComplete error:" + args.Error.Message);
					return;
				}
                // Strings are appended rather than replacing earlier ones, so the list keeps
                // everything delivered to this control.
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
                // This finally block is the only place the key moves off "init", and it is reached
                // after the error return as well. "true" means at least one row came back. An
                // empty or failed result gives "false", which hides the matching tree item.
                if (args.Error == null && args.Result.Count() > 0)
                {
                    // A result with one or more rows sets "true", which makes the Computer System
                    // tree item visible.
                    Asyncitems["GetComputerSystemsCommand"] = "true";
                }
                else
                {
                    Asyncitems["GetComputerSystemsCommand"] = "false";
                }
                // This runs on every completion, failed ones included, because a "false" also
                // counts as finished when ShowSummaryPage checks for "init".
                ShowSummaryPage();
            }
		}

        /// <summary>
        /// Same pattern as the computer-systems handler, filling ositems and the GetOSCommand key.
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
                // Error is tested first, so the short-circuit keeps Result from being counted for
                // a failed command.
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
        /// Same pattern again, for processorsitems and GetProcessorsCommand.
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
        /// Same pattern, for memoryitems and GetMemoryCommand.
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
        /// Same pattern, for diskdrivesitems and GetDiskDrivesCommand.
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
        /// Same pattern, for networksitems and GetNetworksCommand.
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
        /// Same pattern, for biositems and GetBIOSCommand.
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
        /// Same pattern, for ipmiitems and GetIPMICommand.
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
        /// Same pattern, for baseboardsitems and GetBaseboardsCommand. Its key completes the set of
        /// nine that the constructor created.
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
		/// Last serialized host string accepted by HostStatus; the setter compares against it to
		/// skip rebuilding for an unchanged value.
		/// </summary>
		private string _hostStatus;
		/// <summary>
		/// Bindable property that shows a serialized host record as a tab, or shows the raw text in
		/// tbMessage when it does not deserialize.
		/// </summary>
		public string HostStatus
		{
			get
			{
				return _hostStatus;
			}
			set
			{
				// A host record gets its own tab from AddTabControl, as each category record
				// does. Any exception here is appended to errorLog.txt rather than rethrown.
				try
				{
					// Null hides the current host tab and returns before _hostStatus changes, so
					// the next non-null value is still compared with the old one.
					if (value == null)
					{
						pageHostStatus.Visibility = Visibility.Collapsed;
						return;
					}
					// When the value is unchanged, the rebuild and the PropertyChanged
					// notification are skipped, but the tab is still made visible below.
					if (_hostStatus != value)
					{

						// A string that deserializes to a HostItem gets a header and five rows.
						// When the result is null, the else branch puts the whole string into
						// tbMessage instead.
						HostItem hitem = Serializer.Deserialize<HostItem>(value);
						if (hitem != null)
						{
							tbMessage.FontWeight = FontWeights.Bold;
							tbMessage.FontSize = 16;
							tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
							tbMessage.Text = "Host Name: " + hitem.HostName;
							//Name, Status, Address, LastCheck, StateType, StatusInformation
							AddTabControl();
							// AddTabControl has just created a fresh, empty grid. This call resets
							// the shared row counter so the first row lands at row 0 of that new
							// grid.
							ClearHostStatusRow();
							pageHostStatus.Header = "Host Status";
							// Any of these fields that is null gets no row, because
							// AddHostStatusRow skips null values.
							AddHostStatusRow("Status", hitem.Status);
							AddHostStatusRow("Address", hitem.Address);
							AddHostStatusRow("LastCheck", hitem.LastCheck);
							AddHostStatusRow("StateType", hitem.StateType);
							AddHostStatusRow("StatusInformation", hitem.StatusInformation);
						}
						else
						{
							tbMessage.FontWeight = FontWeights.Bold;
							tbMessage.FontSize = 16;
							tbMessage.Foreground = new SolidColorBrush(Colors.Orange);
							// The raw value is shown as the message, in the same bold orange style
							// as a host name.
							tbMessage.Text = value;
						}
						_hostStatus = value;
						OnPropertyChanged("HostStatus");
					}
					// This is reached for both changed and unchanged values, so any non-null
					// assignment leaves the tab visible.
					pageHostStatus.Visibility = Visibility.Visible;

				}
				catch (Exception ex)
				{
					// The path is relative, so the file is written in the process's current
					// directory. The using block closes the writer after each entry.
					using (StreamWriter w = File.AppendText("errorLog.txt"))
					{
						Log("HostStatus: " + ex.StackTrace, w);
					}
				}
			}
		}

		/// <summary>
		/// Writes one block per call: a new line with "Log Entry : ", the current time and date,
		/// two colon lines, the message after "  :", and a dashed separator.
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
		/// These three fields always point to the most recent tab built by AddTabControl and
		/// ContentHostStatus. Earlier tabs stay on screen, but these fields no longer reach them.
		/// </summary>
		TabItem pageHostStatus;
		StackPanel stkHostStatus;
		Grid HostStatusGrid;

        /// <summary>
        /// stkTabControls is the vertical stack that holds every TabControl created for the current
        /// view. ClearCanvas empties it, and tab refers only to the latest one.
        /// </summary>
        StackPanel stkTabControls;
        TabControl tab;
		/// <summary>
		/// Each call adds a new TabControl with one TabItem under the previous ones. A category
		/// with three records therefore shows three stacked tab controls, and the rows that follow
		/// go into the newest one.
		/// </summary>
		private void AddTabControl()
		{
            //tab's properties
            tab = new TabControl
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Visibility = Visibility.Visible
                
            }; 

			// Its Content is built by ContentHostStatus, which replaces HostStatusGrid. So callers
			// must run AddTabControl before AddHostStatusRow to write into this tab.
			pageHostStatus = new TabItem
			{
				Header = "",
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				Content = ContentHostStatus(),
				Visibility = Visibility.Visible
			};

			tab.Items.Add(pageHostStatus);

            // New tabs are appended to the stack, so records appear in the order their strings
            // were stored.
            stkTabControls.Children.Add(tab);

		}

        /// <summary>
        /// Next free row index in HostStatusGrid. AddHostStatusRow advances it, and
        /// ClearHostStatusRow resets it to 0.
        /// </summary>
        int row = 0;
		/// <summary>
		/// Adds one bordered label/value pair as a new auto-height row. After three accepted calls,
		/// rows 0, 1 and 2 are filled and row is 3.
		/// </summary>
		private void AddHostStatusRow(string Name, string Value)
		{
			try
			{
				// When either string is null, no RowDefinition is added and row does not advance,
				// so the next accepted pair takes this row index.
				if (Name!=null && Value!=null)
				{
                    RowDefinition rowd = new RowDefinition();
                    // An auto-height row sizes itself to its text, so longer values do not get
                    // clipped.
                    rowd.Height = new GridLength(0, GridUnitType.Auto);
					HostStatusGrid.RowDefinitions.Add(rowd);

					TextBlock tb1;
                    tb1 = new TextBlock { Text = Name };
					Border border1 = new Border()
					{
						BorderBrush = new SolidColorBrush(Colors.Black),
						BorderThickness = new Thickness(1),
						Child = tb1
					};
					Grid.SetColumn(border1, 0);
					// Both borders are placed at the current row index before it is incremented,
					// which puts the label and value side by side.
					Grid.SetRow(border1, row);
					HostStatusGrid.Children.Add(border1);

                    // The value cell is fixed at 300 units wide, so long values are laid out
                    // within that width.
                    tb1 = new TextBlock { Width = 300, Text = Value };
					Border border = new Border()
					{
						BorderBrush = new SolidColorBrush(Colors.Black),
						BorderThickness = new Thickness(1),
						Child = tb1
					};
					Grid.SetColumn(border, 1);
					Grid.SetRow(border, row);
					HostStatusGrid.Children.Add(border);

					// Incremented only after both cells are added, so a thrown exception leaves
					// row unchanged.
					row++;
				}
            }
            catch (Exception ex)
            {
                // Failures are shown on the red tbError line rather than propagated.
                tbError.Text = ex.Message;
            }
			
		}

		/// <summary>
		/// This clears the cells but not the RowDefinitions. Callers use it right after
		/// AddTabControl, when the grid is new and only the counter needs resetting.
		/// </summary>
		private void ClearHostStatusRow()
		{
			HostStatusGrid.Children.Clear();
			row = 0;
		}

        /// <summary>
        /// Removes every tab control from the detail stack. TreeViewItem_Selected calls it before
        /// building the tabs for a new category.
        /// </summary>
        private void ClearCanvas()
        {
            stkTabControls.Children.Clear();
        }

		ScrollViewer svHostStatus;
		/// <summary>
		/// Builds the content of one tab: a two-column grid inside a border, inside a StackPanel,
		/// inside a vertically scrolling viewer. It also replaces the stkHostStatus, HostStatusGrid
		/// and svHostStatus fields.
		/// </summary>
		public ScrollViewer ContentHostStatus()
		{
			stkHostStatus = new StackPanel();
			stkHostStatus.HorizontalAlignment = HorizontalAlignment.Stretch;
			stkHostStatus.VerticalAlignment = VerticalAlignment.Stretch;

			HostStatusGrid = new Grid();
			ColumnDefinition column = new ColumnDefinition();
			// The label column is auto-sized to its widest name.
			column.Width = new GridLength(0, GridUnitType.Auto);
			HostStatusGrid.ColumnDefinitions.Add(column);
			// The value column keeps the default width of one star, taking the remaining space.
			column = new ColumnDefinition();

            HostStatusGrid.ColumnDefinitions.Add(column);

			Border border = new Border()
			{
				BorderBrush = new SolidColorBrush(Colors.Black),
				BorderThickness = new Thickness(1),
				Child = HostStatusGrid,
			};
			stkHostStatus.Children.Add(border);
			svHostStatus = new ScrollViewer();
			svHostStatus.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			// Each record's tab is fixed at 200 units high; longer content scrolls inside it.
			svHostStatus.Height = 200;
          
			svHostStatus.Content = stkHostStatus;

			return svHostStatus;
		}

        ScrollViewer svTabControls;
        /// <summary>
        /// Builds the outer detail area and seeds Asyncitems. The host lists stay empty until
        /// Notify triggers RunQuery.
        /// </summary>
        public SystemInformationControl()
        {
            InitializeComponent();
            stkTabControls = new StackPanel();
            stkTabControls.HorizontalAlignment = HorizontalAlignment.Stretch;
            stkTabControls.VerticalAlignment = VerticalAlignment.Stretch;
            stkTabControls.Orientation = System.Windows.Controls.Orientation.Vertical;

          
            svTabControls = new ScrollViewer();
            svTabControls.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // The whole detail stack scrolls inside a fixed 400-unit viewer, separate from the
            // 200-unit viewer in each tab.
            svTabControls.Height = 400;

            svTabControls.Content = stkTabControls;

            // cvGrids is a named element set up by InitializeComponent, so that call must come
            // first.
            cvGrids.Children.Add(svTabControls);
            cvGrids.Visibility = Visibility.Visible;
            // The dictionary is new at this point; Clear only guarantees that the nine keys below
            // are its entire contents.
            Asyncitems.Clear();
            // These nine keys must be spelled exactly as the completion handlers write them and as
            // ShowSummaryPage reads them. A handler writing a different key would add a new entry
            // and leave its "init" in place, so the tree would never update. A key that
            // ShowSummaryPage reads but nothing writes throws KeyNotFoundException, and its
            // message lands in tbError.
            Asyncitems["GetComputerSystemsCommand"] = "init";
            Asyncitems["GetOSCommand"] = "init";
            Asyncitems["GetProcessorsCommand"] = "init";
            Asyncitems["GetMemoryCommand"] = "init";
            Asyncitems["GetDiskDrivesCommand"] = "init";
            Asyncitems["GetNetworksCommand"] = "init";
            Asyncitems["GetBIOSCommand"]="init";
            Asyncitems["GetIPMICommand"]="init";
            Asyncitems["GetBaseboardsCommand"]="init";
        }

        /// <summary>
        /// Runs after every category completion but acts only once all nine keys have left "init".
        /// It then shows the tree items that have data and selects the first visible one.
        /// </summary>
        private void ShowSummaryPage()
        {
            // The lock keeps two completions from running the check and the tree update at the
            // same time.
            lock (thisLock)
            {
                try
                {
                    // If even one command is still pending, this returns without touching the
                    // tree. When each command completes once, only the last of the nine gets past
                    // this loop.
                    foreach (KeyValuePair<string, string> item in Asyncitems)
                    {
                        if (item.Value.Equals("init"))
                        {//result not done
                            return;
                        }
                    }

                    // Each item is shown only for "true". An indexer lookup for a missing key
                    // throws, and the catch below shows that error in tbError.
                    tviBIOS.Visibility = Asyncitems["GetBIOSCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviBaseBoard.Visibility = Asyncitems["GetBaseboardsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviComputerSystem.Visibility = Asyncitems["GetComputerSystemsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviDiskDrive.Visibility = Asyncitems["GetDiskDrivesCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviMemory.Visibility = Asyncitems["GetMemoryCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviNetwork.Visibility = Asyncitems["GetNetworksCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;                 
                    tviProcessor.Visibility = Asyncitems["GetProcessorsCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviIPMI.Visibility = Asyncitems["GetIPMICommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
                    tviOperatingSystem.Visibility = Asyncitems["GetOSCommand"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;

                    // Walks tviHardware.Items in tree order and selects the first visible category
                    // by calling the selection handler directly. For example, when only the BIOS
                    // and Memory results had rows, whichever of those comes first in the tree is
                    // shown.
                    foreach (TreeViewItem item in tviHardware.Items)
                    {
                        if (item.Visibility == Visibility.Visible)
                        {
                            TreeViewItem_Selected(item, null);
                            return;
                        }
                    }
                      
                    // This is reached only when all nine categories came back empty or failed.
                    tbCategory.Text = "Not Available";
                 }
                    
                catch (Exception ex)
                {
                    tbError.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Fills the detail area for one category. ShowSummaryPage calls it with null for e, which
        /// this method never reads.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // Any sender that is not a TreeViewItem becomes null here, and the resulting exception
            // from item.Name is shown in tbError by the catch below.
            TreeViewItem item = sender as TreeViewItem;
            tbError.Text = "";  
            tbCategory.Text="";  
            // Earlier tabs are removed before any new ones are built, so only the chosen
            // category's records remain visible.
            ClearCanvas();
            try
            {
                // The cases compare against the element names of the tree items, so renaming a
                // tree item sends it to the default case.
                switch (item.Name)
                {
                    case "tviBIOS":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in biositems)
                        {
                            SysInfo_BIOSItem bitem = Serializer.Deserialize<SysInfo_BIOSItem>(sitem);
                            if (bitem != null)
                            {
                                // Each record that deserializes gets its own new tab control. The
                                // row counter is reset, the header is set, then one row is added
                                // per non-null field. Records that deserialize to null are skipped
                                // without a tab.
                                AddTabControl();
                                ClearHostStatusRow();   
                                pageHostStatus.Header = "BIOS";
                                AddHostStatusRow("Manufacturer", bitem.biosManufacturer);
                                AddHostStatusRow("Version", bitem.biosVersion);
                                AddHostStatusRow("ReleaseDate", bitem.biosReleaseDate);
                                AddHostStatusRow("SMBIOSMajorVersion", bitem.biosSMBIOSMajorVersion);
                                AddHostStatusRow("SMBIOSMinorVersion", bitem.biosSMBIOSMinorVersion);
                                AddHostStatusRow("SMBIOSPresent", bitem.biosSMBIOSPresent);
                             }

                        }                       
                        break;
                    case "tviBaseBoard":
                        tbCategory.Text = item.Header.ToString();

                        foreach (string sitem in baseboardsitems)
                        {
                            SysInfo_BaseboardsItem bitem = Serializer.Deserialize<SysInfo_BaseboardsItem>(sitem);
                            if (bitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "BaseBoard";
                                AddHostStatusRow("Product", bitem.boardProduct);
                                AddHostStatusRow("Manufacturer", bitem.boardManufacturer);
                                AddHostStatusRow("SerialNumber", bitem.boardSerialNumber);
                                AddHostStatusRow("AssetTag", bitem.boardAssetTag);
                                AddHostStatusRow("Version", bitem.boardVersion);

                            }
                        }
                       
                        break;
                    case "tviComputerSystem":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in computersystemsitems)
                        {
                            SysInfo_ComputerSystemsItem citem = Serializer.Deserialize<SysInfo_ComputerSystemsItem>(sitem);
                            if (citem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Computer System";
                                AddHostStatusRow("Name", citem.csName);
                                AddHostStatusRow("Manufacturer", citem.csManufacturer);
                                AddHostStatusRow("Model", citem.csModel);
                                AddHostStatusRow("NumOfProcessors", citem.csNumOfProcessors);
                                AddHostStatusRow("TotalMemory", citem.csTotalMemory);

                            }
                        }
                        
                        break;
                    case "tviDiskDrive":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in diskdrivesitems)
                        {
                            SysInfo_DiskDrivesItem ditem = Serializer.Deserialize<SysInfo_DiskDrivesItem>(sitem);
                            if (ditem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Disk Drive";
                                AddHostStatusRow("Name", ditem.diskName);
                                AddHostStatusRow("InterfaceType", ditem.diskInterfaceType);
                                AddHostStatusRow("Size", ditem.diskSize);
                                AddHostStatusRow("Model", ditem.diskModel);
                                AddHostStatusRow("SerialNumber", ditem.diskSerialNumber);
                                AddHostStatusRow("ControllerName", ditem.diskControllerName);
                            }
                        }
                        
                        break;
                    case "tviMemory":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in memoryitems)
                        {
                            SysInfo_MemoryItem mitem = Serializer.Deserialize<SysInfo_MemoryItem>(sitem);
                            if (mitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Memory";
                                AddHostStatusRow("Tag", mitem.memTag);
                                AddHostStatusRow("DeviceLocator", mitem.memDeviceLocator);
                                AddHostStatusRow("Manufacturer", mitem.memManufacturer);
                                AddHostStatusRow("ManufacturingDate", mitem.memManufacturingDate);
                                AddHostStatusRow("PartNumber", mitem.memPartNumber);
                                AddHostStatusRow("SerialNumber", mitem.memSerialNumber);
                                AddHostStatusRow("Capacity", mitem.memCapacity);
                                AddHostStatusRow("Speed", mitem.memSpeed);
                            }
                        }

                        break;
                    case "tviNetwork":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in networksitems)
                        {
                            SysInfo_NetworksItem nitem = Serializer.Deserialize<SysInfo_NetworksItem>(sitem);
                            if (nitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Network";
                                AddHostStatusRow("IPv4Address", nitem.netIPv4Address);
                                AddHostStatusRow("IPv6Address", nitem.netIPv6Address);
                                AddHostStatusRow("MACAddress", nitem.netMACAddress);
                                AddHostStatusRow("MACAddress2", nitem.netMACAddress2);
                                AddHostStatusRow("MACAddress3", nitem.netMACAddress3);
                                AddHostStatusRow("MACAddress4", nitem.netMACAddress4);
                                AddHostStatusRow("SubnetMask",nitem.netSubnetMask);
                                AddHostStatusRow("Description",nitem.netDescription);
                                
                            }
                        }
                        
                        break;
                    case "tviProcessor":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in processorsitems)
                        {
                            SysInfo_ProcessorsItem pitem = Serializer.Deserialize<SysInfo_ProcessorsItem>(sitem);
                            if (pitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Processor";
                                AddHostStatusRow("Name", pitem.cpuName);
                                AddHostStatusRow("Description", pitem.cpuDescription);
                                AddHostStatusRow("SocketDesignation", pitem.cpuSocketDesignation);
                                AddHostStatusRow("Manufacturer", pitem.cpuManufacturer);
                                AddHostStatusRow("CurrentSpeed", pitem.cpuCurrentSpeed);
                                AddHostStatusRow("CoreCount", pitem.cpuCoreCount);
                                AddHostStatusRow("CoreEnabled", pitem.cpuCoreEnabled);
                            }
                        }
                        
                        break;
                    case "tviIPMI":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in ipmiitems)
                        {
                            SysInfo_IPMIItem iitem = Serializer.Deserialize<SysInfo_IPMIItem>(sitem);
                            if (iitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "IPMI";
                                AddHostStatusRow("IPAddress", iitem.bmcIPAddress);
                                AddHostStatusRow("MACAddress", iitem.bmcMACAddress);
                                AddHostStatusRow("IPMIRevision", iitem.bmcIPMIRevision);
                                AddHostStatusRow("Type", iitem.bmcType);
                                AddHostStatusRow("FWRevision", iitem.bmcFWRevision);
                                AddHostStatusRow("NMRevision", iitem.bmcNMRevision);
                                AddHostStatusRow("MEFWVersion", iitem.bmcMEFWVersion);
                            }
                        }                       
                        break;
                    case "tviOperatingSystem":
                        tbCategory.Text = item.Header.ToString();
                        foreach (string sitem in ositems)
                        {
                            SysInfo_OSItem oitem = Serializer.Deserialize<SysInfo_OSItem>(sitem);
                            if (oitem != null)
                            {
                                AddTabControl();
                                ClearHostStatusRow();
                                pageHostStatus.Header = "Operating System";
                                AddHostStatusRow("Caption", oitem.osCaption);
                                AddHostStatusRow("Version", oitem.osVersion);
                                AddHostStatusRow("Manufacturer", oitem.osManufacturer);
                                AddHostStatusRow("CSDVersion", oitem.osCSDVersion);
                            }
                        }
                        break;
                    default:
                        // A name that matches none of the cases shows "Not Available", the same
                        // text used when no category has data.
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
#pragma warning restore 1591
