// Stand-in for the Operations Manager SDK (Microsoft.EnterpriseManagement.ConnectorFramework):
// connectors and the discovery data they commit.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Common;

namespace Microsoft.EnterpriseManagement.ConnectorFramework
{
    public class ConnectorInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    public interface IConnectorFrameworkManagement
    {
        MonitoringConnector GetConnector(Guid id);
        MonitoringConnector Setup(ConnectorInfo info, Guid id);
        void Cleanup(MonitoringConnector connector);
    }

    internal class ConnectorFrameworkManagement : IConnectorFrameworkManagement
    {
        private readonly ManagementGroup mg;

        public ConnectorFrameworkManagement(ManagementGroup mg)
        {
            this.mg = mg;
        }

        public MonitoringConnector GetConnector(Guid id)
        {
            XElement x = mg.Store.ReadConnector(id);
            if (x == null)
            {
                throw new ObjectNotFoundException("No connector with id " + id);
            }
            return new MonitoringConnector(mg, x);
        }

        public MonitoringConnector Setup(ConnectorInfo info, Guid id)
        {
            XElement x = new XElement("Connector",
                new XAttribute("Id", id),
                new XAttribute("Name", info.Name ?? ""),
                new XAttribute("DisplayName", info.DisplayName ?? ""),
                new XAttribute("Description", info.Description ?? ""),
                new XAttribute("Initialized", false));
            mg.Store.WriteConnector(x);
            return new MonitoringConnector(mg, x);
        }

        public void Cleanup(MonitoringConnector connector)
        {
            mg.Store.DeleteConnector(connector.Id);
        }
    }

    public class MonitoringConnector
    {
        private readonly XElement data;

        internal MonitoringConnector(ManagementGroup mg, XElement data)
        {
            ManagementGroup = mg;
            this.data = data;
        }

        public ManagementGroup ManagementGroup { get; private set; }

        public Guid Id
        {
            get { return new Guid((string)data.Attribute("Id")); }
        }

        public string Name
        {
            get { return (string)data.Attribute("Name"); }
        }

        public bool Initialized
        {
            get { return (bool)data.Attribute("Initialized"); }
        }

        public void Initialize()
        {
            data.SetAttributeValue("Initialized", true);
            ManagementGroup.Store.WriteConnector(data);
        }
    }

    /// <summary>
    /// Objects to insert or update and objects to remove, written together by Commit.
    /// </summary>
    public class IncrementalDiscoveryData
    {
        /// <summary>
        /// This list holds only EnterpriseManagementObject instances, so a relationship object
        /// can't be added or committed here, unlike the SDK, whose discovery data also takes
        /// relationships.
        /// </summary>
        private readonly List<EnterpriseManagementObject> added = new List<EnterpriseManagementObject>();
        private readonly List<EnterpriseManagementObject> removed = new List<EnterpriseManagementObject>();

        public void Add(EnterpriseManagementObject instance)
        {
            added.Add(instance);
        }

        public void Remove(EnterpriseManagementObject instance)
        {
            removed.Add(instance);
        }

        /// <summary>
        /// Discovery data is accepted only from an initialized connector.
        /// </summary>
        public void Commit(MonitoringConnector connector)
        {
            if (!connector.Initialized)
            {
                throw new InvalidOperationException("The connector " + connector.Id + " is not initialized");
            }
            foreach (EnterpriseManagementObject o in added)
            {
                o.Commit();
            }
            foreach (EnterpriseManagementObject o in removed)
            {
                o.Store.DeleteObject(o.Id);
            }
            added.Clear();
            removed.Clear();
        }
    }
}
