/*
 * Exposes an integer version and an integer build version, both read-only.
 */
using System;

namespace Elysium.WorkerNode.AsfalisConfigSetting
{
    public interface IVersionProperty
    {
        int Version { get; }
        int BuildVersion { get; }
    }
}
