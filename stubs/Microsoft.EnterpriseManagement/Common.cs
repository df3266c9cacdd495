// Stand-in for the Operations Manager SDK (Microsoft.EnterpriseManagement.Common): monitored
// objects, their property values, object readers and object criteria.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement.Common
{
    /// <summary>
    /// This exception derives straight from Exception in this stub, while in the SDK it derives
    /// from EnterpriseManagementException, so a handler for that base type catches it there but not
    /// here.
    /// </summary>
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string message) : base(message)
        {
        }
    }

    public class ObjectQueryOptions
    {
        /// <summary>
        /// This class has no settings in this stub, and every query that takes it ignores it; in
        /// the SDK it has settings such as which properties to retrieve.
        /// </summary>
        public static readonly ObjectQueryOptions Default = new ObjectQueryOptions();
    }

    /// <summary>
    /// One property value of an object; setting Value changes the object in memory until it is
    /// committed.
    /// </summary>
    public class EnterpriseManagementSimpleObject
    {
        private readonly ObjectRecord record;
        private readonly string key;

        internal EnterpriseManagementSimpleObject(ObjectRecord record, string key)
        {
            this.record = record;
            this.key = key;
        }

        /// <summary>
        /// Values are stored and returned as strings whatever the property's type, so an integer
        /// property reads back as a string here, while the SDK returns a value of the property's
        /// declared type.
        /// </summary>
        public object Value
        {
            get
            {
                string v;
                return record.Values.TryGetValue(key, out v) ? v : null;
            }
            set
            {
                if (value == null)
                {
                    record.Values.Remove(key);
                }
                else
                {
                    record.Values[key] = value.ToString();
                }
            }
        }

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }

    /// <summary>
    /// An object of a management pack class. Values are kept per (owning class, property): the
    /// owner is the class that declares the property, which must be the object's class, one of its
    /// bases or a class up its hosting chain.
    /// </summary>
    public class EnterpriseManagementObject
    {
        internal readonly Store Store;
        internal readonly ObjectRecord Record;
        internal readonly ManagementPackClass Class;

        internal EnterpriseManagementObject(Store store, ObjectRecord record, ManagementPackClass cls)
        {
            Store = store;
            Record = record;
            Class = cls;
        }

        public Guid Id
        {
            get { return Record.Id; }
        }

        public bool IsNew { get; internal set; }

        public DateTime LastModified
        {
            get { return Record.LastModified; }
        }

        public string DisplayName
        {
            get
            {
                string v;
                return Record.Values.TryGetValue("System.Entity/DisplayName", out v) ? v : null;
            }
        }

        /// <summary>
        /// The key property values of the object's own class and bases, else its display name,
        /// else its class name.
        /// </summary>
        public string Name
        {
            get
            {
                List<string> keys = new List<string>();
                foreach (ManagementPackClass c in Class.WithBases().Reverse())
                {
                    foreach (string k in c.KeyProperties)
                    {
                        string v;
                        if (Record.Values.TryGetValue(c.Name + "/" + k, out v))
                        {
                            keys.Add(v);
                        }
                    }
                }
                return keys.Count > 0 ? string.Join(";", keys) : DisplayName ?? Class.Name;
            }
        }

        public EnterpriseManagementSimpleObject this[ManagementPackClass managementPackClass, string propertyName]
        {
            get
            {
                return new EnterpriseManagementSimpleObject(Record, PropertyKey(Class, managementPackClass, propertyName));
            }
        }

        internal static string PropertyKey(ManagementPackClass objectClass, ManagementPackClass managementPackClass, string propertyName)
        {
            if (managementPackClass == null)
            {
                throw new ArgumentNullException("managementPackClass");
            }
            ManagementPackClass owner = managementPackClass.PropertyOwner(propertyName);
            if (!objectClass.OwnerClasses().Any(c => c.Name == owner.Name))
            {
                throw new ObjectNotFoundException("Property '" + owner.Name + "." + propertyName + "' does not belong to an object of class '" + objectClass.Name + "'");
            }
            return owner.Name + "/" + propertyName;
        }

        /// <summary>
        /// Writes the object to the management group.
        /// </summary>
        public void Commit()
        {
            Record.LastModified = DateTime.UtcNow;
            Store.WriteObject(Record);
            IsNew = false;
        }
    }

    public class CreatableEnterpriseManagementObject : EnterpriseManagementObject
    {
        public CreatableEnterpriseManagementObject(ManagementGroup managementGroup, ManagementPackClass managementPackClass)
            : base(managementGroup.Store, NewRecord(managementPackClass), managementPackClass)
        {
            IsNew = true;
        }

        private static ObjectRecord NewRecord(ManagementPackClass managementPackClass)
        {
            if (managementPackClass == null)
            {
                throw new ArgumentNullException("managementPackClass");
            }
            return new ObjectRecord { Id = Guid.NewGuid(), ClassName = managementPackClass.Name, Health = HealthState.Uninitialized };
        }
    }

    /// <summary>
    /// A relationship instance between two objects, held in memory.
    /// </summary>
    public class CreatableEnterpriseManagementRelationshipObject
    {
        /// <summary>
        /// The management group argument is neither kept nor used here, while the SDK ties the
        /// object to that group.
        /// </summary>
        public CreatableEnterpriseManagementRelationshipObject(ManagementGroup managementGroup, ManagementPackRelationship managementPackRelationship)
        {
            if (managementPackRelationship == null)
            {
                throw new ArgumentNullException("managementPackRelationship");
            }
            RelationshipClass = managementPackRelationship;
        }

        public ManagementPackRelationship RelationshipClass { get; private set; }
        public EnterpriseManagementObject Source { get; private set; }
        public EnterpriseManagementObject Target { get; private set; }

        public void SetSource(EnterpriseManagementObject source)
        {
            Source = source;
        }

        public void SetTarget(EnterpriseManagementObject target)
        {
            Target = target;
        }
    }

    public interface IObjectReader<T> : IEnumerable<T>
    {
        int Count { get; }
        T GetData(int index);
    }

    internal class ObjectReader<T> : IObjectReader<T>
    {
        private readonly List<T> items;

        public ObjectReader(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public T GetData(int index)
        {
            return items[index];
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// Criteria on objects of a class (and its subclasses): terms [Class].[Property]='value' joined
    /// by And, with '' standing for a quote inside a value.
    /// </summary>
    public class EnterpriseManagementObjectCriteria
    {
        private static readonly Regex Term = new Regex(@"^\s*\[([^\]]+)\]\.\[([^\]]+)\]\s*=\s*'((?:[^']|'')*)'\s*");
        private static readonly Regex And = new Regex(@"^And\s+", RegexOptions.IgnoreCase);
        private readonly List<Tuple<string, string, string>> terms = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Only equality terms joined by And are parsed here, so operators the SDK's criteria
        /// accept, such as LIKE, &lt;, IS NULL or Or, throw InvalidCriteriaException in this stub.
        /// </summary>
        public EnterpriseManagementObjectCriteria(string criteria, ManagementPackClass managementPackClass)
        {
            if (managementPackClass == null)
            {
                throw new ArgumentNullException("managementPackClass");
            }
            ManagementPackClass = managementPackClass;
            string rest = criteria ?? "";
            while (true)
            {
                Match m = Term.Match(rest);
                if (!m.Success)
                {
                    throw new InvalidCriteriaException("Invalid criteria: " + criteria);
                }
                terms.Add(Tuple.Create(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value.Replace("''", "'")));
                rest = rest.Substring(m.Length);
                if (rest.Trim().Length == 0)
                {
                    break;
                }
                Match a = And.Match(rest);
                if (!a.Success)
                {
                    throw new InvalidCriteriaException("Invalid criteria: " + criteria);
                }
                rest = rest.Substring(a.Length);
            }
        }

        public ManagementPackClass ManagementPackClass { get; private set; }

        /// <summary>
        /// A term on a class that does not belong to the object's class, its bases or its hosting
        /// chain does not match.
        /// </summary>
        internal bool Matches(Store store, ManagementPackClass objectClass, ObjectRecord record)
        {
            foreach (Tuple<string, string, string> t in terms)
            {
                ManagementPackClass c = store.FindClass(t.Item1);
                if (c == null)
                {
                    throw new ObjectNotFoundException("Class '" + t.Item1 + "' in criteria is not defined");
                }
                string key;
                try
                {
                    key = EnterpriseManagementObject.PropertyKey(objectClass, c, t.Item2);
                }
                catch (ObjectNotFoundException)
                {
                    if (!c.WithBases().Any(b => b.DeclaredProperties.Contains(t.Item2)))
                    {
                        throw;
                    }
                    return false;
                }
                string v;
                if (!record.Values.TryGetValue(key, out v) || v != t.Item3)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
