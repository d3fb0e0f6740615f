/*
 * Keeps an application config in an XML file that is encrypted on disk. Load decrypts the file
 * into an IConfig, and Save writes that config back through the encryptor. Save and
 * CheckForUpdates follow one pattern: copy the current file bytes into memory, read the decrypted
 * XML from that copy while the file is truncated and rewritten, and on any failure write the copy
 * back and rethrow. The constructor creates the encryptor and decryptor once, and every later
 * stream reuses them. Observers added through AddObserver hear of each Load and Save, and Config
 * stays null until Load has run.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador
{
    public sealed class ConfigManager : IConfigEventPublisher
    {
        /// <summary>
        /// Backing delegate for ConfigChanged, which is null while nobody is subscribed.
        /// </summary>
        ConfigEventHandler m_configChanged;
        IConfig m_config;
        string m_configPath;
        ConfigUpdater m_updater;
        ICryptoProvider m_cryptoProvider;
        ICryptoTransform m_encryptor;
        ICryptoTransform m_decryptor;

        IDeserializer<XmlTextReader, IConfig> m_configDeserializer = new ConfigDeserializer();
        ConfigSerializer m_configSerializer = new ConfigSerializer();

        public event ConfigEventHandler ConfigChanged
        {
            // Synchronized locks the instance, so two threads subscribing at once cannot overwrite
            // each other's combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_configChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_configChanged -= value;
            }
        }

        public IConfig Config
        {
            get
            {
                return m_config;
            }
        }

        public ConfigManager(string configPath, ConfigUpdater updater, ICryptoProvider cryptoProvider)
        {
            m_configPath = configPath;
            m_cryptoProvider = cryptoProvider;
            m_updater = updater;
            // Both transforms come from the provider here and are shared by all later reads and
            // writes.
            m_encryptor = m_cryptoProvider.CreateEncryptor();
            m_decryptor = m_cryptoProvider.CreateDecryptor();
        }

        public void AddObserver(IConfigObserver observer)
        {
            ConfigChanged += new ConfigEventHandler(observer.ConfigChanged);
        }

        public void RemoveObserver(IConfigObserver observer)
        {
            // Removal works with a fresh delegate because delegates compare equal when they have
            // the same target and method.
            ConfigChanged -= new ConfigEventHandler(observer.ConfigChanged);
        }

        private void OnConfigChanged(ConfigEventArgs e)
        {
            // The check is needed because invoking the field with no subscribers would throw
            // NullReferenceException.
            if (m_configChanged != null)
            {
                m_configChanged(this, e);
            }
        }

        public void Load()
        {
            FileStream fileStreamReader = GetFileStreamReader();
            CryptoStream cryptoStreamReader = GetDecryptorStream(fileStreamReader);

            using (XmlTextReader xmlTextReader = new XmlTextReader(cryptoStreamReader))
            {
                // With no resolver the reader fetches no external DTDs or entities named in the
                // file.
                xmlTextReader.XmlResolver = null;
                m_config = m_configDeserializer.Deserialize(xmlTextReader);
            }

            cryptoStreamReader.Close();
            fileStreamReader.Close();
            // Observers are told only after the streams are closed and m_config holds the new
            // value.
            OnConfigChanged(new ConfigEventArgs(m_config, ConfigEventType.Load));
        }

        public void CheckForUpdates()
        {
            FileStream fileStreamReader = GetFileStreamReader();
            // The snapshot holds the encrypted bytes as they were, serving both as the source of
            // the old XML and as the copy Rollback restores.
            MemoryStream memoryStream = StreamUtility.CopyToMemoryStream(fileStreamReader);
            // Closed before the writer opens the same file, which a shared-read handle refuses.
            fileStreamReader.Close();

            // Rewound so decryption starts at the first byte of the snapshot whatever position the
            // copy left.
            memoryStream.Seek(0, SeekOrigin.Begin);
            CryptoStream cryptoStreamReader = GetDecryptorStream(memoryStream);

            XmlTextReader xmlTextReader = new XmlTextReader(cryptoStreamReader);
            xmlTextReader.XmlResolver = null;
            XmlTextWriter xmlTextWriter = GetConfigXmlTextWriter();

            try
            {
                // The updater reads the old config and writes the updated one; Config is not
                // reloaded and no ConfigChanged event is raised here.
                m_updater.Update(xmlTextReader, xmlTextWriter);
                // Closing the writer closes the CryptoStream beneath it, which writes the final
                // encrypted block; without it the file would end short.
                xmlTextWriter.Close();
            }
            catch (Exception ex)
            {
                // Closing here releases the writer's handle before Rollback reopens the same file
                // for writing.
                xmlTextWriter.Close();
                Rollback(memoryStream);
                throw ex;
            }
            finally
            {
                cryptoStreamReader.Close();
                fileStreamReader.Close();
                memoryStream.Close();
            }
        }

        private CryptoStream GetDecryptorStream(Stream stream)
        {
            // Read mode pulls ciphertext from the given stream and yields plaintext to the XML
            // reader.
            return new CryptoStream(stream, m_decryptor, CryptoStreamMode.Read);
        }

        private FileStream GetFileStreamReader()
        {
            // FileShare.Read lets others read but refuses any writer while this handle is open.
            return new FileStream(m_configPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private void Rollback(MemoryStream memoryStream)
        {
            // Rewound because the decrypting reader has already consumed part or all of the
            // snapshot.
            memoryStream.Seek(0, SeekOrigin.Begin);
            FileStream configFileStream = new FileStream(m_configPath, FileMode.Open, FileAccess.Write, FileShare.Write);
            StreamUtility.ReadWriteStream(memoryStream, configFileStream);
            configFileStream.Close();
        }

        private XmlTextWriter GetConfigXmlTextWriter()
        {
            FileStream fileStreamWriter = new FileStream(m_configPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // Truncating first means a new config shorter than the old one leaves no tail of stale
            // ciphertext behind.
            fileStreamWriter.SetLength(0);
            CryptoStream cryptoStreamWriter = new CryptoStream(fileStreamWriter, m_encryptor, CryptoStreamMode.Write);
            return new XmlTextWriter(cryptoStreamWriter, Encoding.UTF8);
        }

        public void Encrypt(string unencryptedPath, string encryptedPath)
        {
            // FileMode.Create replaces any existing file at encryptedPath.
            FileStream fileStreamWriter = new FileStream(encryptedPath, FileMode.Create);
            Stream cryptoStreamWriter = new CryptoStream(fileStreamWriter, m_encryptor, CryptoStreamMode.Write);
            XmlTextWriter xmlTextWriter = new XmlTextWriter(cryptoStreamWriter, null);

            try
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(unencryptedPath))
                {
                    xmlTextReader.XmlResolver = null;
                    // The first Read places the reader on the first node, which may be the XML
                    // declaration.
                    xmlTextReader.Read();
                    // WriteNode leaves the reader on the node after the one it copied, so no Read
                    // comes between two calls.
                    while (!xmlTextReader.EOF)
                    {
                        // Passing true also copies default attributes, so the encrypted copy keeps
                        // values the source's DTD would supply.
                        xmlTextWriter.WriteNode(xmlTextReader, true);
                    }

                    xmlTextWriter.Close();
                }
            }
            catch (Exception ex)
            {
                xmlTextWriter.Close();
                throw ex;
            }
            finally
            {
                cryptoStreamWriter.Close();
                fileStreamWriter.Close();
            }
        }

        public void Save()
        {
            FileStream fileStreamReader = GetFileStreamReader();
            MemoryStream memoryStream = StreamUtility.CopyToMemoryStream(fileStreamReader);
            // Closed before the writer opens the same file, which a shared-read handle refuses.
            fileStreamReader.Close();

            memoryStream.Seek(0, SeekOrigin.Begin);
            CryptoStream cryptoStreamReader = GetDecryptorStream(memoryStream);
            XmlTextReader xmlTextReader = new XmlTextReader(cryptoStreamReader);
            xmlTextReader.XmlResolver = null;
            XmlTextWriter xmlTextWriter = GetConfigXmlTextWriter();

            try
            {
                // The serializer is given the decrypted old XML alongside m_config and writes its
                // output through the encrypting writer.
                m_configSerializer.Serialize(m_config, xmlTextReader, xmlTextWriter);
                xmlTextWriter.Close();
            }
            catch (Exception ex)
            {
                xmlTextWriter.Close();
                Rollback(memoryStream);
                throw ex;
            }
            finally
            {
                cryptoStreamReader.Close();
                fileStreamReader.Close();
                memoryStream.Close();
            }

            // Raised only when the write succeeded, since a failure rethrows before reaching here.
            OnConfigChanged(new ConfigEventArgs(m_config, ConfigEventType.Save));
        }
    }
}
