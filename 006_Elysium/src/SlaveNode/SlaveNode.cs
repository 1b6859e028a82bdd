/*
 * Builds the component list held in an AsfalisSetting from a config setting and probes whether a
 * node listens on its port. The constructor adds an "Optimizer" separator, then one optimizer
 * component per non-adapter service. It then adds an adapter separator and the adapter components
 * built from the CAD list and the adapter services, and ends with a custom-component separator.
 * The enable, disable, hide, show and update members forward to that same AsfalisSetting.
 * GetStatus tries a TCP connect to a host picked from an environment variable and
 * WorkerProtocolVersion, and stores the outcome in Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Elysium.SlaveNode
{
    public class SlaveNode
    {
        #region Attributes
        /// <summary>
        /// Of these four, only ListenPort is read in this class, by GetStatus; the other three are
        /// set and read by callers only.
        /// </summary>
        public int ListenPort { get; set; }
        public string Label { get; set; }
        public string Guid { get; set; }
        public string ServiceGroupId { get; set; }
        public int WorkerProtocolVersion { get; set; }
        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarding method works on
        /// the same instance.
        /// </summary>
        public AsfalisSetting AsfalisSetting { get; private set; }
        /// <summary>
        /// May be null; AdapterComponents and OptimizerComponents dereference it, so they run only
        /// inside the constructor's null check.
        /// </summary>
        private AsfalisConfigSetting ConfigSetting { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// With a null config the AsfalisSetting is created but gets no components, not even
        /// separators.
        /// </summary>
        public SlaveNode(AsfalisConfigSetting configSetting)
        {
            this.ConfigSetting = configSetting;
            this.AsfalisSetting = new AsfalisSetting();

            // Set component list from ConfigSetting
            var components = new List<ComponentListItem>();
            // Starting at 0 means GetDrubyHostName uses the machine's host name until a caller
            // sets this to 1.
            this.WorkerProtocolVersion = 0;

            var label = "";
            if (this.ConfigSetting != null)
            {

                // Default config value is "Optimizer"
                if (!this.ConfigSetting.ComponentTypeToLabel.TryGetValue(AsfalisConfigSetting.ComponentType.Optimizer, out label))
                {
                    label = "Optimizer";
                }
                // Each separator goes in just before its group, so the final order is Optimizer
                // separator and its items, then the Adapter separator and its items, then the
                // CustomComponent separator.
                components.Add(new Separator(label));
                foreach (OptimizerComponent component in this.OptimizerComponents())
                {
                    components.Add(component);
                }

                // Default config value is "Adapter"
                if (!this.ConfigSetting.ComponentTypeToLabel.TryGetValue(AsfalisConfigSetting.ComponentType.Adapter, out label))
                {
                    label = "Adapter";
                }
                components.Add(new Separator(label));
                foreach (AdapterComponent component in this.AdapterComponents())
                {
                    components.Add(component);
                }

                // Default config value is "CustomComponent"
                if (!this.ConfigSetting.ComponentTypeToLabel.TryGetValue(AsfalisConfigSetting.ComponentType.CustomComponent, out label))
                {
                    label = "CustomComponent";
                }
                // No custom components are added here, so the list built by the constructor ends
                // with this separator.
                components.Add(new Separator(label));

                // Every item, separators included, is handed to AddAsfalisComponent in list order.
                components.ForEach((component) => AsfalisSetting.AddAsfalisComponent(component));

            }
        }

        public bool AreAllMandatoryConfigurationsConfigured
        {
            get
            {
                // Null entries are dropped before the check, and All on an empty sequence is true,
                // so having no enabled components counts as fully configured.
                return AsfalisSetting.EnabledComponents.FindAll(component => component != null).All(component => component.AreAllMandatoryConfigurationsConfigured);
            }
        }

        /// <summary>
        /// Add AsfalisComponent in ComponentTable
        /// </summary>
        /// <param name="asfalisComponent">Target Asfalis's wants to enable</param>
        public void EnableAsfalisComponent(AsfalisComponent asfalisComponent)
        {
            AsfalisSetting.ComponentTable.EnableAsfalisComponent(asfalisComponent);
        }

        /// <summary>
        /// Remove AsfalisComponent in ComponentTable
        /// </summary>
        /// <param name="asfalisComponent">Target Asfalis's wants to disable</param>
        public void DisableAsfalisComponent(AsfalisComponent asfalisComponent)
        {
            AsfalisSetting.ComponentTable.DisableAsfalisComponent(asfalisComponent);
        }

        public void HideNotInstalledComponents()
        {
            AsfalisSetting.HideNotInstalledComponents();
        }

        public void UpdateCustomComponents()
        {
            AsfalisSetting.UpdateCustomComponents();
        }
        /// <summary>
        /// Custom components are refreshed first, so the installed-status check that follows also
        /// covers them; the result is whatever AsfalisSetting reports.
        /// </summary>
        public bool UpdateInstalledStatus()
        {
            UpdateCustomComponents();
            return AsfalisSetting.UpdateInstalledStatus();
        }

        public void ShowHiddenComponents()
        {
            AsfalisSetting.ShowHiddenComponents();
        }

        #endregion

        #region GetStatus
        public enum RunStatus
        {
            Running,
            Stopped
        }

        /// <summary>
        /// Before the first probe this holds Running, the enum's zero value.
        /// </summary>
        public RunStatus Status { get; private set; }

        public RunStatus GetStatus()
        {

            // A port outside 0–65535 is not probed and returns the last stored Status unchanged.
            if (this.ListenPort < 0 || this.ListenPort > 65535)
            {
                return this.Status;
            }

            try
            {
                // The host name is resolved on every call, so a change to the environment variable
                // takes effect on the next probe.
                string hostName = this.GetDrubyHostName();
                // The dual-mode socket reaches an IPv4 host as well as "::1", and is closed even
                // when the connect fails.
                using Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp);
                s.Connect(hostName, this.ListenPort);
                s.Close();
                // Any connect that succeeds counts as Running; nothing is sent over the socket.
                this.Status = RunStatus.Running;
                return this.Status;

            }
            catch (SocketException)
            {
                // A refused or unreachable connection ends here; any other exception falls through
                // to the Stopped result below.
                this.Status = RunStatus.Stopped;
                return this.Status;
            }
            catch (Exception)
            {
                // do nothing
            }

            this.Status = RunStatus.Stopped;
            return this.Status;
        }

        /// <summary>
        /// An environment variable set to any non-empty value gives "::1". Otherwise version 1
        /// gives "localhost" and every other version gives Dns.GetHostName().
        /// </summary>
        private string GetDrubyHostName()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ELY_CANVAS_USE_IPV6")))
            {
                if (this.WorkerProtocolVersion == 1)
                {
                    return "localhost";
                }
                else
                {
                    return Dns.GetHostName();
                }
            }
            else
            {
                return "::1";
            }
        }

        #endregion

        #region Load File

        /// <summary>
        /// Builds one component per CAD and version pair, so a CAD with three versions gives three
        /// components sharing one CadInfoId; a CAD with no versions gives none here. A second pass
        /// attaches adapter services and adds name-only components for CADs missing from the list.
        /// </summary>
        private List<AdapterComponent> AdapterComponents()
        {
            List<AdapterComponent> components = new List<AdapterComponent>();
            foreach (CadInfo info in this.ConfigSetting.CadInfoList)
            {
                foreach (CadInfo.CadVersion cadVersion in info.CadVersionList)
                {
                    AdapterComponent component = new AdapterComponent { CadInfoId = info.Id, CadVersionId = cadVersion.Id };
                    if (String.IsNullOrEmpty(cadVersion.Label))
                    {
                        component.DisplayName = info.Label;
                    }
                    else
                    {
                        // Because Elysium has old estimate option Pro/E so It needs to modify label.
                        string infoLabel = info.Label;
                        if (infoLabel.Contains("Creo Parametric") && cadVersion.Label.Contains("Wildfire"))
                        {
                            infoLabel = infoLabel.Replace("Creo Parametric", "Pro/ENGINEER");
                        }
                        // Example: "Creo Parametric" with version "Wildfire 5" is shown as
                        // "Pro/ENGINEER - Wildfire 5", and with "10.0" as "Creo Parametric -
                        // 10.0".
                        component.DisplayName = infoLabel + " - " + cadVersion.Label;
                    }

                    // Each version component of a CAD gets its own copy of that CAD's help
                    // descriptions.
                    foreach (CadInfo.HelpMessage helpMessage in info.HelpMessageList)
                    {
                        component.HelpMessages.Add(helpMessage.Description);
                    }
                    foreach (CadInfo.HelpMessage helpMessage in info.LegacyAdapterHelpMessageList)
                    {
                        component.LegacyAdapterHelpMessages.Add(helpMessage.Description);
                    }
                    components.Add(component);
                }
            }

            foreach (ServiceDefinition service in this.ConfigSetting.ServiceList)
            {
                if (service.IsAdapter)
                {
                    // Check whether CAD version exists in CadList or not
                    if (this.ConfigSetting.CadInfoList.Find(info => info.Id == service.CadInfoId) == null)
                    {
                        // The DisplayName check adds only one such component per CadLabel, even
                        // when several services name the same unlisted CAD.
                        if (components.Find(comp => comp.DisplayName == service.CadLabel) == null)
                        {
                            // Add new CAD software (but not having version data)
                            AdapterComponent component = new AdapterComponent
                            {
                                DisplayName = service.CadLabel
                            };
                            components.Add(component);
                        }
                    }

                    // Not support older version of another CAD
                    if (service.ConditionList[0].CadVersion == "")
                    {
                        // This expects a component whose display name equals CadLabel; a CAD listed
                        // with labelled versions has none, and gets the service by its CadInfoId below.
                        components.Find(comp => comp.DisplayName == service.CadLabel)?.ServiceList.Add(service);
                    }

                    // Every version component whose CadInfoId matches receives the service, so one
                    // service can be attached to several components.
                    foreach (AdapterComponent component in components)
                    {
                        if (component.CadInfoId == service.CadInfoId)
                        {
                            component.AddService(service);
                        }
                    }
                }
            }

            return components;
        }

        /// <summary>
        /// Gives one component per non-adapter service, named after its Label. Two services with
        /// the same label become two separate components.
        /// </summary>
        private List<OptimizerComponent> OptimizerComponents()
        {
            List<OptimizerComponent> components = new List<OptimizerComponent>();
            foreach (ServiceDefinition service in this.ConfigSetting.ServiceList)
            {
                if (!service.IsAdapter)
                {
                    OptimizerComponent component = new OptimizerComponent
                    {
                        DisplayName = service.Label
                    };
                    component.AddService(service);

                    components.Add(component);
                }
            }

            return components;
        }
        #endregion
    }
}
