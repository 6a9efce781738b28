/*
 * Serves variables from an XML settings file of name/value globals, deserialized into
 * LocalSettingsXml. The constructor loads the file if it exists, or starts empty with a warning,
 * and then logs every setting. Reload rereads the file, and Save overwrites it with the in-memory
 * list. Lookups match names exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ComputerGuard.Common.Logging;

namespace ComputerGuard.Common.Variables
{
    public class VariableProviderOnXmlFile : IVariableProvider
    {
        private string filePath;
        private LocalSettingsXml xml;

        public VariableProviderOnXmlFile(string filePath)
        {
            this.filePath = filePath;

            // Logger resolves ILogger from the shared container on every access, so an ILogger
            // must be registered before this constructor runs.
            Logger.Debug("Loading local settings from: " + filePath);
            if (!File.Exists(filePath))
            {
                this.xml = new LocalSettingsXml();
                Logger.Warn("Local settings was not found");
            }
            else
            {
                Reload();
                Logger.Debug("LocalSettings was loaded from file. Setting count: " + this.xml.Globals.Count);
            }
            LogAllGlobals();
        }

        public void Save()
        {
            // FileMode.Create truncates the existing file before the list is written.
            using (FileStream fs = File.Open(this.filePath, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer xs = new XmlSerializer(typeof(LocalSettingsXml));
                xs.Serialize(fs, this.xml);
            }
        }

        public ILogger Logger
        {
            get { return DIContainer.Instance.Resolve<ILogger>(); }
        }

        public void Reload()
        {
            // FileShare.None makes the open fail while another handle has the file. DTD processing
            // is prohibited and no resolver is set, so no external entities are fetched.
            using (FileStream fs = File.Open(this.filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer xs = new XmlSerializer(typeof(LocalSettingsXml));
                // Replaces the whole in-memory list; an exception thrown before this point leaves
                // the previous list in place.
                xml = (LocalSettingsXml)xs.Deserialize(reader);
            }
        }

        public VariablePair FindVariable(string globalName)
        {
            // SingleOrDefault returns null when no name matches and throws when two globals share
            // a name. The comparison is ordinal and case-sensitive, and values are always strings.
            return (from g in xml.Globals
                    where g.Name == globalName
                    select new VariablePair()
                    {
                        Name = g.Name,
                        Value = g.Value,
                    }).SingleOrDefault();
        }

        public void LogAllGlobals()
        {
            Logger.Debug("LocalSettings"); 
            foreach (var g in this.xml.Globals)
            {
                Logger.Debug("    " + g.Name + " = " + g.Value);
            }
        }

    }

    [XmlType("Settings")]
    public class LocalSettingsXml
    {
        public LocalSettingsXml()
        {
            // Starts with an empty list, so a new instance never has a null Globals.
            Globals = new List<LocalSettingsGlobalXml>();
        }

        public List<LocalSettingsGlobalXml> Globals { get; set; }
    }

    [XmlType("Global")]
    public class LocalSettingsGlobalXml
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
