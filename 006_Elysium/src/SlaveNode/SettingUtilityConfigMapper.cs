/*
 * Moves CAD configuration values between components and the settings held by
 * SettingUtilityWrapper. SaveCadConfiguration flattens the enabled components of all slave nodes,
 * ordered by listen port, converts their non-empty values to AdapterConfig entries with duplicates
 * dropped, and writes them with WriteAllCadSettings. Override does the reverse, filling only blank
 * values from the stored settings. Both paths take the CAD id from the CadInfo whose Id matches
 * the component's CadInfoId, and they ignore any CadInfo without a CadId.
 */
using System;
using System.Collections.Generic;
using System.Linq; // for .Concat
using Elysium.SlaveNode;

namespace Elysium.SlaveNode
{
    public class SettingUtilityConfigMapper
    {
        private SettingUtilityWrapper settingUtil;
        private AsfalisConfigSetting configDefinition;

        public SettingUtilityConfigMapper(SettingUtilityWrapper settingUtil, AsfalisConfigSetting configDefinition)
        {
            this.settingUtil = settingUtil;
            this.configDefinition = configDefinition;
        }

        public bool SaveCadConfiguration(List<SlaveNode> slaveNodes)
        {
            var allConfigs = CollectAllConfigs(SlaveNodesToAsfalisComponents(slaveNodes));
            var settings = AdapterConfig.ToSettingUtility(allConfigs);

            return settingUtil.WriteAllCadSettings(settings);
        }

        public void Override(List<SlaveNode> snList)
        {
            foreach( var sn in snList)
            {
                Override(sn);
            }
        }

        private void Override(SlaveNode sn)
        {
            foreach (var component in sn.AsfalisSetting.EnabledComponents)
            {
                Override(component);
            }
        }

        public void Override(AsfalisComponent component)
        {
            foreach (var serviceToConfig in component.ServiceToCadConfigurationList)
            {
                // Null when no CadInfo with a CadId matches; then only stored settings whose CadId
                // is also null can match.
                var cadId = configDefinition.CadInfoList.Find(c => c.CadId != null && c.Id.Equals(component.CadInfoId))?.CadId;
                Override(serviceToConfig, cadId, component.CadVersionId);
            }
        }

        /// <summary>
        /// Only configurations with an empty Value are filled; existing values are never
        /// overwritten. The stored settings are converted again for each target, and the first
        /// matching entry supplies the value.
        /// </summary>
        private void Override(KeyValuePair<ServiceDefinition, List<CadConfiguration>> serviceToConfigList, string cadId, string cadVersion)
        {
            var service = serviceToConfigList.Key;
            foreach (var target in serviceToConfigList.Value.Where(x => x != null && string.IsNullOrEmpty(x.Value)))
            {
                var found = AdapterConfig.FromSettingUtility(settingUtil.CadSettings).Find(x =>
                {
                    return (x.CadId == cadId
                        && x.CadVersion == cadVersion
                        && x.IsTypeMatched(service)
                        && AreKeywordsMatched(target.Keyword, cadId)(x.Keyword));
                });

                if (found != null)
                {
                    target.Value = found.Value;
                }
            }
        }

        /// <summary>
        /// Returns a predicate on the stored keyword. An install-directory-style stored keyword
        /// matches when the component keyword can be mapped to it for this CAD; any other keyword
        /// must be equal.
        /// </summary>
        private Func<string, bool> AreKeywordsMatched(string wnKeyword, string cadId)
        {
            return suKeyword =>
            {
                if (CadInstallDirKeywordMapper.IsLike(suKeyword))
                {
                    return CadInstallDirKeywordMapper.IsMappable(cadId, wnKeyword);
                }
                else
                {
                    return wnKeyword == suKeyword;
                }
            };
        }

        /// <summary>
        /// Earlier components win. Each component's configs are first deduplicated among
        /// themselves, then dropped if the accumulated list already holds an equal one. If two
        /// components both yield the same config, the first one's is kept, and since the input is
        /// ordered by ListenPort, the lower port wins. The Concat chain is lazy and is evaluated by
        /// ToList.
        /// </summary>
        private List<AdapterConfig> CollectAllConfigs(List<AsfalisComponent> components)
        {

            var baseList = new List<AdapterConfig>(); // IEnumerable<T>

            return components
                .FindAll(c => c != null)
                .Aggregate((IEnumerable<AdapterConfig>)baseList, (acc, comp) =>
                {
                    return acc.Concat(CollectAllConfigs(comp).Distinct(new AdapterConfig.SameConfigComparer()).Where( conf => !acc.Contains(conf, new AdapterConfig.SameConfigComparer())));
                })
                .ToList()
                ;
        }
        /// <summary>
        /// A component whose CadInfo has no CadId gives nothing. Only non-empty values are taken,
        /// and keywords that map to the install directory collapse into CadInstallDir with type
        /// Both.
        /// </summary>
        private List<AdapterConfig> CollectAllConfigs(AsfalisComponent asfalisComponent)
        {
            var allConfigs = new List<AdapterConfig>();
            foreach (var serviceToConfigList in asfalisComponent.ServiceToCadConfigurationList)
            {
                var service = serviceToConfigList.Key;
                var cadInfoId = asfalisComponent.CadInfoId;
                var cadInfo = configDefinition.CadInfoList.Find(c => c.CadId != null && c.Id.Equals(cadInfoId));
                var cadVersionId = asfalisComponent.CadVersionId;

                if (cadInfo != null)
                {
                    var configs = serviceToConfigList.Value.FindAll(c => !string.IsNullOrEmpty(c.Value));
                    foreach (var config in configs)
                    {
                        CadConfigType type;
                        string keyname;
                        if (CadInstallDirKeywordMapper.IsMappable(cadInfo.CadId, config.Keyword))
                        {
                            type = CadConfigType.Both;
                            keyname = CadInstallDirKeywordMapper.CadInstallDir;
                        }
                        else
                        {
                            type = AdapterConfig.GetType(service);
                            keyname = config.Keyword;
                        }
                        allConfigs.Add(new AdapterConfig(cadInfo.CadId, cadVersionId, type, keyname, config.Value));
                    }
                }
            }
            return allConfigs;
        }

        /// <summary>
        /// OrderBy is stable, so nodes with the same port keep their list order; null components
        /// are removed after flattening.
        /// </summary>
        private List<AsfalisComponent> SlaveNodesToAsfalisComponents(List<SlaveNode> slaveNodes)
        {

            var baseList = new List<AsfalisComponent>(); // IEnumerable<T>

            return slaveNodes
                .OrderBy(sn => sn.ListenPort)
                .Aggregate((IEnumerable<AsfalisComponent>)baseList, (acc, sn) =>
                {
                    return acc.Concat(sn.AsfalisSetting.EnabledComponents);
                })
                .ToList()
                .FindAll(c => c != null)
                ;
        }
    }
}
