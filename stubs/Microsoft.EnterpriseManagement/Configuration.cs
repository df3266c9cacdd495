// Stand-in for the Operations Manager SDK (Microsoft.EnterpriseManagement.Configuration): management
// packs, their classes and relationships, read from plain management-pack XML, and the name
// criteria that find them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.EnterpriseManagement.Configuration
{
    public enum HealthState
    {
        Uninitialized = 0,
        Success = 1,
        Warning = 2,
        Error = 3
    }

    /// <summary>
    /// A management pack: its identity, classes and relationships, parsed from management-pack
    /// XML (Manifest/Identity/ID, TypeDefinitions/EntityTypes/ClassTypes and RelationshipTypes).
    /// </summary>
    public class ManagementPack
    {
        internal XDocument Document;
        internal List<ManagementPackClass> Classes = new List<ManagementPackClass>();
        internal List<ManagementPackRelationship> Relationships = new List<ManagementPackRelationship>();

        /// <summary>
        /// XDocument.Load needs XML, so this stub reads only unsealed packs, while the SDK also
        /// reads sealed packs.
        /// </summary>
        public ManagementPack(string filePath) : this(XDocument.Load(filePath))
        {
        }

        internal ManagementPack(XDocument document)
        {
            Document = document;
            XElement root = document.Root;
            if (root == null || root.Name.LocalName != "ManagementPack")
            {
                throw new InvalidDataException("Not a management pack: the root element must be ManagementPack");
            }
            Name = (string)root.Element("Manifest").Element("Identity").Element("ID");
            Version = (string)root.Element("Manifest").Element("Identity").Element("Version") ?? "";
            foreach (XElement c in root.Descendants("ClassType"))
            {
                ManagementPackClass cls = new ManagementPackClass();
                cls.Name = (string)c.Attribute("ID");
                cls.BaseName = Unalias((string)c.Attribute("Base"));
                cls.Hosted = (bool?)c.Attribute("Hosted") ?? false;
                cls.Abstract = (bool?)c.Attribute("Abstract") ?? false;
                cls.PackName = Name;
                foreach (XElement p in c.Elements("Property"))
                {
                    cls.DeclaredProperties.Add((string)p.Attribute("ID"));
                    if ((bool?)p.Attribute("Key") ?? false)
                    {
                        cls.KeyProperties.Add((string)p.Attribute("ID"));
                    }
                }
                Classes.Add(cls);
            }
            foreach (XElement r in root.Descendants("RelationshipType"))
            {
                ManagementPackRelationship rel = new ManagementPackRelationship();
                rel.Name = (string)r.Attribute("ID");
                rel.BaseName = Unalias((string)r.Attribute("Base"));
                rel.SourceName = Unalias((string)r.Element("Source").Attribute("Type") ?? r.Element("Source").Value);
                rel.TargetName = Unalias((string)r.Element("Target").Attribute("Type") ?? r.Element("Target").Value);
                rel.PackName = Name;
                Relationships.Add(rel);
            }
        }

        public string Name { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// "Alias!Name" refers to an element of a referenced pack; only the name is kept.
        /// </summary>
        private static string Unalias(string name)
        {
            if (name == null)
            {
                return null;
            }
            int i = name.IndexOf('!');
            return (i >= 0 ? name.Substring(i + 1) : name).Trim();
        }
    }

    public class ManagementPackClass
    {
        internal string BaseName;
        internal bool Hosted;
        internal bool Abstract;
        internal string PackName;
        internal List<string> DeclaredProperties = new List<string>();
        internal List<string> KeyProperties = new List<string>();
        internal ManagementPackClass BaseClass;
        internal ManagementPackClass HostClass;

        public string Name { get; internal set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// This class followed by its base classes, nearest first.
        /// </summary>
        internal IEnumerable<ManagementPackClass> WithBases()
        {
            for (ManagementPackClass c = this; c != null; c = c.BaseClass)
            {
                yield return c;
            }
        }

        /// <summary>
        /// The classes whose properties an object of this class holds: the class and its bases,
        /// then its hosting class and that class's bases, up the hosting chain.
        /// </summary>
        internal IEnumerable<ManagementPackClass> OwnerClasses()
        {
            for (ManagementPackClass c = this; c != null; c = c.HostClass)
            {
                foreach (ManagementPackClass b in c.WithBases())
                {
                    yield return b;
                }
            }
        }

        internal bool IsA(ManagementPackClass other)
        {
            return WithBases().Any(c => c.Name == other.Name);
        }

        /// <summary>
        /// The class that declares the property, searching this class and its bases.
        /// </summary>
        internal ManagementPackClass PropertyOwner(string property)
        {
            ManagementPackClass owner = WithBases().FirstOrDefault(c => c.DeclaredProperties.Contains(property));
            if (owner == null)
            {
                throw new Common.ObjectNotFoundException("Property '" + property + "' is not defined on class '" + Name + "' or its base classes");
            }
            return owner;
        }
    }

    public class ManagementPackRelationship
    {
        internal string BaseName;
        internal string SourceName;
        internal string TargetName;
        internal string PackName;
        internal ManagementPackRelationship BaseRelationship;

        public string Name { get; internal set; }

        public override string ToString()
        {
            return Name;
        }

        internal bool IsHosting()
        {
            for (ManagementPackRelationship r = this; r != null; r = r.BaseRelationship)
            {
                if (r.Name == "System.Hosting")
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Criteria of the form Name='value' (spaces allowed around '='; '' stands for a quote).
    /// </summary>
    public abstract class NameCriteria
    {
        /// <summary>
        /// The whole criteria string must be a single exact Name='value' test in this stub, while
        /// the SDK accepts longer expressions on other properties and with other operators.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^\s*Name\s*=\s*'((?:[^']|'')*)'\s*$");

        protected NameCriteria(string criteria)
        {
            Match m = Pattern.Match(criteria ?? "");
            if (!m.Success)
            {
                throw new InvalidCriteriaException("Invalid criteria: " + criteria);
            }
            Value = m.Groups[1].Value.Replace("''", "'");
        }

        internal string Value { get; private set; }
    }

    public class ManagementPackClassCriteria : NameCriteria
    {
        public ManagementPackClassCriteria(string criteria) : base(criteria)
        {
        }
    }

    public class ManagementPackRelationshipCriteria : NameCriteria
    {
        public ManagementPackRelationshipCriteria(string criteria) : base(criteria)
        {
        }
    }

    public class ManagementPackCriteria : NameCriteria
    {
        public ManagementPackCriteria(string criteria) : base(criteria)
        {
        }
    }

    public class InvalidCriteriaException : Exception
    {
        public InvalidCriteriaException(string message) : base(message)
        {
        }
    }
}
