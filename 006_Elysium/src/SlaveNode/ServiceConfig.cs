/*
 * Reads and writes an XML file that describes processing nodes, one ServiceGroup element per
 * SlaveNode. LoadServiceConfigXml reads the worker-wide attributes of WorkerConfiguration, then
 * hands each ServiceGroup element to LoadServiceGroup. LoadServiceGroup wraps the element in the
 * private ServiceGroup reader, whose properties run XPath queries against the node on every
 * access. Writing goes the other way: WriteXml clears the shared xmlDoc, builds the root and
 * Property block, then appends one ServiceGroup element per node through the Create* helpers. The
 * Item and Service readers parse the same cad_info keys and values that CreateLocalData and
 * CreateService write, so the read and write formats must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using System.Security.Cryptography;

using Elysium.JalsatoRemoteWindowsService;

namespace Elysium.SlaveNode
{
    /// <summary>
    /// Keeps the node list and the worker-wide settings between a load and a write. The
    /// AsfalisConfigSetting given to the public constructor is needed for writing, because it
    /// supplies the version attributes and the CAD labels.
    /// </summary>
    public class ServiceConfig
    {
        /// <summary>
        /// The default license server port number.
        /// </summary>
        static readonly int DefaultLicenseServerPortNumber = 5093;

        /// <summary>
        /// The default service group id.
        /// </summary>
        public static readonly string DefaultServiceGroupId = ProductInfo.ProductFamilyName();

        /// <summary>
        /// The default listen port number.
        /// </summary>
        public static readonly int DefaultListenPort = 59859;

        /// <summary>
        /// Default protocol version.
        /// </summary>
        internal const int DefaultProtocolVersion = 0;

        /// <summary>
        /// The file name.
        /// </summary>
        public static readonly string XmlFileName = "ServiceConfig.xml";

        #region Define the names of the tags and attributes in the XML files.
        /// <summary>
        /// Element names used both to build XPath queries when reading and to create elements when
        /// writing, so one change here moves both sides at once.
        /// </summary>
        private class TagName
        {
            internal static readonly string ConfigInfo = "ConfigInfo";
            internal static readonly string ServiceGroupList = "ServiceGroupList";
            internal static readonly string ServiceGroup = "ServiceGroup";
            internal static readonly string ServiceList = "ServiceList";
            internal static readonly string Service = "Service";
            internal static readonly string LocalData = "LocalData";
            internal static readonly string Item = "Item";
            internal static readonly string ServiceModifier = "ServiceModifier";
            internal static readonly string Property = "Property";
            internal static readonly string Version = "Version";
            internal static readonly string WorkerConfiguration = "WorkerConfiguration";
        }
        /// <summary>
        /// Attribute names shared by the readers and writers. Most of them sit on
        /// WorkerConfiguration, ServiceGroup, Service or Item elements.
        /// </summary>
        private class AttributeName
        {
            internal static readonly string Id = "id";
            internal static readonly string ListenPort = "listen_port";
            internal static readonly string Label = "label";
            internal static readonly string Guid = "guid";
            internal static readonly string Value = "value";
            internal static readonly string Type = "type";
            internal static readonly string Key = "key";
            internal static readonly string Version = "version";
            internal static readonly string BuildVersion = "build_version";
            internal static readonly string ServiceType = "service_type";
            internal static readonly string Enabled = "enabled";
            internal static readonly string QueueHostname = "queue_hostname";
            internal static readonly string WorkerProtocolVersion = "worker_protocol_version";
            internal static readonly string MappedDrive = "mapped_drive";
            internal static readonly string MappedDriveUnc = "mapped_drive_unc";
            internal static readonly string MappedUsername = "mapped_username";
            internal static readonly string MappedUserPassword = "mapped_user_password";            
            internal static readonly string ElySecServer = "ely_sec_server";
            internal static readonly string ElySecPort = "ely_sec_port";
        }
        /// <summary>
        /// Stored on WorkerConfiguration next to the encrypted password. ReadDriveMountSettingFrom
        /// needs both of these before it builds an AesPassword.
        /// </summary>
        private class AttributePasswordName
        {
            internal static readonly string MappedUserPasswordKey = "mapped_user_password_key";
            internal static readonly string MappedUserPasswordIv = "mapped_user_password_iv";
        }
        /// <summary>
        /// Mixes values of the type attribute (string, map, directory and so on) with the fixed
        /// keys of Item elements (Lic_Server, InstallDir and so on). False is compared by exact
        /// string equality, so only the lower-case "false" disables a service.
        /// </summary>
        private class AttributeValue
        {
            internal static readonly string String = "string";
            internal static readonly string EnvironmentVariable = "environment_variable";
            internal static readonly string Integer = "integer";
            internal static readonly string Map = "map";
            internal static readonly string File = "file";
            internal static readonly string Directory = "directory";
            internal static readonly string CadInfo = "cad_info";
            internal static readonly string LicenseServerHostName = "Lic_Server";
            internal static readonly string LicenseServerPortNumber = "Port_num";
            internal static readonly string InstallDir = "InstallDir";
            internal static readonly string CustomDir = "CustomDir";
            internal static readonly string RubyVersion = "RubyVersion";
            internal static readonly string CustomComponent = "CustomComponent";
            internal static readonly string False = "false";
            internal static readonly string AdapterType = "_Adapter_Type";
        }
        #endregion

        #region Define read/write classes for the XML files.
        /// <summary>
        /// Wraps one Item element. A map-typed item also wraps its child Item elements, so a
        /// cad_info map becomes a small tree of key/value pairs.
        /// </summary>
        private class Item
        {
            public string Key { get; private set; }
            public string Value { get; private set; }
            public string Type { get; private set; }
            public List<ServiceConfig.Item> ItemList { get; private set; }

            /// <summary>
            /// Each missing attribute leaves its property null. This is why the key-based
            /// properties below need Key to be set.
            /// </summary>
            public Item(XmlNode nodeItem)
            {
                XmlAttribute attribute;

                attribute = nodeItem.Attributes[AttributeName.Key];
                if (attribute != null)
                {
                    Key = attribute.Value;
                }

                attribute = nodeItem.Attributes[AttributeName.Value];
                if (attribute != null)
                {
                    Value = attribute.Value;
                }

                attribute = nodeItem.Attributes[AttributeName.Type];
                if (attribute != null)
                {
                    Type = attribute.Value;
                }

                // Always non-null, so callers can iterate it without checking; it stays empty for
                // every type other than map.
                ItemList = new List<ServiceConfig.Item>();

                // Children are read only for type "map". SelectNodes with a bare tag name matches
                // only direct child Item elements, not deeper ones.
                if (Type == AttributeValue.Map)
                {
                    foreach (XmlNode nodeSubItem in nodeItem.SelectNodes(TagName.Item))
                    {
                        ItemList.Add(new ServiceConfig.Item(nodeSubItem));
                    }
                }
            } // constructor.

            /// <summary>
            /// Splits Key on '_' and needs more than three parts. For example, "cad_info_abc_v1"
            /// splits into cad, info, abc, v1, which gives "v1". A key of three or fewer parts
            /// yields null. Key must be non-null.
            /// </summary>
            public string CadVersionId
            {
                get
                {
                    var parts = Key.Split(new char[] { '_' });
                    if (parts.Length > 3)
                    {
                        return parts[parts.Length - 1];
                    }
                    else
                    {
                        return null;
                    }
                }
            } // CadVersionId.

            /// <summary>
            /// Returns the part just before the last one, so "cad_info_abc_v1" gives "abc". An id
            /// that itself holds underscores is cut: "cad_info_a_b_v1" gives "b".
            /// </summary>
            public string CadInfoId
            {
                get
                {
                    var parts = Key.Split(new char[] { '_' });
                    if (parts.Length > 3)
                    {
                        return parts[parts.Length - 2];
                    }
                    else
                    {
                        return null;
                    }
                }
            } // CadInfoId.
        } // class Item.

        /// <summary>
        /// Wraps one Service element from the nested ServiceList. Id, Label and Enabled come from
        /// attributes, and the CAD ids come from a cad_info item under the service's own LocalData.
        /// </summary>
        private class Service
        {
            public string Id { get; private set; }
            public string Label { get; private set; }
            public string CadVersionId { get; private set; }
            public string CadInfoId { get; private set; }
            public string ServiceType { get; private set; }
            public bool Enabled { get; private set; }

            public Service(XmlNode nodeService)
            {
                XmlAttribute attribute;

                attribute = nodeService.Attributes[AttributeName.Id];
                if (attribute != null) { Id = attribute.Value; }

                attribute = nodeService.Attributes[AttributeName.Label];
                if (attribute != null) { Label = attribute.Value; }

                // A missing enabled attribute, or any value other than the exact string "false",
                // leaves the service enabled.
                Enabled = true;
                attribute = nodeService.Attributes[AttributeName.Enabled];
                Enabled = !(attribute != null && attribute.Value == AttributeValue.False);

                // Looks for the LocalData item keyed "cad_info" and splits its value, which
                // CreateService writes as cad_info_{cadInfoId}_{versionId}. For "cad_info_abc_v1",
                // CadVersionId is "v1", and CadInfoId is the last part not equal to "v1", which is
                // "abc". If several such items exist, the last one wins. A one-part value has no
                // part that differs, so the predicate form of Last throws
                // InvalidOperationException.
                foreach (XmlNode nodeCadInfo in nodeService.SelectNodes(TagName.LocalData + "/" + TagName.Item))
                {
                    if (nodeCadInfo != null)
                    {
                        ServiceConfig.Item itemCadInfo = new ServiceConfig.Item(nodeCadInfo);

                        if (itemCadInfo.Key == AttributeValue.CadInfo)
                        {
                            string[] val = itemCadInfo.Value.Split(new char[] { '_' });

                            CadVersionId = val.Last();
                            CadInfoId = val.Last(str => str != CadVersionId);
                        }
                    }
                }
            }
        } // class Service.

        /// <summary>
        /// Holds the ServiceGroup node and re-reads it on every property get; nothing is cached.
        /// Some values live in direct LocalData children and others in the nested ServiceGroup
        /// element that CreateElemServiceGroupWithServiceList writes, which is why the XPath paths
        /// differ.
        /// </summary>
        private class ServiceGroup
        {
            public ServiceGroup(XmlNode nodeServiceGroup)
            {
                this.nodeServiceGroup = nodeServiceGroup;
            }

            XmlNode nodeServiceGroup;

            /// <summary>
            /// Example: listen_port="60000" gives 60000. A missing attribute or a value such as
            /// "abc" gives DefaultListenPort.
            /// </summary>
            public int ListenPort
            {
                get
                {
                    XmlAttribute xmlAttr = this.nodeServiceGroup.Attributes[AttributeName.ListenPort];
                    int port = 0;
                    if ((xmlAttr != null) && Int32.TryParse(xmlAttr.Value, out port))
                    {
                        return port;
                    }
                    else
                    {
                        return ServiceConfig.DefaultListenPort;
                    }
                }
            }

            /// <summary>
            /// Never returns null; a missing attribute becomes the empty string.
            /// </summary>
            public string Label
            {
                get
                {
                    XmlAttribute xmlAttr = this.nodeServiceGroup.Attributes[AttributeName.Label];
                    if (xmlAttr != null)
                    {
                        return xmlAttr.Value;
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// With no attribute, or an empty one, every call produces a different random GUID.
            /// LoadServiceGroup reads it only once, so each loaded node keeps one value, which is
            /// written back on the next save.
            /// </summary>
            public string Guid
            {
                get
                {
                    XmlAttribute xmlAttr = this.nodeServiceGroup.Attributes[AttributeName.Guid];
                    if ((xmlAttr != null) && !String.IsNullOrEmpty(xmlAttr.Value))
                    {
                        return xmlAttr.Value;
                    }
                    else
                    {
                        return System.Guid.NewGuid().ToString();
                    }
                }
            }

            /// <summary>
            /// Falls back to DefaultProtocolVersion (0) when the attribute is absent or not
            /// numeric.
            /// </summary>
            public int WorkerProtocolVersion
            {
                get
                {
                    XmlAttribute xmlAttr = this.nodeServiceGroup.Attributes[AttributeName.WorkerProtocolVersion];
                    int workerProtocolVersion;
                    if (xmlAttr != null && Int32.TryParse(xmlAttr.Value, out workerProtocolVersion))
                    {
                        return workerProtocolVersion;
                    }
                    else
                    {
                        return ServiceConfig.DefaultProtocolVersion;
                    }
                }
            }

            /// <summary>
            /// Returns an empty string when the id is missing or empty. On the next write,
            /// CreateElemServiceGroup turns that into DefaultServiceGroupId.
            /// </summary>
            public string Id
            {
                get
                {
                    XmlAttribute xmlAttr = this.nodeServiceGroup.Attributes[AttributeName.Id];
                    if ((xmlAttr != null) && !String.IsNullOrEmpty(xmlAttr.Value))
                    {
                        return xmlAttr.Value;
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// Searches only the direct LocalData of the outer group, unlike the directory
            /// properties below, which look inside the nested ServiceGroup.
            /// </summary>
            public string LicenseServerHostName
            {
                get
                {
                    return this.FindValueByKey(TagName.LocalData + "/" + TagName.Item, AttributeValue.LicenseServerHostName);
                }
            }

            /// <summary>
            /// FindValueByKey returns "" for a missing item, TryParse then fails, and the result is
            /// DefaultLicenseServerPortNumber (5093).
            /// </summary>
            public int LicenseServerPortNumber
            {
                get
                {
                    string licenseServerPortNumber = this.FindValueByKey(TagName.LocalData + "/" + TagName.Item, AttributeValue.LicenseServerPortNumber);

                    int val = 0;
                    if (Int32.TryParse(licenseServerPortNumber, out val))
                    {
                        return val;
                    }
                    else
                    {
                        return ServiceConfig.DefaultLicenseServerPortNumber;
                    }
                }
            }

            /// <summary>
            /// The path starts at the nested ServiceGroup child, where
            /// CreateElemServiceGroupWithServiceList writes the InstallDir directory item.
            /// </summary>
            public string AsfalisInstallDir
            {
                get
                {
                    return this.FindValueByKey(TagName.ServiceGroup + "/" + TagName.LocalData + "/" + TagName.Item, AttributeValue.InstallDir);
                }
            }

            /// <summary>
            /// Same nested path as AsfalisInstallDir; an absent CustomDir item yields an empty
            /// string, not null.
            /// </summary>
            public string CustomDir
            {
                get
                {
                    return this.FindValueByKey(TagName.ServiceGroup + "/" + TagName.LocalData + "/" + TagName.Item, AttributeValue.CustomDir);
                }
            }

            /// <summary>
            /// Read from the nested LocalData in the same way; an absent item gives "".
            /// </summary>
            public string RubyVersion
            {
                get
                {
                    return this.FindValueByKey(TagName.ServiceGroup + "/" + TagName.LocalData + "/" + TagName.Item, AttributeValue.RubyVersion);
                }
            }

            /// <summary>
            /// Selects nested items whose type attribute is exactly "environment_variable". Items
            /// without a key or value attribute, or with an empty one, are skipped. For a duplicate
            /// key, the first item in document order wins. The result is ordered by the default
            /// string comparer.
            /// </summary>
            public SortedDictionary<string, string> EnvironmentVariables
            {
                get
                {
                    var env = new SortedDictionary<string, string>();
                    foreach (XmlNode nodeItem in nodeServiceGroup.SelectNodes(string.Format("{0}[@{1}='{2}']", TagName.ServiceGroup + "/" + TagName.LocalData + "/" + TagName.Item, AttributeName.Type, AttributeValue.EnvironmentVariable)))
                    {
                        var keyAttr = nodeItem.Attributes[AttributeName.Key];
                        if (keyAttr != null)
                        {
                            var valueAttr = nodeItem.Attributes[AttributeName.Value];
                            if (valueAttr != null)
                            {
                                string key = keyAttr.Value;
                                string val = valueAttr.Value;

                                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val) && !env.ContainsKey(key))
                                {
                                    env.Add(key, val);
                                }
                            }
                        }
                    }

                    return env;
                }
            }

            /// <summary>
            /// Builds a new list on each access, in document order, from the nested
            /// ServiceGroup/ServiceList/Service path.
            /// </summary>
            public List<Service> ServiceList
            {
                get
                {
                    List<Service> serviceList = new List<Service>();
                    foreach (XmlNode nodeService in nodeServiceGroup.SelectNodes(TagName.ServiceGroup + "/" + TagName.ServiceList + "/" + TagName.Service))
                    {
                        serviceList.Add(new ServiceConfig.Service(nodeService));
                    }
                    return serviceList;
                }
            } // ServiceList.

            /// <summary>
            /// Reads the direct LocalData items that CreateLocalData writes and keeps those whose
            /// key starts with "cad_info", for example "cad_info_abc_v1". Every item found must
            /// have a key attribute, because StartsWith is called on it.
            /// </summary>
            public List<Item> LocalCadDataItemList
            {
                get
                {
                    var resultItemList = new List<Item>();

                    foreach (XmlNode nodeItem in nodeServiceGroup.SelectNodes(TagName.LocalData + "/" + TagName.Item))
                    {
                        Item item = new Item(nodeItem);

                        if (item.Key.StartsWith(AttributeValue.CadInfo))
                        {
                            resultItemList.Add(item);
                        }
                    }

                    return resultItemList;
                }
            }

            /// <summary>
            /// Finds the value by key.
            /// </summary>
            /// <param name="tagPath">The tag path.</param>
            /// <param name="key">The key.</param>
            /// <returns></returns>
            private string FindValueByKey(string tagPath, string key)
            {
                // Builds an XPath such as "LocalData/Item[@key='Port_num']" and takes the first
                // match. The key is placed inside single quotes as-is, so it must not contain an
                // apostrophe. Never returns null: a missing node or a missing value attribute both
                // give "".
                XmlNode nodeResult = nodeServiceGroup.SelectSingleNode(string.Format("{0}[@{1}='{2}']", tagPath, AttributeName.Key, key));
                if (nodeResult == null)
                {
                    return "";
                }

                XmlAttribute xmlValue = nodeResult.Attributes[AttributeName.Value];
                if (xmlValue != null)
                {
                    return xmlValue.Value;
                }
                else
                {
                    return "";
                }
            }
        } // class ServiceGroup.
        #endregion

        /// <summary>
        /// Used by the writers for Version, BuildVersion and CadInfoList. It stays null in
        /// instances made with the private constructor.
        /// </summary>
        private AsfalisConfigSetting configSetting;

        /// <summary>
        /// Returns the live list itself, so changes a caller makes to it are written by the next
        /// WriteXml.
        /// </summary>
        public List<SlaveNode> SlaveNodeList
        {
            get
            {
                return slaveNodeList;
            }
        }

        /// <summary>
        /// These three are copied verbatim from WorkerConfiguration attributes and stay null when
        /// those attributes are absent. ElySecPort is kept as text and never parsed.
        /// </summary>
        public string QueueHostname { get; set; }
        public string ElySecServer { get; set; }
        public string ElySecPort { get; set; }
        public DriveMountSetting DriveMountSetting { get; set; }

        /// <summary>
        /// Filled in document order by LoadServiceConfigXml and appended to by AddSlaveNode;
        /// WriteXml writes one ServiceGroup per entry.
        /// </summary>
        private List<SlaveNode> slaveNodeList = new List<SlaveNode>();
        /// <summary>
        /// All Create* helpers create their elements from this document, since the DOM lets an
        /// element be appended only within the document that created it. It is reused and cleared
        /// on each WriteXml.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();

        #region Constructor and destructor.
        /// <summary>
        /// Starts with an empty DriveMountSetting, so writing without loading first omits the drive
        /// attributes, provided DriveMountSetting.IsNullOrEmpty accepts a fresh setting.
        /// </summary>
        public ServiceConfig(AsfalisConfigSetting configSetting)
        {
            this.configSetting = configSetting;
            this.DriveMountSetting = new DriveMountSetting();
        } // constructor.

        /// <summary>
        /// Leaves configSetting and DriveMountSetting null. LoadDriveMountSetting relies on this,
        /// so it returns null when the file has no WorkerConfiguration element.
        /// </summary>
        private ServiceConfig()
        {
            
        } // constructor.

        /// <summary>
        /// Set only by LoadServiceConfigXml; WriteXml takes its own path and does not update it.
        /// </summary>
        public string XmlPath { get; private set; }
        #endregion

        #region public methods
        /// <summary>
        /// Checks the name of the document's last top-level node against "ConfigInfo". A comment
        /// after the root element makes the check fail. A missing file, an unreadable file or
        /// malformed XML is caught and reported as false.
        /// </summary>
        public static bool IsServiceConfigXml(string path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                if (doc.LastChild.Name == TagName.ConfigInfo)
                {
                    return true;
                } 
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the service configuration XML.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="configSetting">The configuration setting.</param>
        /// <returns></returns>
        public static ServiceConfig LoadServiceConfigXml(string path, AsfalisConfigSetting configSetting)
        {
            // Load errors from XmlDocument.Load are not caught and reach the caller. Only this
            // path and the drive mount reader set the worker-wide properties.
            ServiceConfig serviceConfig = new ServiceConfig(configSetting);
            serviceConfig.XmlPath = path;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            // A literal absolute path. It names the same elements that CreateElemServiceGroupList
            // writes under ConfigInfo/Property.
            XmlNode nodeWorkerConfiguration = xmlDoc.SelectSingleNode("/ConfigInfo/Property/WorkerConfiguration");
            if (nodeWorkerConfiguration != null)
            {
                var queueHostnameNode = nodeWorkerConfiguration.Attributes[AttributeName.QueueHostname];
                if (queueHostnameNode != null)
                {
                    serviceConfig.QueueHostname = queueHostnameNode.Value;
                }

                var elySecServerNode = nodeWorkerConfiguration.Attributes[AttributeName.ElySecServer];
                if (elySecServerNode != null)
                {
                    serviceConfig.ElySecServer = elySecServerNode.Value;
                }

                var elySecPortNode = nodeWorkerConfiguration.Attributes[AttributeName.ElySecPort];
                if (elySecPortNode != null)
                {
                    serviceConfig.ElySecPort = elySecPortNode.Value;
                }

                // Replaces the empty DriveMountSetting that the constructor created, following the
                // three cases in ReadDriveMountSettingFrom.
                serviceConfig.ReadDriveMountSettingFrom(nodeWorkerConfiguration);                
            }


            // Each group becomes a SlaveNode in document order. configSetting is passed through,
            // so a null setting loads only group-level fields.
            foreach (XmlNode nodeServiceGroup in xmlDoc.SelectNodes("/" + TagName.ConfigInfo + "/" + TagName.ServiceGroupList + "/" + TagName.ServiceGroup))
            {
                serviceConfig.slaveNodeList.Add(LoadServiceGroup(configSetting, nodeServiceGroup));
            }

            return serviceConfig;
        } // Load.

        /// <summary>
        /// Reads only the drive mount attributes, without building any nodes. The result is null
        /// when WorkerConfiguration is absent, because the private constructor never assigns
        /// DriveMountSetting.
        /// </summary>
        public static DriveMountSetting LoadDriveMountSetting(string path)
        {
            ServiceConfig serviceConfig = new ServiceConfig();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            XmlNode nodeWorkerConfiguration = xmlDoc.SelectSingleNode("/ConfigInfo/Property/WorkerConfiguration");
            if (nodeWorkerConfiguration != null)
            {
                serviceConfig.ReadDriveMountSettingFrom(nodeWorkerConfiguration);
            }

            return serviceConfig.DriveMountSetting;
        }

        /// <summary>
        /// Returns one port per ServiceGroup in document order, with defaults filled in and
        /// duplicates kept, and builds no SlaveNode.
        /// </summary>
        public static List<int> LoadAllListenPorts(string path)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            var result = new List<int>();

            foreach (XmlNode node in xmlDoc.SelectNodes("/" + TagName.ConfigInfo + "/" + TagName.ServiceGroupList + "/" + TagName.ServiceGroup))
            {
                var serviceGroup = new ServiceGroup(node);
                result.Add(serviceGroup.ListenPort);
            }

            return result;
        }

        /// <summary>
        /// Has three outcomes. If the drive letter or UNC path is missing or empty, the setting is
        /// empty. If any of username, password, key or IV is missing, only the letter and UNC path
        /// are kept. Otherwise the password is stored still encrypted, together with its key and
        /// IV.
        /// </summary>
        private void ReadDriveMountSettingFrom(XmlNode elemWorkerConfiguration)
        {
            XmlAttribute xmlMappedDrive = elemWorkerConfiguration.Attributes[AttributeName.MappedDrive];
            XmlAttribute xmlMappedDriveUnc = elemWorkerConfiguration.Attributes[AttributeName.MappedDriveUnc];
            XmlAttribute xmlMappedUsername = elemWorkerConfiguration.Attributes[AttributeName.MappedUsername];
            XmlAttribute xmlMappedUserPassword = elemWorkerConfiguration.Attributes[AttributeName.MappedUserPassword];
            XmlAttribute xmlMappedUserPasswordKey = elemWorkerConfiguration.Attributes[AttributePasswordName.MappedUserPasswordKey];
            XmlAttribute xmlMappedUserPasswordIv = elemWorkerConfiguration.Attributes[AttributePasswordName.MappedUserPasswordIv];

            if (IsAttributeNullOrValueEmpty(xmlMappedDrive) || IsAttributeNullOrValueEmpty(xmlMappedDriveUnc))
            {
                this.DriveMountSetting = new DriveMountSetting();
                return;
            }

            if (IsAttributeNullOrValueEmpty(xmlMappedUsername) || IsAttributeNullOrValueEmpty(xmlMappedUserPassword) || IsAttributeNullOrValueEmpty(xmlMappedUserPasswordKey) || IsAttributeNullOrValueEmpty(xmlMappedUserPasswordIv))
            {
                this.DriveMountSetting = new DriveMountSetting(){                 
                    Letter = xmlMappedDrive.Value,
                    UncPath = xmlMappedDriveUnc.Value
                };
                return;
            }

            this.DriveMountSetting = new DriveMountSetting()
            {
                Letter = xmlMappedDrive.Value,
                UncPath = xmlMappedDriveUnc.Value,
                UserName = xmlMappedUsername.Value,
                Password = new AesPassword()
                {
                    EncryptedPassword = xmlMappedUserPassword.Value,
                    Key = xmlMappedUserPasswordKey.Value,
                    IV = xmlMappedUserPasswordIv.Value
                }             
            };           
        }

        /// <summary>
        /// Writes all six attributes, so a setting loaded with only a letter and UNC path still
        /// produces username and password attributes. Each attribute name appears once, so the
        /// dictionary's Add never sees a duplicate.
        /// </summary>
        private void WriteDriveMountSettingTo(XmlElement elemWorkerConfiguration)
        {
            var attrCollection = new Dictionary<string, string>();

            
            attrCollection.Add(AttributeName.MappedDrive, DriveMountSetting.Letter);
            attrCollection.Add(AttributeName.MappedDriveUnc, DriveMountSetting.UncPath);
            
            attrCollection.Add(AttributeName.MappedUsername, DriveMountSetting.UserName);            
            attrCollection.Add(AttributeName.MappedUserPassword, DriveMountSetting.Password.EncryptedPassword);
            attrCollection.Add(AttributePasswordName.MappedUserPasswordKey, DriveMountSetting.Password.Key);
            attrCollection.Add(AttributePasswordName.MappedUserPasswordIv, DriveMountSetting.Password.IV);
            
           
            foreach (KeyValuePair<string, string> item in attrCollection)
            {
                elemWorkerConfiguration.SetAttribute(item.Key, item.Value);
            }
        }

        /// <summary>
        /// A case-sensitive suffix test against two fixed endings. serviceId must be non-null.
        /// </summary>
        private static bool IsWriterService(string serviceId)
        {
            return serviceId.EndsWith("2fbt") || serviceId.EndsWith("2enf");
        }

        /// <summary>
        /// A prefix test against two fixed beginnings. When an id matches both tests,
        /// LoadServiceGroup checks the writer test first.
        /// </summary>
        private static bool IsReaderService(string serviceId)
        {
            return serviceId.StartsWith("fbt2") || serviceId.StartsWith("enf2");
        }



        /// <summary>
        /// This static method is exposed to external user. For example, when the processing node is imported, 
        /// it calls this function to allocate a new processing node.
        /// </summary>
        /// <param name="configSetting">The config setting.</param>
        /// <param name="nodeServiceGroup">The node service group.</param>
        /// <returns></returns>
        public static SlaveNode LoadServiceGroup(AsfalisConfigSetting configSetting, XmlNode nodeServiceGroup)
        {
            // Works in a fixed order: group scalars, then folders and environment rows, then
            // UpdateCustomComponents, then components enabled from services, then CAD values
            // applied to the enabled components.
            var serviceGroup = new ServiceGroup(nodeServiceGroup);

            SlaveNode slaveNode = new SlaveNode(configSetting);

            slaveNode.ListenPort = serviceGroup.ListenPort;
            slaveNode.Label = serviceGroup.Label;
            slaveNode.Guid = serviceGroup.Guid;
            slaveNode.WorkerProtocolVersion = serviceGroup.WorkerProtocolVersion;
            slaveNode.ServiceGroupId = serviceGroup.Id;

            slaveNode.AsfalisSetting.ModuleFolder = serviceGroup.AsfalisInstallDir;
            slaveNode.AsfalisSetting.CustomFolder = serviceGroup.CustomDir;

            foreach (var environmentVariable in serviceGroup.EnvironmentVariables)
            {
                slaveNode.AsfalisSetting.EnvironmentVariables.Rows.Add(new object[] { environmentVariable.Key, environmentVariable.Value });
            }

            // Runs after ModuleFolder, CustomFolder and the environment rows are set, and before
            // components are looked up by service id.
            slaveNode.UpdateCustomComponents();

            // Without a config setting the node keeps only its group-level fields: no component is
            // enabled and no CAD value is applied.
            if (configSetting == null)
            {
                return slaveNode;
            }

            foreach (var service in serviceGroup.ServiceList)
            {
                AsfalisComponent asfalisComponent;

                // A service with no matching component, for its id and CAD version, is skipped.
                asfalisComponent = slaveNode.AsfalisSetting.FindAsfalisComponentByServiceId(service.Id, service.CadVersionId);
                if (asfalisComponent != null)
                {
                    // A disabled service still enables its component; only UseWriter or UseReader
                    // stays unset. This matches CreateService, which marks such services
                    // enabled="false".
                    if (IsWriterService(service.Id) && service.Enabled)
                    {
                        asfalisComponent.UseWriter = true;
                    }
                    else if (IsReaderService(service.Id) && service.Enabled)
                    {
                        asfalisComponent.UseReader = true;
                    }

                    slaveNode.EnableAsfalisComponent(asfalisComponent);
                }
            }

            // Example: a map keyed "cad_info_abc_v1" looks up the service with CAD info id "abc"
            // and version "v1". Each child item then overwrites the value of every
            // CadConfiguration of that service whose Keyword equals the child's key. Children with
            // no matching keyword change nothing.
            foreach (var itemCadInfo in serviceGroup.LocalCadDataItemList)
            {
                ServiceDefinition serviceDef;
                AsfalisComponent asfalisComponent;

                serviceDef = slaveNode.AsfalisSetting.FindServiceByServiceCadInfoId(itemCadInfo.CadInfoId, itemCadInfo.CadVersionId);
                asfalisComponent = slaveNode.AsfalisSetting.FindAsfalisComponentByServiceId(serviceDef.Id, itemCadInfo.CadVersionId);
                if (asfalisComponent != null)
                {
                    foreach (var itemSub in itemCadInfo.ItemList)
                    {
                        foreach (var pair in asfalisComponent.ServiceToCadConfigurationList)
                        {
                            if (pair.Key.Id == serviceDef.Id)
                            {
                                pair.Value.ForEach((cadConfiguration) => {
                                    if (cadConfiguration.Keyword == itemSub.Key)
                                    {
                                        cadConfiguration.Value = itemSub.Value;
                                    }
                                });
                            }
                        }
                    }
                }
            }

            return slaveNode;
        }

        /// <summary>
        /// Adds the processing node. This change will not be saved to file until the Save is called.
        /// </summary>
        /// <param name="node">The node.</param>
        public void AddSlaveNode(SlaveNode node)
        {
            // Duplicates are not checked; the same node added twice is written twice.
            this.slaveNodeList.Add(node);
        }

        /// <summary>
        /// To collect all the settings and write this object into an XML file.
        /// </summary>
        /// <param name="path">The path.</param>
        public void WriteXml(string path)
        {
            // Must run before the groups are appended, since it creates the declaration, root and
            // Property block that the groups go under. Whatever an earlier write built is dropped
            // first, so the document gets one declaration and one root on every write.
            this.xmlDoc.RemoveAll();
            // Requires configSetting to be non-null, because the version attributes are read from
            // it.
            XmlElement elemServerGroupList = this.CreateElemServiceGroupList();

            // Groups go under ServiceGroupList in list order, each built from the shared xmlDoc.
            foreach (var slaveNode in this.slaveNodeList)
            {
                elemServerGroupList.AppendChild(this.CreateElemServiceGroup(slaveNode));
            }

            // Overwrites the file at path. The declaration added in CreateElemServiceGroupList
            // names UTF-8.
            xmlDoc.Save(path);
        }

        /// <summary>
        /// Treats a missing attribute and an empty one the same, which gives
        /// ReadDriveMountSettingFrom its all-or-nothing checks.
        /// </summary>
        private static bool IsAttributeNullOrValueEmpty(XmlAttribute attribute)
        { 
           if (attribute == null)
           {
               return true;
           }

           if (string.IsNullOrEmpty(attribute.Value))
           {
               return true;
           }

           return false;
        }

        /// <summary>
        ///  This method is exposed to external caller.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <param name="slaveNode">The slave node.</param>
        /// <returns></returns>
        public static XmlElement CreateElemServiceGroup(AsfalisConfigSetting setting, SlaveNode slaveNode)
        {
            // Builds the element in a fresh instance's document, so the caller must import it (for
            // example with ImportNode) before appending it to another XmlDocument. The worker-wide
            // properties of that temporary instance play no part.
            ServiceConfig serviceConfig = new ServiceConfig(setting);
            
            return serviceConfig.CreateElemServiceGroup(slaveNode);
        }
        #endregion

        #region Private methods for writing XML files.
        /// <summary>
        /// Creates an XML element that will serve as a parent element for other ServiceGroup tags.
        /// </summary>
        /// <returns>Returns the ServiceGroupList XmlElement.</returns>
        private XmlElement CreateElemServiceGroupList()
        {
            // Builds ConfigInfo > Property > Version and WorkerConfiguration, adds an empty
            // ServiceGroupList under ConfigInfo, and returns that list for the caller to fill.
            XmlElement elemConfigInfo = this.xmlDoc.CreateElement(TagName.ConfigInfo);
            XmlElement elemProperty = this.xmlDoc.CreateElement(TagName.Property);
            XmlElement elemVersion = this.xmlDoc.CreateElement(TagName.Version);

            elemVersion.SetAttribute(AttributeName.Version, this.configSetting.Version.ToString());
            elemVersion.SetAttribute(AttributeName.BuildVersion, this.configSetting.BuildVersion.ToString());

            elemProperty.AppendChild(elemVersion);

            XmlElement elemWorkerConfiguration = this.xmlDoc.CreateElement(TagName.WorkerConfiguration);
            elemWorkerConfiguration.SetAttribute(AttributeName.QueueHostname, this.QueueHostname);
            elemWorkerConfiguration.SetAttribute(AttributeName.ElySecServer, this.ElySecServer);
            elemWorkerConfiguration.SetAttribute(AttributeName.ElySecPort, this.ElySecPort);

            // Drive attributes are left out when the setting is empty, and
            // ReadDriveMountSettingFrom reads their absence back as an empty setting.
            if (!DriveMountSetting.IsNullOrEmpty(this.DriveMountSetting))
            {
                this.WriteDriveMountSettingTo(elemWorkerConfiguration);
            }

            

            elemProperty.AppendChild(elemWorkerConfiguration);            
            elemConfigInfo.AppendChild(elemProperty);
            
            // The declaration is appended before the root so that it is the document's first node.
            this.xmlDoc.AppendChild(this.xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));
            this.xmlDoc.AppendChild(elemConfigInfo);
            XmlElement elemServerGroupList = xmlDoc.CreateElement(TagName.ServiceGroupList);
            elemConfigInfo.AppendChild(elemServerGroupList);
            return elemServerGroupList;
        }

        /// <summary>
        /// Creates the elem service group.
        /// </summary>
        /// <param name="slaveNode">The slave node.</param>
        /// <returns></returns>
        private XmlElement CreateElemServiceGroup(SlaveNode slaveNode)
        {
            // The outer element holds the group attributes, the CAD maps in its direct LocalData,
            // and a nested ServiceGroup. These match the two XPath paths the ServiceGroup reader
            // uses.
            XmlElement elemServiceGroup = xmlDoc.CreateElement(TagName.ServiceGroup);
            string id = slaveNode.ServiceGroupId;
            if (string.IsNullOrEmpty(id))
            {
                id = DefaultServiceGroupId;
            }
            elemServiceGroup.SetAttribute(AttributeName.Id, id);
            elemServiceGroup.SetAttribute(AttributeName.Label, slaveNode.Label);
            elemServiceGroup.SetAttribute(AttributeName.ListenPort, slaveNode.ListenPort.ToString());
            elemServiceGroup.SetAttribute(AttributeName.Guid, slaveNode.Guid);
            elemServiceGroup.SetAttribute(AttributeName.WorkerProtocolVersion, slaveNode.WorkerProtocolVersion.ToString());

            // LocalData is appended before the nested group. LicenseServerHostName and
            // LocalCadDataItemList read it as a direct child.
            elemServiceGroup.AppendChild(this.CreateLocalData(slaveNode));
            elemServiceGroup.AppendChild(this.CreateElemServiceGroupWithServiceList(slaveNode));

            return elemServiceGroup;
        }

        private XmlElement CreateElemServiceGroupWithServiceList(SlaveNode slaveNode)
        {
            // The nested element reuses the node's Label as its id. Its LocalData holds
            // InstallDir, CustomDir and the environment variables, which AsfalisInstallDir,
            // CustomDir and EnvironmentVariables read back.
            XmlElement elemServiceGroup = xmlDoc.CreateElement(TagName.ServiceGroup);
            string id = slaveNode.Label;
            
            elemServiceGroup.SetAttribute(AttributeName.Id, id);
            elemServiceGroup.SetAttribute(AttributeName.Label, slaveNode.Label);

            XmlElement elemLocalData = xmlDoc.CreateElement(TagName.LocalData);
            
            elemLocalData.AppendChild(this.CreateItemDirectory(AttributeValue.InstallDir, slaveNode.AsfalisSetting.ModuleFolder));
            
            elemLocalData.AppendChild(this.CreateItemDirectory(AttributeValue.CustomDir, slaveNode.AsfalisSetting.CustomFolder));
            foreach (var env in slaveNode.AsfalisSetting.EnvironmentVariableDic)
            {
                elemLocalData.AppendChild(this.CreateItemEnvironmentVariable(env.Key, env.Value));
            }

            elemServiceGroup.AppendChild(elemLocalData);

            XmlElement elemServiceList = xmlDoc.CreateElement(TagName.ServiceList);

            // Only enabled components are listed, and null entries are skipped. Each service of a
            // component becomes one Service element.
            foreach (AsfalisComponent asfalisComponent in slaveNode.AsfalisSetting.EnabledComponents)
            {
                if (asfalisComponent != null)
                {
                    foreach (var service in asfalisComponent.ServiceList)
                    {
                        elemServiceList.AppendChild(this.CreateService(service, asfalisComponent));
                    }
                }
            }

            elemServiceGroup.AppendChild(elemServiceList);

            return elemServiceGroup;
        } // CreateElemServiceGroupWithServiceList.

        private XmlElement CreateService(ServiceDefinition service, AsfalisComponent asfalisComponent)
        {
            // Writes the attributes and items that the Service reader parses back. Only components
            // with a CAD version get the cad_info item and the ServiceModifier.
            XmlElement elemService = xmlDoc.CreateElement(TagName.Service);
            
            elemService.SetAttribute(AttributeName.Id, service.Id);
            elemService.SetAttribute(AttributeName.Label, service.Label);

            if (asfalisComponent is CustomComponent)
            {
                elemService.SetAttribute(AttributeName.ServiceType, AttributeValue.CustomComponent);
            }
            
            if (asfalisComponent.CadVersionId != null)
            {
                XmlElement elemLocalData = xmlDoc.CreateElement(TagName.LocalData);
                // Example: ServiceCadInfoId "abc" and version "v1" give "cad_info_abc_v1". Unlike
                // CreateLocalData there is no fallback to service.Id, so an empty ServiceCadInfoId
                // gives "cad_info__v1", whose CadInfoId reads back as "".
                elemLocalData.AppendChild(
                    CreateItemString(
                        AttributeValue.CadInfo, 
                        string.Format("{0}_{1}_{2}", AttributeValue.CadInfo, service.ServiceCadInfoId, asfalisComponent.CadVersionId)
                    )
                );
                elemService.AppendChild(elemLocalData);

                XmlElement elemServiceModifier = xmlDoc.CreateElement(TagName.ServiceModifier);
                elemServiceModifier.SetAttribute(AttributeName.Id, asfalisComponent.CadVersionId);

                // The label defaults to the component's DisplayName and is replaced by the version
                // label only when both the CAD info and the version are found in configSetting,
                // which must be non-null here.
                var cadInfo = this.configSetting.CadInfoList.Find(info => info.Id == asfalisComponent.CadInfoId);
                string label = asfalisComponent.DisplayName;
                if (cadInfo != null)
                {
                    var cadVersion = cadInfo.CadVersionList.Find(v => v.Id == asfalisComponent.CadVersionId);
                    if (cadVersion != null)
                    {
                        label = cadVersion.Label;
                    }
                }

                elemServiceModifier.SetAttribute(AttributeName.Label, label);
                elemService.AppendChild(elemServiceModifier);
            }

            // Only adapter components can be marked disabled: a writer service whose component has
            // UseWriter false, or a reader service whose component has UseReader false. Without
            // the attribute, a service reads back as enabled.
            var adapterComponent = asfalisComponent as AdapterComponent;
            if (adapterComponent != null)
            {
                if ((service.IsWriter && !adapterComponent.UseWriter) || (service.IsReader && !adapterComponent.UseReader))
                {
                    elemService.SetAttribute(AttributeName.Enabled, AttributeValue.False);
                }
            }

            return elemService;
        } // CreateService.

        private XmlElement CreateLocalData(SlaveNode slaveNode)
        {
            // Writes one map item per service-to-CAD pair of each enabled component. These maps
            // are what LocalCadDataItemList and LoadServiceGroup read back.
            XmlElement elemLocalData = xmlDoc.CreateElement(TagName.LocalData);
            foreach (AsfalisComponent asfalisComponent in slaveNode.AsfalisSetting.EnabledComponents)
            {
                if (asfalisComponent != null)
                {
                    foreach (var sToC in asfalisComponent.ServiceToCadConfigurationList)
                    {
                        ServiceDefinition service = sToC.Key;
                        List<CadConfiguration> cfgList = sToC.Value;

                        string serviceCadInfoId = service.ServiceCadInfoId;
                        string cadVersionId = asfalisComponent.CadVersionId;

                        // Falls back to the service id, so the key still has the
                        // cad_info_{id}_{version} shape that Item.CadInfoId splits.
                        if (string.IsNullOrEmpty(serviceCadInfoId))
                        {
                            serviceCadInfoId = service.Id;
                        }

                        // Example: "abc" and "v1" give "cad_info_abc_v1". A null CadVersionId
                        // formats as empty, giving "cad_info_abc_", whose CadVersionId reads back
                        // as "".
                        XmlElement elemItemMap = CreateItemMap(string.Format("{0}_{1}_{2}", AttributeValue.CadInfo, serviceCadInfoId, cadVersionId));
                        foreach (CadConfiguration cad in cfgList)
                        {
                            // Only directory and file configurations get a type; every other kind
                            // is written with an empty type attribute.
                            string type = "";
                            if (cad.CadConfig.ConfigType == CadInfo.CadConfig.Type.Directory)
                            {
                                type = AttributeValue.Directory;
                            }
                            else if (cad.CadConfig.ConfigType == CadInfo.CadConfig.Type.File)
                            {
                                type = AttributeValue.File;
                            }

                            elemItemMap.AppendChild(this.CreateItem(cad.Keyword, type, cad.Value));
                        }

                        elemLocalData.AppendChild(elemItemMap);
                    }
                }
            }

            return elemLocalData;
        } // CreateLocalData.

        /// <summary>
        /// Map items are created without a value, which is why value is optional.
        /// </summary>
        private XmlElement CreateItem(string key, string type, string value = null)
        {
            XmlElement elemItem = xmlDoc.CreateElement(TagName.Item);
            elemItem.SetAttribute(AttributeName.Key, key);
            elemItem.SetAttribute(AttributeName.Type, type);
            elemItem.SetAttribute(AttributeName.Value, value);
            return elemItem;
        } // CreateElemItem.

        /// <summary>
        /// These typed wrappers fix the type attribute that the readers filter on; for example,
        /// EnvironmentVariables selects only items of type environment_variable.
        /// </summary>
        private XmlElement CreateItemString(string key, string value)
        {
            return CreateItem(key, AttributeValue.String, value);
        } // CreateItemString.

        private XmlElement CreateItemEnvironmentVariable(string key, string value)
        {
            return CreateItem(key, AttributeValue.EnvironmentVariable, value);
        } // CreateItemEnvironmentVariable.

        private XmlElement CreateItemInteger(string key, int value)
        {
            return CreateItem(key, AttributeValue.Integer, value.ToString());
        } // CreateItemInteger.

        private XmlElement CreateItemDirectory(string key, string value)
        {
            return CreateItem(key, AttributeValue.Directory, value);
        } // CreateItemDirectory.

        private XmlElement CreateItemFile(string key, string value)
        {
            return CreateItem(key, AttributeValue.File, value);
        } // CreateItemFile.

        /// <summary>
        /// The Item constructor reads children only when type is "map", so this type must be kept
        /// for nested CAD items to load.
        /// </summary>
        private XmlElement CreateItemMap(string key)
        {
            return this.CreateItem(key, AttributeValue.Map);
        } // CreateItemMap.
        #endregion
    }
}
