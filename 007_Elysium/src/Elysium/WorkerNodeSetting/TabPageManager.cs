/*
 * Hides and shows pages of a WinForms TabControl while keeping their original order. The
 * constructor records every page in the control at that moment, each marked visible. Each Show or
 * Hide call flips one entry's flag and then rebuilds the control's page collection from that
 * record, adding only the visible pages, so a re-shown page returns to its original position.
 * Pages added to the control after construction are not recorded and so are not re-added at the
 * next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elysium.WorkerNodeSetting {
    /// <summary>
    /// Managing pages visibility
    /// </summary>
    class TabPageManager {
        private readonly TabControl tabControl;

        /// <summary>
        /// Pages are kept in the control's original order, and index arguments refer to this list
        /// rather than to the pages now shown. For example, index 2 stays the third original page
        /// even while page 0 is hidden.
        /// </summary>
        private readonly List<TabInfo> tabPages = new List<TabInfo>();

        private class TabInfo {
            public TabPage TabPage { get; set; }
            public bool Visible { get; set; }
        }

        public TabPageManager(TabControl tabControl) {
            this.tabControl = tabControl;

            foreach (TabPage tabPage in tabControl.TabPages) {
                tabPages.Add(new TabInfo() {
                    TabPage = tabPage,
                    Visible = true
                });
            }
        }

        /// <summary>
        /// Specify index of page
        /// </summary>
        /// <param name="index">page index</param>
        public void HidePage(int index) {
            ChangeVisibility(index, false);
        }

        /// <summary>
        /// Specify page object
        /// </summary>
        /// <param name="tabPage">page object</param>
        public void HidePage(TabPage tabPage) {
            ChangeVisibility(tabPage, false);
        }

        /// <summary>
        /// Specify index of page
        /// </summary>
        /// <param name="index">page index</param>
        public void ShowPage(int index) {
            ChangeVisibility(index, true);
        }

        /// <summary>
        /// Specify page object
        /// </summary>
        /// <param name="tabPage">page object</param>
        public void ShowPage(TabPage tabPage) {
            ChangeVisibility(tabPage, true);
        }

        /// <summary>
        /// Pages are matched by reference. A page that was not recorded changes no flag but still
        /// causes a rebuild.
        /// </summary>
        public void ChangeVisibility(TabPage tabPage, bool status) {
            tabPages.ForEach(tabInfo => {
                if (tabInfo.TabPage == tabPage) {
                    tabInfo.Visible = status;
                }
            });

            ResetTabPages();
        }

        public void ChangeVisibility(int index, bool status) {
            // An out-of-range index is ignored silently and causes no rebuild.
            if (index >= 0 && index < tabPages.Count) {
                tabPages[index].Visible = status;
                ResetTabPages();
            }
        }

        /// <summary>
        /// Change visibility of page in controller
        /// </summary>
        private void ResetTabPages() {
            tabControl.SuspendLayout();

            // The selection is saved before Clear because clearing the pages loses it.
            var selectedTab = tabControl.SelectedTab;
            tabControl.TabPages.Clear();
            tabPages.ForEach(tabInfo => {
                if (tabInfo.Visible) {
                    tabControl.TabPages.Add(tabInfo.TabPage);
                }
            });

            tabControl.ResumeLayout();

            // The earlier selection is restored only if that page is still visible; otherwise the
            // control keeps whichever page it selected after the rebuild.
            if (null != selectedTab && tabPages.Exists(info => info.TabPage == selectedTab && info.Visible)) {
                tabControl.SelectedTab = selectedTab;
            }

        }
    }
}
