/*
 * Upgrades an XML settings document by applying patch files listed in an index. Update loads the
 * document and reads the version attribute of its root. The index then yields the patch files that
 * are newer than that version and compatible with the running application. Each file's entries
 * update, delete or add content at their XPath matches, and the root version is stamped after each
 * file. The two subclasses only decide where the index and patch files are read from: a directory
 * or a base URL.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Evvador
{
	public abstract class ConfigUpdater
	{
        protected VersionInfo m_appVersion;
        /// <summary>
        /// Version of the settings being updated, set from the root attribute and used by
        /// GetFileList. Without the attribute it keeps its earlier value, which is 0 on a new
        /// instance.
        /// </summary>
        protected int m_configVersion;

        #region Constructor

        public ConfigUpdater(VersionInfo appVersion)
        {
            m_appVersion = appVersion;
        }

        #endregion

        #region Update

        public void Update(XmlTextReader reader, XmlTextWriter writer)
        {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.Read();

            XmlDocument myDoc = new XmlDocument();
            myDoc.Load(reader);

            XmlNode rootVerAttr = myDoc.SelectSingleNode("/configuration/@version");
            if (rootVerAttr != null)
            {
                // Int32.Parse throws FormatException if the attribute is not a whole number.
                m_configVersion = Int32.Parse(rootVerAttr.Value);
            }

            // The index is read once the settings' version is known, so only newer patches are
            // listed.
            IList<ConfigUpdateFile> updateFiles;
            using (XmlTextReader indexReader = this.GetConfigIndexReader())
            {
                updateFiles = this.GetFileList(indexReader);
            }

            // Files are applied in the order the index lists them, not sorted by num.
            foreach (ConfigUpdateFile updateFile in updateFiles)
            {
                //update for each file in the collection
                IList<ConfigUpdateEntry> updateEntries;
                using (XmlTextReader entryReader = this.GetConfigEntryReader(updateFile.Filename))
                {
                    updateEntries = this.GetEntryList(entryReader);
                }

                foreach (ConfigUpdateEntry entry in updateEntries)
                {
                    XmlNodeList nodeList = myDoc.SelectNodes(entry.XPath);
                    if (nodeList == null)
                        continue;
                    // Update sets the value of each match, which suits attribute and text nodes.
                    // Delete detaches each match from its parent. Add parses the value as XML and
                    // appends it inside each match.
                    foreach (XmlNode node in nodeList)
                    {
                        if (entry.Type == ConfigUpdateType.Update)
                        {
                            node.Value = entry.Value;
                        }
                        else if (entry.Type == ConfigUpdateType.Delete)
                        {
                            node.ParentNode.RemoveChild(node);
                        }
                        else if (entry.Type == ConfigUpdateType.Add)
                        {
                            node.InnerXml += entry.Value;
                        }
                    }
                }

                // After each file the root version becomes that file's num, so the output records
                // the last patch applied. A root without a version attribute gets one.
                if (rootVerAttr == null)
                    rootVerAttr = myDoc.DocumentElement.Attributes.Append(myDoc.CreateAttribute("version"));
                rootVerAttr.Value = updateFile.ConfigVersion.ToString();
            }
            // Whitespace from the source was dropped on reading, so the output layout comes from
            // the writer alone.
            writer.Formatting = Formatting.Indented;
            myDoc.WriteTo(writer);            
        }

        #endregion

        /// <summary>
        /// Keeps index entries whose num is above the current settings version and whose compatible
        /// application version is not newer than the running one. Example: with settings at 3 and
        /// entries num 2, 4 and 5, where 5 needs a newer application, only 4 is kept. Each version
        /// element needs compatible, num and file attributes.
        /// </summary>
        private IList<ConfigUpdateFile> GetFileList(XmlTextReader reader)
        {
            IList<ConfigUpdateFile> updateFiles = new List<ConfigUpdateFile>();

            // Without a resolver, DTDs and other external references in the file are not fetched.
            reader.XmlResolver = null;
            reader.Read();

            XmlDocument myDoc = new XmlDocument();
            myDoc.Load(reader);

            // number() compares numerically, so num 10 ranks above 9 rather than being compared as
            // text.
            string xpath = string.Format("/updates/version[number(@num) > {0}]", m_configVersion);
            XmlNodeList nodeList = myDoc.SelectNodes(xpath);
            VersionInfo compatibleVersion;
            ConfigUpdateFile updateFile;
            foreach (XmlNode node in nodeList)
            {
                compatibleVersion = VersionInfo.FromString(node.SelectSingleNode("@compatible").Value);
                if (compatibleVersion > m_appVersion)
                    continue;

                updateFile = new ConfigUpdateFile();
                updateFile.AppVersion = compatibleVersion;
                updateFile.ConfigVersion = Int32.Parse(node.SelectSingleNode("@num").Value);
                updateFile.Filename = node.SelectSingleNode("@file").Value;
                updateFiles.Add(updateFile);
            }
            return updateFiles;
        }

        /// <summary>
        /// Each /updates/add element becomes one entry, in document order. Its type comes from the
        /// type attribute, its XPath from the xpath child and its value from the value child.
        /// </summary>
        private IList<ConfigUpdateEntry> GetEntryList(XmlTextReader reader)
        {
            IList<ConfigUpdateEntry> updateEntries = new List<ConfigUpdateEntry>();

            reader.XmlResolver = null;
            reader.Read();

            XmlDocument myDoc = new XmlDocument();
            myDoc.Load(reader);

            XmlNodeList nodeList = myDoc.SelectNodes("/updates/add");
            ConfigUpdateEntry updateEntry;
            foreach (XmlNode node in nodeList)
            {
                updateEntry = new ConfigUpdateEntry();

                // Matching ignores case, so Update and UPDATE both count; any other word leaves
                // Type at its default.
                switch (node.SelectSingleNode("@type").Value.ToLower())
                {
                    case "update":
                        updateEntry.Type = ConfigUpdateType.Update;
                        break;
                    case "delete":
                        updateEntry.Type = ConfigUpdateType.Delete;
                        break;
                    case "add":
                        updateEntry.Type = ConfigUpdateType.Add;
                        break;
                }
                updateEntry.XPath = node.SelectSingleNode("xpath").InnerText;
                // InnerXml keeps markup for adds. For updates, entity text such as &amp; is
                // assigned literally.
                updateEntry.Value = node.SelectSingleNode("value").InnerXml;
                updateEntries.Add(updateEntry);
            }

            return updateEntries;
        }

        protected abstract XmlTextReader GetConfigIndexReader();
        protected abstract XmlTextReader GetConfigEntryReader(string filename);
	}

    public class ConfigIOUpdater : ConfigUpdater
    {
        private string m_directoryPath;

        public ConfigIOUpdater(VersionInfo appVersion, string directoryPath) : base(appVersion)
        {
            m_directoryPath = directoryPath;
        }

        /// <summary>
        /// index.xml and the patch file names are resolved inside the directory given to the
        /// constructor.
        /// </summary>
        protected override XmlTextReader GetConfigIndexReader()
        {
            return new XmlTextReader(Path.Combine(m_directoryPath, "index.xml"));
        }

        protected override XmlTextReader GetConfigEntryReader(string filename)
        {
            return new XmlTextReader(Path.Combine(m_directoryPath, filename));
        }
    }

    public class ConfigHttpUpdater : ConfigUpdater
    {
        private string m_url;

        public ConfigHttpUpdater(VersionInfo appVersion, string url) : base(appVersion)
        {
            m_url = url;
        }

        /// <summary>
        /// Names are appended without a separator, so the base URL must end with a slash.
        /// </summary>
        protected override XmlTextReader GetConfigIndexReader()
        {
            return new XmlTextReader(m_url + "index.xml");
        }

        protected override XmlTextReader GetConfigEntryReader(string filename)
        {
            return new XmlTextReader(m_url + filename);
        }
    }
}
