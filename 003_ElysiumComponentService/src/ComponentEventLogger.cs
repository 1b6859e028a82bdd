/*
 * Writes service messages to the Windows event log at error, warning and information level, each
 * public method passing its level's fixed ID from the lookup table.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Elysium.Component.Service
{
    /// <summary>
    /// Every entry uses Version.ServiceName as its event source, and each level carries its own
    /// fixed event ID.
    /// </summary>
    internal static class ComponentEventLogger
    {
        /// <summary>
        /// Holds one ID per level; a level outside these three makes the lookup throw
        /// KeyNotFoundException.
        /// </summary>
        static Dictionary<EventLogEntryType, int> eventIdDictionary = new Dictionary<EventLogEntryType, int>
        {
            { EventLogEntryType.Information, 820 },
            { EventLogEntryType.Warning, 828 },
            { EventLogEntryType.Error, 829 }
        };

        /// <summary>
        /// Generic form of the three public methods, taking the level as an argument.
        /// </summary>
        private static void Write(string eventData, EventLogEntryType eventLevel)
        {
            EventLog.WriteEntry(Version.ServiceName, eventData, eventLevel, eventIdDictionary[eventLevel]);
        }

        public static void Error(string eventData)
        {
            EventLog.WriteEntry(Version.ServiceName, eventData, EventLogEntryType.Error, eventIdDictionary[EventLogEntryType.Error]);
        }

        public static void Warn(string eventData)
        {
            EventLog.WriteEntry(Version.ServiceName, eventData, EventLogEntryType.Warning, eventIdDictionary[EventLogEntryType.Warning]);
        }

        public static void Info(string eventData)
        {
            EventLog.WriteEntry(Version.ServiceName, eventData, EventLogEntryType.Information, eventIdDictionary[EventLogEntryType.Information]);
        }
    }
}
