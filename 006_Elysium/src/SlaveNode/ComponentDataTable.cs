/*
 * Keeps the component list in a DataTable with one row per item. Each row carries Enabled and
 * Shown flags, a type label and a custom component service id. Two live DataViews split the rows
 * by Enabled. Hiding works by narrowing the disabled view's row filter to Shown rows rather than
 * by removing rows. Flag changes find rows by their component object, and ComponentDataRow wraps a
 * single row to expose its component and its Shown flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Elysium.SlaveNode
{
    public class ComponentDataRow
    {
        public AsfalisComponent AsfalisComponent { get; private set; }
        private DataRow dataRow;
        public ComponentDataRow(DataRow row)
        {
            dataRow = row;

            // Null when the row holds an item that is not an AsfalisComponent, such as a
            // Separator.
            this.AsfalisComponent = row[ComponentDataTable.ColumnNameComponent] as AsfalisComponent;
        }

        public bool Shown
        {
            // Unboxes the column directly, so a row whose Shown is DBNull would throw. Rows added
            // by AddComponentTableRow always set it.
            get { return (bool)dataRow[ComponentDataTable.ColumnNameShown]; }
            set { dataRow[ComponentDataTable.ColumnNameShown] = value; }
        }
    }

    public class ComponentDataTable : DataTable
    {
        internal static readonly string ColumnNameComponent = "Component";
        internal static readonly string ColumnNameEnabled = "Enabled";
        internal static readonly string ColumnNameShown = "Shown";
        private static readonly string ColumnNameType = "Type";
        private static readonly string ColumnNameCustomComponentServiceId = "CustomComponentServiceId";

        public DataView DisabledView { get; private set; }
        public DataView EnabledView { get; private set; }

        public ComponentDataTable()
        {
            this.Columns.Add(ColumnNameComponent, typeof(ComponentListItem));
            this.Columns.Add(ColumnNameEnabled, typeof(bool));
            this.Columns.Add(ColumnNameShown, typeof(bool));
            this.Columns.Add(ColumnNameType, typeof(string));
            this.Columns.Add(ColumnNameCustomComponentServiceId, typeof(string));

            // The views follow later edits to the Enabled column, so enabling a component moves
            // its row from DisabledView to EnabledView without rebuilding anything.
            DisabledView = new DataView(this);
            DisabledView.RowFilter = ColumnNameEnabled + "= false";
            EnabledView = new DataView(this);
            EnabledView.RowFilter = ColumnNameEnabled + "= true";
        }

        internal void AddComponentTableRow(ComponentListItem component, string customComponentServiceId)
        {
            var newRow = NewRow();
            newRow[ColumnNameComponent] = component;
            // New rows start disabled and shown, so they first appear in DisabledView.
            newRow[ColumnNameEnabled] = false;
            newRow[ColumnNameType] = GetComponentType(component);
            newRow[ColumnNameShown] = true;
            newRow[ColumnNameCustomComponentServiceId] = customComponentServiceId;
            this.Rows.Add(newRow);
        }

        private string GetComponentType(ComponentListItem component)
        {
            if(component is AdapterComponent)
            {
                return "Adapter";
            }
            else if (component is OptimizerComponent)
            {
                return "Optimizer";
            }
            else if (component is CustomComponent)
            {
                return "Custom";
            }
            // Any other item, for example a Separator, gets an empty type.
            return "";
        }

        internal void HideNotInstalledComponents()
        {
            // Only DisabledView is narrowed. Rows with Shown false stay in the table, and
            // EnabledView still lists enabled rows whatever their Shown flag.
            DisabledView.RowFilter = string.Format("{0} = false AND {1} = true", ColumnNameEnabled, ColumnNameShown);
        }

        internal void ShowHiddenComponents()
        {
            // Restores the original filter and leaves the Shown values as they are, so a later
            // HideNotInstalledComponents hides the same rows again.
            DisabledView.RowFilter = string.Format("{0} = false", ColumnNameEnabled);
        }

        internal void HideDisabledComponent(AsfalisComponent asfalisComponent)
        {
            ForEachAsfalisComponent(asfalisComponent, (row) =>
            {
                row[ColumnNameShown] = false;
            });
        }

        internal void ShowHiddenComponent(AsfalisComponent asfalisComponent)
        {
            ForEachAsfalisComponent(asfalisComponent, (row) =>
            {
                row[ColumnNameShown] = true;
            });
        }

        internal void EnableAsfalisComponent(AsfalisComponent asfalisComponent)
        {
            ForEachAsfalisComponent(asfalisComponent, (row) =>
            {
                row[ColumnNameEnabled] = true;
            });
        }

        internal void DisableAsfalisComponent(AsfalisComponent asfalisComponent)
        {
            ForEachAsfalisComponent(asfalisComponent, (row) =>
            {
                row[ColumnNameEnabled] = false;
            });
        }

        internal List<ComponentDataRow> CustomComponentRows
        {
            get
            {
                // Selects rows with a non-empty service id and wraps each one in a new
                // ComponentDataRow.
                return Select(ColumnNameCustomComponentServiceId + " <> ''").ToList().ConvertAll((row) =>
                {
                    return new ComponentDataRow(row);
                });
            }
        }

        internal List<ComponentDataRow> FindCustomComponentRowsByServiceId(string serviceId)
        {
            // Single quotes are doubled so the id stays a literal in the filter expression; for
            // example, a'b becomes 'a''b'. A null id turns into '' and matches rows with an empty
            // id.
            string filter = string.Format("{0} = '{1}'", ColumnNameCustomComponentServiceId, serviceId?.Replace("'", "''"));
            return Select(filter).ToList().ConvertAll((row) =>
            {
                return new ComponentDataRow(row);
            });
        }

        internal void ForEachAsfalisComponent(Action<ComponentDataRow> action)
        {
            foreach (var item in this.Rows)
            {
                var row = new ComponentDataRow((DataRow)item);
                // Skips rows holding no AsfalisComponent, such as separators.
                if (row.AsfalisComponent == null)
                    continue;
                action(row);
            }
        }

        private void ForEachAsfalisComponent(AsfalisComponent asfalisComponent, Action<DataRow> action)
        {
            // A null component changes nothing, even for rows whose component is null.
            if (asfalisComponent == null)
                return;

            foreach (DataRow row in this.Rows)
            {
                if (row[ColumnNameComponent] as AsfalisComponent != asfalisComponent)
                    continue;
                action(row);
            }
        }
    }
}
