/*
 * Keeps every optimizer, adapter and custom component definition in one DataTable, divided by
 * title rows, and exposes two filtered views of it: components not enabled and components enabled.
 * Create loads custom definitions from a folder, fills the table with enabled flags taken from the
 * given ID set, then marks each row installed or not against the module folder. Enable, Disable
 * and the mandatory-configuration flag each change a single row found by definition ID, and the
 * views follow those changes through their row filters. Reload swaps in freshly loaded custom
 * definitions while keeping their enabled state.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elysium.WorkerNodeSetting.Model;
using Elysium.WorkerNodeSetting.Properties;

namespace Elysium.WorkerNodeSetting.ViewModel
{
    /// <summary>
    /// Context object for visualizing Component control.
    /// </summary>
    public class ComponentListViewModel
    {
        public static readonly string ColumnNameComponentDefinitionId = "DefinitionId";
        public static readonly string ColumnNameDisplayName = "DisplayName";
        public static readonly string ColumnNameAllMandatoryConfigurationsConfigured = "AllMandatoryConfigurationsConfigured";
        private static readonly string ColumnNameEnabled = "Enabled";
        private static readonly string ColumnNameInstalled = "Installed";
        private static readonly string ColumnNameType = "Type";
        /// <summary>
        /// Type value stored for custom rows; ReloadCustomComponents finds the rows to replace by
        /// this value.
        /// </summary>
        private static readonly string CustomComponentType = "Custom";
        private readonly E3dsComponentDefinitionStore e3dsComponentStore;
        private readonly DataTable dataTable;
        /// <summary>
        /// Not readonly because ReloadCustomComponents replaces it; FindById searches it alongside
        /// the store's adapters and optimizers.
        /// </summary>
        private IEnumerable<CustomDefinition> customComponents;

        public static ComponentListViewModel Create(E3dsComponentDefinitionStore e3dsComponentStore,
            IEnumerable<string> enabledComponentDefinitionIdSet, string moduleFolderPath, string customComponentFolderPath)
        {
            var customComponents = CustomDefinitionFactory.Load(customComponentFolderPath);
            var viewModel = new ComponentListViewModel(e3dsComponentStore, CreateComponentTable(
                e3dsComponentStore, customComponents, enabledComponentDefinitionIdSet), customComponents);
            // Installed status is filled in only after construction because it goes through
            // FindById, which needs the stored definitions. Until then every row says installed.
            viewModel.UpdateInstalledStatus(moduleFolderPath);
            return viewModel;
        }

        private static DataTable CreateComponentTable(E3dsComponentDefinitionStore e3dsComponentStore, 
            IEnumerable<CustomDefinition> customComponents, IEnumerable<string> enabledComponentDefinitionIds)
        {
            // The set removes duplicate IDs and turns each enabled lookup into a hash check.
            var enabledComponentDefinitionIdSet = enabledComponentDefinitionIds.ToHashSet();
            var dataTable = new DataTable();
            dataTable.Columns.Add(ColumnNameDisplayName, typeof(string)); // 0
            dataTable.Columns.Add(ColumnNameComponentDefinitionId, typeof(string)); // 1
            dataTable.Columns.Add(ColumnNameEnabled, typeof(bool)); // 2
            dataTable.Columns.Add(ColumnNameInstalled, typeof(bool)); // 3
            dataTable.Columns.Add(ColumnNameType, typeof(string)); // 4
            dataTable.Columns.Add(ColumnNameAllMandatoryConfigurationsConfigured, typeof(bool)); // 5

            // Each section starts with a title row that has no definition ID. Sections are added
            // in the order optimizers, adapters, custom components.
            dataTable.Rows.Add(ToRow(dataTable, "----- " + Resources.Optimizer + " -----"));
            foreach (
                var row in
                    e3dsComponentStore.Optimizers.Select(
                        c => ToRow(dataTable, c, enabledComponentDefinitionIdSet.Contains(c.Id))))
                dataTable.Rows.Add(row);

            dataTable.Rows.Add(ToRow(dataTable, "----- " + Resources.Adapter + " -----"));
            foreach (
                var row in
                    e3dsComponentStore.Adapters.Select(
                        c => ToRow(dataTable, c, enabledComponentDefinitionIdSet.Contains(c.Id))))
                dataTable.Rows.Add(row);

            // The custom section comes last, so ReloadCustomComponents can append new custom rows
            // at the end of the table and still have them follow this title.
            dataTable.Rows.Add(ToRow(dataTable, "----- " + Resources.CustomComponent + " -----"));
            foreach (
                var row in
                    customComponents.Select(
                        c => ToRow(dataTable, c, enabledComponentDefinitionIdSet.Contains(c.Id))))
                dataTable.Rows.Add(row);

            return dataTable;
        }

        private static DataRow ToRow(DataTable dataTable, IComponentDefinition definition, string type, bool enabled)
        {
            var row = dataTable.NewRow();
            row[ColumnNameDisplayName] = definition.DisplayName;
            row[ColumnNameComponentDefinitionId] = definition.Id;
            row[ColumnNameEnabled] = enabled;
            // Rows start out as installed and with all mandatory settings configured;
            // UpdateInstalledStatus and UpdateAllMandatoryConfigurationsConfiguredColumn correct
            // these values later.
            row[ColumnNameInstalled] = true;
            row[ColumnNameAllMandatoryConfigurationsConfigured] = true;
            row[ColumnNameType] = type;
            return row;
        }

        private static DataRow ToRow(DataTable dataTable, OptimizerDefinition definition, bool enabled)
        {
            return ToRow(dataTable, definition, "Optimizer", enabled);
        }

        private static DataRow ToRow(DataTable dataTable, AdapterDefinition definition, bool enabled)
        {
            return ToRow(dataTable, definition, "Adapter", enabled);
        }

        private static DataRow ToRow(DataTable dataTable, CustomDefinition definition, bool enabled)
        {
            return ToRow(dataTable, definition, CustomComponentType, enabled);
        }

        /// <summary>
        /// Title rows are never enabled, so they show in DisabledView, and they are marked
        /// installed so they also pass the ShowOnlyInstalledComponents filter. Their Type and
        /// mandatory columns stay unset, which keeps them out of the custom-row Select used on
        /// reload.
        /// </summary>
        private static DataRow ToRow(DataTable dataTable, string title)
        {
            var row = dataTable.NewRow();
            row[ColumnNameDisplayName] = title;
            row[ColumnNameComponentDefinitionId] = null;
            row[ColumnNameEnabled] = false;
            row[ColumnNameInstalled] = true;
            return row;
        }

        private ComponentListViewModel(E3dsComponentDefinitionStore e3dsComponentStore, DataTable dataTable,
            IEnumerable<CustomDefinition> customComponents)
        {
            this.e3dsComponentStore = e3dsComponentStore;
            this.dataTable = dataTable;
            this.customComponents = customComponents;

            // Both views stay live on the table, so changing a row's Enabled cell moves it from
            // one view to the other without rebuilding anything.
            DisabledView = new DataView(dataTable) { RowFilter = ColumnNameEnabled + " = false" };
            EnabledView = new DataView(dataTable) { RowFilter = ColumnNameEnabled + " = true" };
        }

        public DataView DisabledView { get; }
        public DataView EnabledView { get; }

        public IEnumerable<IComponentDefinition> EnabledComponents
        {
            get
            {
                // Title rows are skipped because their Enabled flag is false. An enabled ID that
                // matches no current definition yields null and is dropped. The query runs again
                // on every read.
                return dataTable.AsEnumerable()
                    .Where(row => row.Field<bool>(ColumnNameEnabled))
                    .Select(row => FindById(row.Field<string>(ColumnNameComponentDefinitionId)))
                    .Where(c => c != null);
            }
        }

        /// <summary>
        /// Custom components are reloaded first so that the newly added rows also get their
        /// installed status computed.
        /// </summary>
        public void Reload(string moduleFolderPath, string customComponentFolderPath)
        {
            ReloadCustomComponents(customComponentFolderPath);
            UpdateInstalledStatus(moduleFolderPath);
        }

        public void ShowOnlyInstalledComponents()
        {
            // Narrows only the not-enabled list; enabled components stay visible whether they are
            // installed or not.
            DisabledView.RowFilter = ColumnNameEnabled + " = false AND " + ColumnNameInstalled + " = true";
        }

        public void ShowAll()
        {
            DisabledView.RowFilter = ColumnNameEnabled + " = false";
        }

        public IComponentDefinition Enable(string componentDefinitionId)
        {
            // Only the first row with the ID changes. An unknown ID changes nothing and returns
            // null.
            var row = dataTable.Rows.Cast<DataRow>()
                .FirstOrDefault(r => r.Field<string>(ColumnNameComponentDefinitionId) == componentDefinitionId);
            if (row != null)
            {
                row[ColumnNameEnabled] = true;
                return FindById(componentDefinitionId);
            }
            return null;
        }

        public void Disable(string componentDefinitionId)
        {
            var row = dataTable.Rows.Cast<DataRow>()
                .FirstOrDefault(r => r.Field<string>(ColumnNameComponentDefinitionId) == componentDefinitionId);
            if (row != null)
            {
                row[ColumnNameEnabled] = false;
            }
        }

        public IComponentDefinition FindById(string id)
        {
            // Adapters are searched before optimizers and custom definitions, so when IDs repeat,
            // the first match in that order wins.
            return e3dsComponentStore.Adapters.Cast<IComponentDefinition>()
                .Concat(e3dsComponentStore.Optimizers)
                .Concat(customComponents)
                .FirstOrDefault(c => c.Id == id);
        }

        public void UpdateAllMandatoryConfigurationsConfiguredColumn(string definitionId, bool allMandatoryConfigurationsConfigured)
        {
            var row = dataTable.Rows.Cast<DataRow>()
                .FirstOrDefault(r => r.Field<string>(ColumnNameComponentDefinitionId) == definitionId);
            if (row != null)
            {
                row[ColumnNameAllMandatoryConfigurationsConfigured] = allMandatoryConfigurationsConfigured;
            }
        }

        public ComponentListViewModel Duplicate(string moduleFolderPath, string customComponentFolderPath)
        {
            // Builds a new table from the current enabled IDs. Custom definitions are reloaded
            // from the folder, and the mandatory-configuration flags start over as true.
            return Create(e3dsComponentStore, EnabledComponents.Select(def => def.Id), moduleFolderPath, customComponentFolderPath);
        }

        private void UpdateInstalledStatus(string moduleFolderPath)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                if (row[ColumnNameComponentDefinitionId] != null)
                {
                    var def = FindById(row.Field<string>(ColumnNameComponentDefinitionId));
                    // When no definition is found, the row keeps its current Installed value.
                    if (def != null)
                    {
                        row[ColumnNameInstalled] = def.IsInstalled(moduleFolderPath);
                    }
                }
            }
        }

        private void ReloadCustomComponents(string customComponentFolderPath)
        {
            var enabledCustomComponentIds = new HashSet<string>();
            // The enabled state of each custom row is remembered by ID before the row is marked
            // deleted, so a reloaded definition with the same ID comes back enabled.
            foreach (DataRow row in dataTable.Select(ColumnNameType + " = '" + CustomComponentType + "'"))
            {
                if (row.Field<bool>(ColumnNameEnabled))
                {
                    enabledCustomComponentIds.Add(row.Field<string>(ColumnNameComponentDefinitionId));
                }
                row.Delete();
            }

            customComponents = CustomDefinitionFactory.Load(customComponentFolderPath);
            foreach ( var row in customComponents.Select(c => ToRow(dataTable, c, enabledCustomComponentIds.Contains(c.Id))))
                dataTable.Rows.Add(row);

            // AcceptChanges removes the deleted rows from the table for good. Until then they stay
            // in Rows in the Deleted state, and reading their fields throws.
            dataTable.AcceptChanges();
        }
    }
}
