/*
 * Holds four collections of host details (status, service status, events and properties) and
 * raises PropertyChanged whenever one of them is replaced with a new non-null collection, so
 * observers such as bindings can refresh. Adding or removing items in a collection already stored
 * raises no event from this class.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Eldeto.SCOM.Controls
{
    public class HostDetailsData : INotifyPropertyChanged
    {
        /// <summary>
        /// Each backing field stays null until its setter first receives a non-null collection.
        /// </summary>
        private ICollection<HostStatusItem> _hostStatusItems;
        private ICollection<ServiceStatusItem> _serviceStatusItems;
        private ICollection<HostEventItem> _hostEventItems;
        private ICollection<HostPropertyItem> _hostPropertyItems;

        public ICollection<HostStatusItem> HostStatusItems
        {
            get
            {
                return _hostStatusItems;
            }
            set
            {
                // A null value is ignored, so the previous collection is kept and no change event
                // fires.
                if (null != value)
                {
                    _hostStatusItems = value;
                    // The string must match the property name exactly, or listeners filtering by
                    // name will miss the change.
                    OnPropertyChanged("HostStatusItems");
                }
            }
        }
        public ICollection<ServiceStatusItem> ServiceStatusItems
        {
            get
            {
                return _serviceStatusItems;
            }
            set
            {
                if (null != value)
                {
                    _serviceStatusItems = value;
                    OnPropertyChanged("ServiceStatusItems");
                }
            }
        }
        public ICollection<HostEventItem> HostEventItems
        {
            get
            {
                return _hostEventItems;
            }
            set
            {
                if (null != value)
                {
                    _hostEventItems = value;
                    OnPropertyChanged("HostEventItems");
                }
            }
        }
        public ICollection<HostPropertyItem> HostPropertyItems
        {
            get
            {
                return _hostPropertyItems;
            }
            set
            {
                if (null != value)
                {
                    _hostPropertyItems = value;
                    OnPropertyChanged("HostPropertyItems");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and the check skips the call.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
