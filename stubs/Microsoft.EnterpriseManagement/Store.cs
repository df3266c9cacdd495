// Stand-in for the Operations Manager database: one management group per server name, kept in a
// folder on disk so that every process (services, installer, cmdlets, data provider) sees the same
// packs, objects and connectors. The root folder is the setting SCOM_STANDIN_DIR (default
// ~/.local/share/scom-standin). Each object and connector is one XML file, written through a
// temporary file and a rename, so commits from two processes never lose each other's objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement
{
    internal class ObjectRecord
    {
        public Guid Id;
        public string ClassName;
        public DateTime LastModified;
        public HealthState Health;
        /// <summary>
        /// Property values keyed by "owning class/property".
        /// </summary>
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public List<XElement> Events = new List<XElement>();

        public ObjectRecord Copy()
        {
            ObjectRecord r = (ObjectRecord)MemberwiseClone();
            r.Values = new Dictionary<string, string>(Values);
            r.Events = new List<XElement>(Events);
            return r;
        }
    }

    internal class Store
    {
        private static readonly Dictionary<string, Store> stores = new Dictionary<string, Store>();

        private readonly object thisLock = new object();
        private readonly string packsDir;
        private readonly string objectsDir;
        private readonly string connectorsDir;
        private string typesSignature;
        private Dictionary<string, ManagementPackClass> classes;
        private Dictionary<string, ManagementPackRelationship> relationships;
        private List<ManagementPack> packs;
        private readonly Dictionary<string, Tuple<DateTime, long, ObjectRecord>> objectCache = new Dictionary<string, Tuple<DateTime, long, ObjectRecord>>();

        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SCOM_STANDIN_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "scom-standin");
                }
                return dir;
            }
        }

        public static Store Open(string serverName)
        {
            string folder = Path.Combine(Root, serverName.Trim().ToLowerInvariant());
            lock (stores)
            {
                Store store;
                if (!stores.TryGetValue(folder, out store))
                {
                    store = new Store(folder);
                    stores[folder] = store;
                }
                return store;
            }
        }

        private Store(string folder)
        {
            packsDir = Path.Combine(folder, "packs");
            objectsDir = Path.Combine(folder, "objects");
            connectorsDir = Path.Combine(folder, "connectors");
            Directory.CreateDirectory(packsDir);
            Directory.CreateDirectory(objectsDir);
            Directory.CreateDirectory(connectorsDir);
        }

        #region Types
        /// <summary>
        /// Rebuilds the class model when the set of imported packs changed on disk. The built-in
        /// library pack comes first, then every imported pack.
        /// </summary>
        private void LoadTypes()
        {
            string[] files = Directory.GetFiles(packsDir, "*.xml").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string signature = string.Join("|", files.Select(f => f + "@" + File.GetLastWriteTimeUtc(f).Ticks));
            if (signature == typesSignature)
            {
                return;
            }
            List<ManagementPack> all = new List<ManagementPack>();
            using (Stream s = typeof(Store).Assembly.GetManifestResourceStream("Library.xml"))
            {
                all.Add(new ManagementPack(XDocument.Load(s)));
            }
            foreach (string f in files)
            {
                all.Add(new ManagementPack(f));
            }
            Dictionary<string, ManagementPackClass> cls = new Dictionary<string, ManagementPackClass>();
            Dictionary<string, ManagementPackRelationship> rels = new Dictionary<string, ManagementPackRelationship>();
            foreach (ManagementPack mp in all)
            {
                mp.Classes.ForEach(c => cls[c.Name] = c);
                mp.Relationships.ForEach(r => rels[r.Name] = r);
            }
            foreach (ManagementPackRelationship r in rels.Values)
            {
                r.BaseRelationship = r.BaseName == null ? null : rels.TryGetValue(r.BaseName, out ManagementPackRelationship b) ? b : null;
            }
            foreach (ManagementPackClass c in cls.Values)
            {
                c.BaseClass = c.BaseName == null ? null : cls.TryGetValue(c.BaseName, out ManagementPackClass b) ? b : null;
            }
            // A hosted class is hosted by the source of the hosting relationship that targets it
            // or, failing that, by the host of its nearest base class that has one.
            foreach (ManagementPackClass c in cls.Values)
            {
                foreach (ManagementPackClass b in c.WithBases())
                {
                    ManagementPackRelationship hosting = rels.Values.FirstOrDefault(r => r.TargetName == b.Name && r.IsHosting());
                    if (hosting != null && cls.ContainsKey(hosting.SourceName))
                    {
                        c.HostClass = cls[hosting.SourceName];
                        break;
                    }
                }
            }
            classes = cls;
            relationships = rels;
            packs = all.Skip(1).ToList();
            typesSignature = signature;
        }

        public ManagementPackClass FindClass(string name)
        {
            lock (thisLock)
            {
                LoadTypes();
                ManagementPackClass c;
                return classes.TryGetValue(name, out c) ? c : null;
            }
        }

        public ManagementPackRelationship FindRelationship(string name)
        {
            lock (thisLock)
            {
                LoadTypes();
                ManagementPackRelationship r;
                return relationships.TryGetValue(name, out r) ? r : null;
            }
        }

        public ManagementPack FindPack(string name)
        {
            lock (thisLock)
            {
                LoadTypes();
                return packs.FirstOrDefault(p => p.Name == name);
            }
        }

        /// <summary>
        /// Importing a pack with the ID of one already imported replaces it.
        /// </summary>
        public void ImportPack(ManagementPack mp)
        {
            lock (thisLock)
            {
                string path = Path.Combine(packsDir, mp.Name + ".xml");
                string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                mp.Document.Save(temp);
                Replace(temp, path);
            }
        }

        /// <summary>
        /// Removes the pack, its classes and every object of those classes.
        /// </summary>
        public void UninstallPack(ManagementPack mp)
        {
            lock (thisLock)
            {
                LoadTypes();
                HashSet<string> packClasses = new HashSet<string>(classes.Values.Where(c => c.PackName == mp.Name).Select(c => c.Name));
                foreach (ObjectRecord r in ReadObjects().Where(o => packClasses.Contains(o.ClassName)))
                {
                    DeleteObject(r.Id);
                }
                string path = Path.Combine(packsDir, mp.Name + ".xml");
                if (!File.Exists(path))
                {
                    throw new Common.ObjectNotFoundException("Management pack '" + mp.Name + "' is not imported");
                }
                File.Delete(path);
            }
        }
        #endregion

        #region Objects
        public List<ObjectRecord> ReadObjects()
        {
            lock (thisLock)
            {
                List<ObjectRecord> list = new List<ObjectRecord>();
                HashSet<string> seen = new HashSet<string>();
                foreach (string f in Directory.GetFiles(objectsDir, "*.xml"))
                {
                    ObjectRecord r = ReadObjectFile(f);
                    if (r != null)
                    {
                        seen.Add(f);
                        list.Add(r.Copy());
                    }
                }
                foreach (string gone in objectCache.Keys.Where(k => !seen.Contains(k)).ToList())
                {
                    objectCache.Remove(gone);
                }
                return list;
            }
        }

        public ObjectRecord ReadObject(Guid id)
        {
            lock (thisLock)
            {
                ObjectRecord r = ReadObjectFile(Path.Combine(objectsDir, id.ToString() + ".xml"));
                return r == null ? null : r.Copy();
            }
        }

        private ObjectRecord ReadObjectFile(string path)
        {
            FileInfo fi = new FileInfo(path);
            if (!fi.Exists)
            {
                return null;
            }
            Tuple<DateTime, long, ObjectRecord> cached;
            if (objectCache.TryGetValue(path, out cached) && cached.Item1 == fi.LastWriteTimeUtc && cached.Item2 == fi.Length)
            {
                return cached.Item3;
            }
            XElement x;
            try
            {
                x = XElement.Load(path);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            ObjectRecord r = new ObjectRecord();
            r.Id = new Guid((string)x.Attribute("Id"));
            r.ClassName = (string)x.Attribute("Class");
            r.LastModified = new DateTime((long)x.Attribute("LastModified"), DateTimeKind.Utc);
            r.Health = (HealthState)Enum.Parse(typeof(HealthState), (string)x.Attribute("HealthState"));
            foreach (XElement v in x.Elements("Value"))
            {
                r.Values[(string)v.Attribute("Key")] = v.Value;
            }
            r.Events.AddRange(x.Elements("Event"));
            objectCache[path] = Tuple.Create(fi.LastWriteTimeUtc, fi.Length, r);
            return r;
        }

        public void WriteObject(ObjectRecord r)
        {
            lock (thisLock)
            {
                XElement x = new XElement("Object",
                    new XAttribute("Id", r.Id),
                    new XAttribute("Class", r.ClassName),
                    new XAttribute("LastModified", r.LastModified.Ticks),
                    new XAttribute("HealthState", r.Health),
                    r.Values.Select(v => new XElement("Value", new XAttribute("Key", v.Key), v.Value)),
                    r.Events);
                string path = Path.Combine(objectsDir, r.Id.ToString() + ".xml");
                string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                x.Save(temp);
                Replace(temp, path);
            }
        }

        public void DeleteObject(Guid id)
        {
            lock (thisLock)
            {
                File.Delete(Path.Combine(objectsDir, id.ToString() + ".xml"));
            }
        }
        #endregion

        #region Connectors
        public XElement ReadConnector(Guid id)
        {
            string path = Path.Combine(connectorsDir, id.ToString() + ".xml");
            return File.Exists(path) ? XElement.Load(path) : null;
        }

        public void WriteConnector(XElement connector)
        {
            lock (thisLock)
            {
                string path = Path.Combine(connectorsDir, (string)connector.Attribute("Id") + ".xml");
                string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                connector.Save(temp);
                Replace(temp, path);
            }
        }

        public void DeleteConnector(Guid id)
        {
            File.Delete(Path.Combine(connectorsDir, id.ToString() + ".xml"));
        }
        #endregion

        /// <summary>
        /// Moves temp over path in one rename, so a reader sees either the old or the new file.
        /// </summary>
        private static void Replace(string temp, string path)
        {
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
