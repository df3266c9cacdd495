// Stand-in for the Operations Manager SDK (Microsoft.EnterpriseManagement): a connection to a
// management group, here the folder Store keeps for the server name.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Microsoft.EnterpriseManagement
{
    public class ManagementGroup
    {
        internal readonly Store Store;

        public ManagementGroup(string serverName)
        {
            Store = Store.Open(serverName);
            EntityTypes = new EntityTypeManagement(this);
            EntityObjects = new EntityObjectsManagement(this);
            ManagementPacks = new ManagementPackManagement(this);
            ConnectorFramework = new ConnectorFrameworkManagement(this);
        }

        /// <summary>
        /// The folder is always at hand, so the connection never drops.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// This stub does nothing here, while the SDK's Reconnect re-establishes the connection to
        /// the management group.
        /// </summary>
        public void Reconnect()
        {
        }

        public EntityTypeManagement EntityTypes { get; private set; }
        public EntityObjectsManagement EntityObjects { get; private set; }
        public ManagementPackManagement ManagementPacks { get; private set; }
        public IConnectorFrameworkManagement ConnectorFramework { get; private set; }
    }

    public class EntityTypeManagement
    {
        private readonly ManagementGroup mg;

        internal EntityTypeManagement(ManagementGroup mg)
        {
            this.mg = mg;
        }

        public IList<ManagementPackClass> GetClasses(ManagementPackClassCriteria criteria)
        {
            // The lookup uses the exact name and returns a list of zero or one class, while the
            // SDK's GetClasses returns every class the criteria match.
            ManagementPackClass c = mg.Store.FindClass(criteria.Value);
            return c == null ? new List<ManagementPackClass>() : new List<ManagementPackClass> { c };
        }

        public IList<ManagementPackRelationship> GetRelationshipClasses(ManagementPackRelationshipCriteria criteria)
        {
            ManagementPackRelationship r = mg.Store.FindRelationship(criteria.Value);
            return r == null ? new List<ManagementPackRelationship>() : new List<ManagementPackRelationship> { r };
        }
    }

    public class EntityObjectsManagement
    {
        private readonly ManagementGroup mg;

        internal EntityObjectsManagement(ManagementGroup mg)
        {
            this.mg = mg;
        }

        private MonitoringObject Materialize(ObjectRecord r)
        {
            ManagementPackClass c = mg.Store.FindClass(r.ClassName);
            return c == null ? null : new MonitoringObject(mg.Store, r, c);
        }

        public T GetObject<T>(Guid id, ObjectQueryOptions queryOptions) where T : EnterpriseManagementObject
        {
            ObjectRecord r = mg.Store.ReadObject(id);
            MonitoringObject o = r == null ? null : Materialize(r);
            if (o == null)
            {
                throw new ObjectNotFoundException("No object with id " + id);
            }
            return (T)(object)o;
        }

        /// <summary>
        /// Every object of the class or of one of its subclasses.
        /// </summary>
        public IObjectReader<T> GetObjectReader<T>(ManagementPackClass managementPackClass, ObjectQueryOptions queryOptions) where T : EnterpriseManagementObject
        {
            if (managementPackClass == null)
            {
                throw new ArgumentNullException("managementPackClass");
            }
            return new ObjectReader<T>(Read(managementPackClass).Cast<T>());
        }

        public IObjectReader<T> GetObjectReader<T>(EnterpriseManagementObjectCriteria criteria, ObjectQueryOptions queryOptions) where T : EnterpriseManagementObject
        {
            return new ObjectReader<T>(Read(criteria.ManagementPackClass).Where(o => criteria.Matches(mg.Store, o.Class, o.Record)).Cast<T>());
        }

        private IEnumerable<MonitoringObject> Read(ManagementPackClass managementPackClass)
        {
            return mg.Store.ReadObjects().OrderBy(r => r.LastModified).Select(Materialize).Where(o => o != null && o.Class.IsA(managementPackClass)).ToList();
        }
    }

    public class ManagementPackManagement
    {
        private readonly ManagementGroup mg;

        internal ManagementPackManagement(ManagementGroup mg)
        {
            this.mg = mg;
        }

        public IList<ManagementPack> GetManagementPacks(ManagementPackCriteria criteria)
        {
            ManagementPack mp = mg.Store.FindPack(criteria.Value);
            return mp == null ? new List<ManagementPack>() : new List<ManagementPack> { mp };
        }

        public void ImportManagementPack(ManagementPack managementPack)
        {
            mg.Store.ImportPack(managementPack);
        }

        public void UninstallManagementPack(ManagementPack managementPack)
        {
            mg.Store.UninstallPack(managementPack);
        }
    }
}
