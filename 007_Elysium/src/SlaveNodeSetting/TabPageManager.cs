/*
 * Lets tab pages of a TabControl be hidden and shown again. It keeps every page from the
 * constructor in a list with a visibility flag, and rebuilds the control's page collection from
 * that list after each change. Pages keep their original order because the list is never
 * reordered.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SlaveNodeSetting
{
    class TabPageManager
    {
        private class TabInfo
        {
            public TabPage TabPage { get; set; }
            public bool Visible { get; set; }
        }

        private TabControl tabControl;
        /// <summary>
        /// Captured once in the constructor. Pages added to the control later are not in this list,
        /// so the next rebuild drops them.
        /// </summary>
        private List<TabInfo> tabPages = new List<TabInfo>();
        public TabPageManager(TabControl tabControl)
        {
            this.tabControl = tabControl;
            foreach (TabPage page in tabControl.TabPages)
            {
                tabPages.Add(new TabInfo() { TabPage = page, Visible = true });
            }
        }
        public void HidePage(int index)
        {
            ChangeVisibility(index, false);
        }
        public void HidePage(TabPage tabPage)
        {
            ChangeVisibility(tabPage, false);
        }
        public void ShowPage(int index)
        {
            ChangeVisibility(index, true);
        }
        public void ShowPage(TabPage tabPage)
        {
            ChangeVisibility(tabPage, true);
        }

        public void ChangeVisibility(TabPage tabPage, bool status)
        {
            this.tabPages.ForEach(tabInfo => {
                if (tabInfo.TabPage == tabPage)
                {
                    tabInfo.Visible = status;
                }
            });
            ResetTabPages();
        }
        /// <summary>
        /// The index follows the constructor's order, not the currently visible tabs; out-of-range
        /// indexes are ignored.
        /// </summary>
        public void ChangeVisibility(int index, bool status)
        {
            if (0<= index && index < tabPages.Count)
            {
                tabPages[index].Visible = status;
                ResetTabPages();
            }
        }

        /// <summary>
        /// Clears the control and re-adds only the visible pages. The previous selection is
        /// restored only if that page is still visible; otherwise the control picks the selection.
        /// </summary>
        private void ResetTabPages()
        {
            tabControl.SuspendLayout();
            var selectedTab = this.tabControl.SelectedTab;
            tabControl.TabPages.Clear();
            this.tabPages.ForEach(tabInfo => {
                if (tabInfo.Visible)
                {
                    this.tabControl.TabPages.Add(tabInfo.TabPage);
                }
            });
            tabControl.ResumeLayout();
            if (selectedTab != null && tabPages.Exists(info => info.TabPage == selectedTab && info.Visible))
            {
                this.tabControl.SelectedTab = selectedTab;
            }
        }
    }
}
