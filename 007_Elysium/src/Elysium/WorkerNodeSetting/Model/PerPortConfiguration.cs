/*
 * Holds the settings for one worker node listening port: port, label, guid, module and custom
 * component folders, log level, components and environment variables. Instances can only be made
 * through the static factories, and their setters are private. The factories copy a view model,
 * create blank or empty entries with a fresh guid, or clone an existing configuration with the
 * components or folders replaced. The Override factories reuse the source's component sequence and
 * variables dictionary references rather than copying them.
 */
using System.Collections.Generic;
using System.Linq;
using Elysium.WorkerNodeSetting.ViewModel;
using Elysium.WorkerNode;
using System;

namespace Elysium.WorkerNodeSetting.Model
{
    public class PerPortConfiguration : IPerPortConfiguration
    {
        public int ListenPort { get; private set; }
        public string Label { get; private set; }
        public string Guid { get; private set;}
        public string ModuleFolder { get; private set; }
        public string CustomComponentFolder { get; private set; }
        public string LogLevel { get; private set; }
        public IEnumerable<IComponent> Components { get; private set; }
        public IReadOnlyDictionary<string, string> EnvironmentVariables { get; private set; }

        /// <summary>
        /// Private, so that instances are built only through the factories below.
        /// </summary>
        private PerPortConfiguration() { }

        public static IPerPortConfiguration Copy(WorkerNodeViewModel src)
        {
            return new PerPortConfiguration
            {
                ListenPort = src.ListenPort,
                Label = src.Label,
                Guid = src.Guid,
                ModuleFolder = src.ModuleFolder,
                CustomComponentFolder = src.CustomFolder,
                LogLevel = src.LogLevel,
                Components = src.Components,
                EnvironmentVariables = src.EnvironmentVariablesDic,
            };
        }
        /// <summary>
        /// A blank entry gets the folders, a new guid, no components and an empty variables
        /// dictionary; label and log level stay null.
        /// </summary>
        public static IPerPortConfiguration CreateBlank(int listenPort, string moduleFolder, string customComponentFolder)
        {
            return new PerPortConfiguration
            {
                ListenPort = listenPort,
                ModuleFolder = moduleFolder,
                CustomComponentFolder = customComponentFolder,
                Guid = System.Guid.NewGuid().ToString(),
                Components = Enumerable.Empty<IComponent>(),
                EnvironmentVariables = new Dictionary<string, string>()
            };
        }
        /// <summary>
        /// Like CreateBlank, except that the folders are left null as well.
        /// </summary>
        public static IPerPortConfiguration CreateEmpty(int listenPort)
        {
            return new PerPortConfiguration
            {
                ListenPort = listenPort,
                Guid = System.Guid.NewGuid().ToString(),
                Components = Enumerable.Empty<IComponent>(),
                EnvironmentVariables = new Dictionary<string, string>()
            };
        }
        /// <summary>
        /// Keeps every other field, including the guid, and swaps in only the given components.
        /// </summary>
        public static IPerPortConfiguration OverrideComponents(IPerPortConfiguration src, IEnumerable<IComponent> components)
        {
            return new PerPortConfiguration
            {
                ListenPort = src.ListenPort,
                Label = src.Label,
                Guid = src.Guid,
                ModuleFolder = src.ModuleFolder,
                CustomComponentFolder = src.CustomComponentFolder,
                LogLevel = src.LogLevel,
                EnvironmentVariables = src.EnvironmentVariables,
                Components = components
            };
        }
        /// <summary>
        /// Like OverrideComponents, but this one replaces the two folders and keeps the source's
        /// components.
        /// </summary>
        public static IPerPortConfiguration OverrideFolders(IPerPortConfiguration src, String moduleFolder, String customComponentFolder)
        {
            return new PerPortConfiguration
            {
                ModuleFolder = moduleFolder,
                CustomComponentFolder = customComponentFolder,
                ListenPort = src.ListenPort,
                Label = src.Label,
                Guid = src.Guid,
                LogLevel = src.LogLevel,
                EnvironmentVariables = src.EnvironmentVariables,
                Components = src.Components,
            };
        }
    }
}
