/*
 * Describes one listen port's read-only configuration: its label and GUID, its components, module
 * and custom component folders, log level and environment variables.
 */
using System;
using System.Collections.Generic;

namespace Elysium.WorkerNode
{
    public interface IPerPortConfiguration
    {
        int ListenPort { get; }
        string Label { get; }
        string Guid { get; }
        IEnumerable<IComponent> Components { get; }
        string ModuleFolder { get; }
        string CustomComponentFolder { get; }
        string LogLevel { get; }
        IReadOnlyDictionary<string, string> EnvironmentVariables { get; }
    }
}
