/*
 * Presents a worker-node settings editor: a tree lists worker nodes, the tab pages edit the
 * selected node, and every command is handed to MainDialogViewModel. The constructor only builds
 * the controls; BindViewModel must run before the form is used, because nearly every handler reads
 * mainDialogViewModel. Each worker tree node carries its view model's Guid string in Tag, and
 * selecting one calls ChangeWorkerNodeSelection and then rebinds the editing controls to
 * SelectedWorkerNode. A one-second timer copies status text, progress and per-node state images
 * from the view model. Closing asks for confirmation only when the view model reports edits and no
 * button has already decided the outcome.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Elysium.WorkerNodeSetting.Properties;
using Elysium.WorkerNodeSetting.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.ComponentModel.Design.Serialization;
using System.Data;

namespace Elysium.WorkerNodeSetting.View
{
	/// <summary>
	/// Windows Forms view whose state lives in MainDialogViewModel; the form keeps only the tree
	/// and binding bookkeeping needed to mirror it.
	/// </summary>
	public class MainDialog : Form
	{
		#region WindowsFormsDesigner

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			// components owns the context menu, the monitoring timer and the error provider, all
			// created with it as container.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.StatusStrip statusStrip;

		private System.Windows.Forms.SplitContainer splitContainerH;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogAsfalisModuleFolder;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOk;

		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;

		private System.Windows.Forms.ToolStripMenuItem nodeToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem newNodeToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.SplitContainer splitContainerV;
		private System.Windows.Forms.Button buttonApply;
		/// <summary>
		/// Attached to every worker tree node by CreateNodeTreeNode, so right-clicking a node opens
		/// this menu.
		/// </summary>
		private ContextMenuStrip contextMenuStripNode;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripMenuItem deleteNodeToolStripMenuItem;
		/// <summary>
		/// Interval 1000 ms, Tick runs Timer_Tick; started only in BindViewModel.
		/// </summary>
		private System.Windows.Forms.Timer timerMonitoringWorkerNode;
		private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem japaneseToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		/// <summary>
		/// Starts checked; buttonUpdateSelectableList.Enabled is data-bound to its Checked state.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem showOnlyInstalledToolStripMenuItem;
		/// <summary>
		/// Starts unchecked, matching the advanced page being hidden by InitializeTabPageManager.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem showAdvancedSettingToolStripMenuItem;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogCustomComponentFolder;
		private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem runToolStripMenuItem;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
		private System.Windows.Forms.ToolStripMenuItem duplicateToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem duplicateNodeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem workerConfigurationToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem openLogFileToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem openLogFileNodeToolStripMenuItem;
		private ToolStripMenuItem startAllToolStripMenuItem;
		private ToolStripMenuItem stopAllToolStripMenuItem;
		/// <summary>
		/// Shows the listen-port validation error; the designer also uses it to align error icons
		/// on many controls.
		/// </summary>
		private ErrorProvider errorProviderListenPort;
		private ToolStripMenuItem importToolStripMenuItem;
		private ToolStripMenuItem serviceToolStripMenuItem;
		private ToolStripMenuItem createServiceToolStripMenuItem;
		private ToolStripMenuItem deleteServiceToolStripMenuItem;
		private ToolStripMenuItem runServiceToolStripMenuItem;
		private ToolStripMenuItem stopServiceToolStripMenuItem;
		/// <summary>
		/// Holds one root node loaded from resources; worker nodes are added as its children.
		/// </summary>
		public TreeView treeViewNode;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutProductToolStripMenuItem;
		private TabControl tabControl;
		private TabPage pageCommon;
		private GroupBox groupBoxWorkerNode;
		private TextBox textBoxListenPort;
		private Label labelListenPort;
		private Label labelLabel;
		private TextBox textBoxLabel;
		private TabPage pageElysiumComponent;
		private Button buttonUpdateSelectableList;
		private Label labelComponentListUsage;
		private Button buttonEditCadInfo;
		private Label labelEnabled;
		private Label labelDisabled;
		private Button buttonDisableComponent;
		private Button buttonEnableComponent;
		/// <summary>
		/// Owner-drawn with multi-selection; double-click opens the CAD info dialog, the same as
		/// the button.
		/// </summary>
		private ListBox listBoxEnabled;
		/// <summary>
		/// Multi-selection; double-click moves the selected components to the enabled list.
		/// </summary>
		private ListBox listBoxDisabled;
		private GroupBox groupBoxAsfalisCommon;
		private Button buttonAsfalisModuleFolderBrowser;
		private TextBox textBoxAsfalisModuleFolder;
		private Label labelAsfalisFolder;
		private TabPage pageAdvancedSetting;
		private GroupBox groupBoxCommon;
		private Button buttonNewEnvironmentVariable;
		private Button buttonDeleteEnvironmentVariable;
		/// <summary>
		/// Rebound to the selected node's EnvironmentVariables each time the selection changes.
		/// </summary>
		private DataGridView dataGridViewEnvironmentVariable;
		private GroupBox groupBoxCustomComponent;
		private Label labelCustomComponentFolder;
		private TextBox textBoxCustomComponentFolder;
		private Button buttonCustomComponentFolderBrowser;
		/// <summary>
		/// DropDownList style, so only the three resource-supplied items can be chosen.
		/// </summary>
		private ComboBox comboBoxLogLevel;
		private Label labelEnvironmentVariable;
		private Label labelLogLevel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainDialog));
			this.splitContainerH = new System.Windows.Forms.SplitContainer();
			this.treeViewNode = new System.Windows.Forms.TreeView();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.pageCommon = new System.Windows.Forms.TabPage();
			this.groupBoxWorkerNode = new System.Windows.Forms.GroupBox();
			this.textBoxListenPort = new System.Windows.Forms.TextBox();
			this.labelListenPort = new System.Windows.Forms.Label();
			this.labelLabel = new System.Windows.Forms.Label();
			this.textBoxLabel = new System.Windows.Forms.TextBox();
			this.pageElysiumComponent = new System.Windows.Forms.TabPage();
			this.buttonUpdateSelectableList = new System.Windows.Forms.Button();
			this.labelComponentListUsage = new System.Windows.Forms.Label();
			this.buttonEditCadInfo = new System.Windows.Forms.Button();
			this.labelEnabled = new System.Windows.Forms.Label();
			this.labelDisabled = new System.Windows.Forms.Label();
			this.buttonDisableComponent = new System.Windows.Forms.Button();
			this.buttonEnableComponent = new System.Windows.Forms.Button();
			this.listBoxEnabled = new System.Windows.Forms.ListBox();
			this.listBoxDisabled = new System.Windows.Forms.ListBox();
			this.groupBoxAsfalisCommon = new System.Windows.Forms.GroupBox();
			this.buttonAsfalisModuleFolderBrowser = new System.Windows.Forms.Button();
			this.textBoxAsfalisModuleFolder = new System.Windows.Forms.TextBox();
			this.labelAsfalisFolder = new System.Windows.Forms.Label();
			this.pageAdvancedSetting = new System.Windows.Forms.TabPage();
			this.groupBoxCommon = new System.Windows.Forms.GroupBox();
			this.labelLogLevel = new System.Windows.Forms.Label();
			this.comboBoxLogLevel = new System.Windows.Forms.ComboBox();
			this.buttonNewEnvironmentVariable = new System.Windows.Forms.Button();
			this.buttonDeleteEnvironmentVariable = new System.Windows.Forms.Button();
			this.labelEnvironmentVariable = new System.Windows.Forms.Label();
			this.dataGridViewEnvironmentVariable = new System.Windows.Forms.DataGridView();
			this.groupBoxCustomComponent = new System.Windows.Forms.GroupBox();
			this.labelCustomComponentFolder = new System.Windows.Forms.Label();
			this.textBoxCustomComponentFolder = new System.Windows.Forms.TextBox();
			this.buttonCustomComponentFolderBrowser = new System.Windows.Forms.Button();
			this.splitContainerV = new System.Windows.Forms.SplitContainer();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.contextMenuStripNode = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.openLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.duplicateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.japaneseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.workerConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.duplicateNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.openLogFileNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showOnlyInstalledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showAdvancedSettingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.createServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutProductToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.folderBrowserDialogAsfalisModuleFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.timerMonitoringWorkerNode = new System.Windows.Forms.Timer(this.components);
			this.folderBrowserDialogCustomComponentFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.errorProviderListenPort = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerH)).BeginInit();
			this.splitContainerH.Panel1.SuspendLayout();
			this.splitContainerH.Panel2.SuspendLayout();
			this.splitContainerH.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.pageCommon.SuspendLayout();
			this.groupBoxWorkerNode.SuspendLayout();
			this.pageElysiumComponent.SuspendLayout();
			this.groupBoxAsfalisCommon.SuspendLayout();
			this.pageAdvancedSetting.SuspendLayout();
			this.groupBoxCommon.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewEnvironmentVariable)).BeginInit();
			this.groupBoxCustomComponent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerV)).BeginInit();
			this.splitContainerV.Panel1.SuspendLayout();
			this.splitContainerV.Panel2.SuspendLayout();
			this.splitContainerV.SuspendLayout();
			this.contextMenuStripNode.SuspendLayout();
			this.menuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderListenPort)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainerH
			// 
			resources.ApplyResources(this.splitContainerH, "splitContainerH");
			this.splitContainerH.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.errorProviderListenPort.SetIconAlignment(this.splitContainerH, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("splitContainerH.IconAlignment"))));
			this.splitContainerH.Name = "splitContainerH";
			// 
			// splitContainerH.Panel1
			// 
			this.splitContainerH.Panel1.Controls.Add(this.treeViewNode);
			this.errorProviderListenPort.SetIconAlignment(this.splitContainerH.Panel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("splitContainerH.Panel1.IconAlignment"))));
			// 
			// splitContainerH.Panel2
			// 
			this.splitContainerH.Panel2.Controls.Add(this.tabControl);
			this.errorProviderListenPort.SetIconAlignment(this.splitContainerH.Panel2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("splitContainerH.Panel2.IconAlignment"))));
			resources.ApplyResources(this.splitContainerH.Panel2, "splitContainerH.Panel2");
			// 
			// treeViewNode
			// 
			resources.ApplyResources(this.treeViewNode, "treeViewNode");
			this.errorProviderListenPort.SetIconAlignment(this.treeViewNode, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("treeViewNode.IconAlignment"))));
			this.treeViewNode.ItemHeight = 20;
			this.treeViewNode.Name = "treeViewNode";
			this.treeViewNode.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewNode.Nodes")))});
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.pageCommon);
			this.tabControl.Controls.Add(this.pageElysiumComponent);
			this.tabControl.Controls.Add(this.pageAdvancedSetting);
			resources.ApplyResources(this.tabControl, "tabControl");
			this.errorProviderListenPort.SetIconAlignment(this.tabControl, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tabControl.IconAlignment"))));
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// pageCommon
			// 
			this.pageCommon.Controls.Add(this.groupBoxWorkerNode);
			resources.ApplyResources(this.pageCommon, "pageCommon");
			this.pageCommon.Name = "pageCommon";
			this.pageCommon.UseVisualStyleBackColor = true;
			// 
			// groupBoxWorkerNode
			// 
			this.groupBoxWorkerNode.Controls.Add(this.textBoxListenPort);
			this.groupBoxWorkerNode.Controls.Add(this.labelListenPort);
			this.groupBoxWorkerNode.Controls.Add(this.labelLabel);
			this.groupBoxWorkerNode.Controls.Add(this.textBoxLabel);
			this.errorProviderListenPort.SetIconAlignment(this.groupBoxWorkerNode, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxWorkerNode.IconAlignment"))));
			resources.ApplyResources(this.groupBoxWorkerNode, "groupBoxWorkerNode");
			this.groupBoxWorkerNode.Name = "groupBoxWorkerNode";
			this.groupBoxWorkerNode.TabStop = false;
			// 
			// textBoxListenPort
			// 
			this.errorProviderListenPort.SetIconAlignment(this.textBoxListenPort, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxListenPort.IconAlignment"))));
			resources.ApplyResources(this.textBoxListenPort, "textBoxListenPort");
			this.textBoxListenPort.Name = "textBoxListenPort";
			// 
			// labelListenPort
			// 
			resources.ApplyResources(this.labelListenPort, "labelListenPort");
			this.errorProviderListenPort.SetIconAlignment(this.labelListenPort, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelListenPort.IconAlignment"))));
			this.labelListenPort.Name = "labelListenPort";
			// 
			// labelLabel
			// 
			this.errorProviderListenPort.SetIconAlignment(this.labelLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelLabel.IconAlignment"))));
			resources.ApplyResources(this.labelLabel, "labelLabel");
			this.labelLabel.Name = "labelLabel";
			// 
			// textBoxLabel
			// 
			this.errorProviderListenPort.SetIconAlignment(this.textBoxLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxLabel.IconAlignment"))));
			resources.ApplyResources(this.textBoxLabel, "textBoxLabel");
			this.textBoxLabel.Name = "textBoxLabel";
			// 
			// pageElysiumComponent
			// 
			this.pageElysiumComponent.Controls.Add(this.buttonUpdateSelectableList);
			this.pageElysiumComponent.Controls.Add(this.labelComponentListUsage);
			this.pageElysiumComponent.Controls.Add(this.buttonEditCadInfo);
			this.pageElysiumComponent.Controls.Add(this.labelEnabled);
			this.pageElysiumComponent.Controls.Add(this.labelDisabled);
			this.pageElysiumComponent.Controls.Add(this.buttonDisableComponent);
			this.pageElysiumComponent.Controls.Add(this.buttonEnableComponent);
			this.pageElysiumComponent.Controls.Add(this.listBoxEnabled);
			this.pageElysiumComponent.Controls.Add(this.listBoxDisabled);
			this.pageElysiumComponent.Controls.Add(this.groupBoxAsfalisCommon);
			resources.ApplyResources(this.pageElysiumComponent, "pageElysiumComponent");
			this.pageElysiumComponent.Name = "pageElysiumComponent";
			this.pageElysiumComponent.UseVisualStyleBackColor = true;
			// 
			// buttonUpdateSelectableList
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonUpdateSelectableList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonUpdateSelectableList.IconAlignment"))));
			resources.ApplyResources(this.buttonUpdateSelectableList, "buttonUpdateSelectableList");
			this.buttonUpdateSelectableList.Name = "buttonUpdateSelectableList";
			this.buttonUpdateSelectableList.UseVisualStyleBackColor = true;
			this.buttonUpdateSelectableList.Click += new System.EventHandler(this.ButtonUpdateSelectableList_Click);
			// 
			// labelComponentListUsage
			// 
			resources.ApplyResources(this.labelComponentListUsage, "labelComponentListUsage");
			this.errorProviderListenPort.SetIconAlignment(this.labelComponentListUsage, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelComponentListUsage.IconAlignment"))));
			this.labelComponentListUsage.Name = "labelComponentListUsage";
			// 
			// buttonEditCadInfo
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonEditCadInfo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonEditCadInfo.IconAlignment"))));
			resources.ApplyResources(this.buttonEditCadInfo, "buttonEditCadInfo");
			this.buttonEditCadInfo.Name = "buttonEditCadInfo";
			this.buttonEditCadInfo.UseVisualStyleBackColor = true;
			this.buttonEditCadInfo.Click += new System.EventHandler(this.ButtonEditCadInfo_Click);
			// 
			// labelEnabled
			// 
			resources.ApplyResources(this.labelEnabled, "labelEnabled");
			this.errorProviderListenPort.SetIconAlignment(this.labelEnabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelEnabled.IconAlignment"))));
			this.labelEnabled.Name = "labelEnabled";
			// 
			// labelDisabled
			// 
			resources.ApplyResources(this.labelDisabled, "labelDisabled");
			this.errorProviderListenPort.SetIconAlignment(this.labelDisabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelDisabled.IconAlignment"))));
			this.labelDisabled.Name = "labelDisabled";
			// 
			// buttonDisableComponent
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonDisableComponent, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonDisableComponent.IconAlignment"))));
			resources.ApplyResources(this.buttonDisableComponent, "buttonDisableComponent");
			this.buttonDisableComponent.Name = "buttonDisableComponent";
			this.buttonDisableComponent.UseVisualStyleBackColor = true;
			this.buttonDisableComponent.Click += new System.EventHandler(this.ButtonDisableComponent_Click);
			// 
			// buttonEnableComponent
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonEnableComponent, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonEnableComponent.IconAlignment"))));
			resources.ApplyResources(this.buttonEnableComponent, "buttonEnableComponent");
			this.buttonEnableComponent.Name = "buttonEnableComponent";
			this.buttonEnableComponent.UseVisualStyleBackColor = true;
			this.buttonEnableComponent.Click += new System.EventHandler(this.ButtonEnableComponent_Click);
			// 
			// listBoxEnabled
			// 
			this.listBoxEnabled.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBoxEnabled.FormattingEnabled = true;
			this.errorProviderListenPort.SetIconAlignment(this.listBoxEnabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("listBoxEnabled.IconAlignment"))));
			resources.ApplyResources(this.listBoxEnabled, "listBoxEnabled");
			this.listBoxEnabled.Name = "listBoxEnabled";
			this.listBoxEnabled.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxEnabled.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBoxEnabled_DrawItem);
			this.listBoxEnabled.SelectedValueChanged += new System.EventHandler(this.ListBoxEnabled_SelectedValueChanged);
			this.listBoxEnabled.DoubleClick += new System.EventHandler(this.ButtonEditCadInfo_Click);
			// 
			// listBoxDisabled
			// 
			this.listBoxDisabled.FormattingEnabled = true;
			this.errorProviderListenPort.SetIconAlignment(this.listBoxDisabled, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("listBoxDisabled.IconAlignment"))));
			resources.ApplyResources(this.listBoxDisabled, "listBoxDisabled");
			this.listBoxDisabled.Name = "listBoxDisabled";
			this.listBoxDisabled.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxDisabled.DoubleClick += new System.EventHandler(this.ButtonEnableComponent_Click);
			// 
			// groupBoxAsfalisCommon
			// 
			this.groupBoxAsfalisCommon.Controls.Add(this.buttonAsfalisModuleFolderBrowser);
			this.groupBoxAsfalisCommon.Controls.Add(this.textBoxAsfalisModuleFolder);
			this.groupBoxAsfalisCommon.Controls.Add(this.labelAsfalisFolder);
			resources.ApplyResources(this.groupBoxAsfalisCommon, "groupBoxAsfalisCommon");
			this.groupBoxAsfalisCommon.Name = "groupBoxAsfalisCommon";
			this.groupBoxAsfalisCommon.TabStop = false;
			// 
			// buttonAsfalisModuleFolderBrowser
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonAsfalisModuleFolderBrowser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonAsfalisModuleFolderBrowser.IconAlignment"))));
			resources.ApplyResources(this.buttonAsfalisModuleFolderBrowser, "buttonAsfalisModuleFolderBrowser");
			this.buttonAsfalisModuleFolderBrowser.Name = "buttonAsfalisModuleFolderBrowser";
			this.buttonAsfalisModuleFolderBrowser.UseVisualStyleBackColor = true;
			this.buttonAsfalisModuleFolderBrowser.Click += new System.EventHandler(this.ButtonAsfalisModuleFolderBrowser_Click);
			// 
			// textBoxAsfalisModuleFolder
			// 
			this.errorProviderListenPort.SetIconAlignment(this.textBoxAsfalisModuleFolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxAsfalisModuleFolder.IconAlignment"))));
			resources.ApplyResources(this.textBoxAsfalisModuleFolder, "textBoxAsfalisModuleFolder");
			this.textBoxAsfalisModuleFolder.Name = "textBoxAsfalisModuleFolder";
			// 
			// labelAsfalisFolder
			// 
			resources.ApplyResources(this.labelAsfalisFolder, "labelAsfalisFolder");
			this.errorProviderListenPort.SetIconAlignment(this.labelAsfalisFolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelAsfalisFolder.IconAlignment"))));
			this.labelAsfalisFolder.Name = "labelAsfalisFolder";
			// 
			// pageAdvancedSetting
			// 
			this.pageAdvancedSetting.Controls.Add(this.groupBoxCommon);
			this.pageAdvancedSetting.Controls.Add(this.groupBoxCustomComponent);
			resources.ApplyResources(this.pageAdvancedSetting, "pageAdvancedSetting");
			this.pageAdvancedSetting.Name = "pageAdvancedSetting";
			this.pageAdvancedSetting.UseVisualStyleBackColor = true;
			// 
			// groupBoxCommon
			// 
			this.groupBoxCommon.Controls.Add(this.labelLogLevel);
			this.groupBoxCommon.Controls.Add(this.comboBoxLogLevel);
			this.groupBoxCommon.Controls.Add(this.buttonNewEnvironmentVariable);
			this.groupBoxCommon.Controls.Add(this.buttonDeleteEnvironmentVariable);
			this.groupBoxCommon.Controls.Add(this.labelEnvironmentVariable);
			this.groupBoxCommon.Controls.Add(this.dataGridViewEnvironmentVariable);
			this.errorProviderListenPort.SetIconAlignment(this.groupBoxCommon, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxCommon.IconAlignment"))));
			resources.ApplyResources(this.groupBoxCommon, "groupBoxCommon");
			this.groupBoxCommon.Name = "groupBoxCommon";
			this.groupBoxCommon.TabStop = false;
			// 
			// labelLogLevel
			// 
			resources.ApplyResources(this.labelLogLevel, "labelLogLevel");
			this.labelLogLevel.Name = "labelLogLevel";
			// 
			// comboBoxLogLevel
			// 
			this.comboBoxLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxLogLevel.FormattingEnabled = true;
			this.comboBoxLogLevel.Items.AddRange(new object[] {
            resources.GetString("comboBoxLogLevel.Items"),
            resources.GetString("comboBoxLogLevel.Items1"),
            resources.GetString("comboBoxLogLevel.Items2")});
			resources.ApplyResources(this.comboBoxLogLevel, "comboBoxLogLevel");
			this.comboBoxLogLevel.Name = "comboBoxLogLevel";
			// 
			// buttonNewEnvironmentVariable
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonNewEnvironmentVariable, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonNewEnvironmentVariable.IconAlignment"))));
			resources.ApplyResources(this.buttonNewEnvironmentVariable, "buttonNewEnvironmentVariable");
			this.buttonNewEnvironmentVariable.Name = "buttonNewEnvironmentVariable";
			this.buttonNewEnvironmentVariable.UseVisualStyleBackColor = true;
			// 
			// buttonDeleteEnvironmentVariable
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonDeleteEnvironmentVariable, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonDeleteEnvironmentVariable.IconAlignment"))));
			resources.ApplyResources(this.buttonDeleteEnvironmentVariable, "buttonDeleteEnvironmentVariable");
			this.buttonDeleteEnvironmentVariable.Name = "buttonDeleteEnvironmentVariable";
			this.buttonDeleteEnvironmentVariable.UseVisualStyleBackColor = true;
			// 
			// labelEnvironmentVariable
			// 
			resources.ApplyResources(this.labelEnvironmentVariable, "labelEnvironmentVariable");
			this.errorProviderListenPort.SetIconAlignment(this.labelEnvironmentVariable, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelEnvironmentVariable.IconAlignment"))));
			this.labelEnvironmentVariable.Name = "labelEnvironmentVariable";
			// 
			// dataGridViewEnvironmentVariable
			// 
			this.dataGridViewEnvironmentVariable.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridViewEnvironmentVariable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridViewEnvironmentVariable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.errorProviderListenPort.SetIconAlignment(this.dataGridViewEnvironmentVariable, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("dataGridViewEnvironmentVariable.IconAlignment"))));
			resources.ApplyResources(this.dataGridViewEnvironmentVariable, "dataGridViewEnvironmentVariable");
			this.dataGridViewEnvironmentVariable.Name = "dataGridViewEnvironmentVariable";
			this.dataGridViewEnvironmentVariable.RowTemplate.Height = 20;
			// 
			// groupBoxCustomComponent
			// 
			this.groupBoxCustomComponent.Controls.Add(this.labelCustomComponentFolder);
			this.groupBoxCustomComponent.Controls.Add(this.textBoxCustomComponentFolder);
			this.groupBoxCustomComponent.Controls.Add(this.buttonCustomComponentFolderBrowser);
			this.errorProviderListenPort.SetIconAlignment(this.groupBoxCustomComponent, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxCustomComponent.IconAlignment"))));
			resources.ApplyResources(this.groupBoxCustomComponent, "groupBoxCustomComponent");
			this.groupBoxCustomComponent.Name = "groupBoxCustomComponent";
			this.groupBoxCustomComponent.TabStop = false;
			// 
			// labelCustomComponentFolder
			// 
			resources.ApplyResources(this.labelCustomComponentFolder, "labelCustomComponentFolder");
			this.errorProviderListenPort.SetIconAlignment(this.labelCustomComponentFolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelCustomComponentFolder.IconAlignment"))));
			this.labelCustomComponentFolder.Name = "labelCustomComponentFolder";
			// 
			// textBoxCustomComponentFolder
			// 
			this.errorProviderListenPort.SetIconAlignment(this.textBoxCustomComponentFolder, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxCustomComponentFolder.IconAlignment"))));
			resources.ApplyResources(this.textBoxCustomComponentFolder, "textBoxCustomComponentFolder");
			this.textBoxCustomComponentFolder.Name = "textBoxCustomComponentFolder";
			// 
			// buttonCustomComponentFolderBrowser
			// 
			this.errorProviderListenPort.SetIconAlignment(this.buttonCustomComponentFolderBrowser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonCustomComponentFolderBrowser.IconAlignment"))));
			resources.ApplyResources(this.buttonCustomComponentFolderBrowser, "buttonCustomComponentFolderBrowser");
			this.buttonCustomComponentFolderBrowser.Name = "buttonCustomComponentFolderBrowser";
			this.buttonCustomComponentFolderBrowser.UseVisualStyleBackColor = true;
			// 
			// splitContainerV
			// 
			resources.ApplyResources(this.splitContainerV, "splitContainerV");
			this.splitContainerV.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainerV.Name = "splitContainerV";
			// 
			// splitContainerV.Panel1
			// 
			this.splitContainerV.Panel1.Controls.Add(this.splitContainerH);
			this.errorProviderListenPort.SetIconAlignment(this.splitContainerV.Panel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("splitContainerV.Panel1.IconAlignment"))));
			// 
			// splitContainerV.Panel2
			// 
			this.splitContainerV.Panel2.Controls.Add(this.buttonApply);
			this.splitContainerV.Panel2.Controls.Add(this.buttonOk);
			this.splitContainerV.Panel2.Controls.Add(this.buttonCancel);
			// 
			// buttonApply
			// 
			resources.ApplyResources(this.buttonApply, "buttonApply");
			this.errorProviderListenPort.SetIconAlignment(this.buttonApply, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonApply.IconAlignment"))));
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.UseVisualStyleBackColor = true;
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.errorProviderListenPort.SetIconAlignment(this.buttonOk, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonOk.IconAlignment"))));
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.errorProviderListenPort.SetIconAlignment(this.buttonCancel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonCancel.IconAlignment"))));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// contextMenuStripNode
			// 
			this.errorProviderListenPort.SetIconAlignment(this.contextMenuStripNode, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("contextMenuStripNode.IconAlignment"))));
			this.contextMenuStripNode.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.contextMenuStripNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.toolStripSeparator5,
            this.openLogFileToolStripMenuItem,
            this.toolStripSeparator2,
            this.duplicateToolStripMenuItem,
            this.toolStripSeparator3,
            this.deleteToolStripMenuItem});
			this.contextMenuStripNode.Name = "contextMenuStripNode";
			resources.ApplyResources(this.contextMenuStripNode, "contextMenuStripNode");
			// 
			// startToolStripMenuItem
			// 
			this.startToolStripMenuItem.Name = "startToolStripMenuItem";
			resources.ApplyResources(this.startToolStripMenuItem, "startToolStripMenuItem");
			// 
			// stopToolStripMenuItem
			// 
			this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
			resources.ApplyResources(this.stopToolStripMenuItem, "stopToolStripMenuItem");
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// openLogFileToolStripMenuItem
			// 
			this.openLogFileToolStripMenuItem.Name = "openLogFileToolStripMenuItem";
			resources.ApplyResources(this.openLogFileToolStripMenuItem, "openLogFileToolStripMenuItem");
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// duplicateToolStripMenuItem
			// 
			this.duplicateToolStripMenuItem.Name = "duplicateToolStripMenuItem";
			resources.ApplyResources(this.duplicateToolStripMenuItem, "duplicateToolStripMenuItem");
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			// 
			// menuStrip
			// 
			this.errorProviderListenPort.SetIconAlignment(this.menuStrip, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("menuStrip.IconAlignment"))));
			this.menuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.nodeToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.runToolStripMenuItem,
            this.serviceToolStripMenuItem,
            this.helpToolStripMenuItem});
			resources.ApplyResources(this.menuStrip, "menuStrip");
			this.menuStrip.Name = "menuStrip";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importToolStripMenuItem,
            this.languageToolStripMenuItem,
            this.toolStripSeparator1,
            this.workerConfigurationToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			// 
			// importToolStripMenuItem
			// 
			this.importToolStripMenuItem.Name = "importToolStripMenuItem";
			resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
			// 
			// languageToolStripMenuItem
			// 
			this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishToolStripMenuItem,
            this.japaneseToolStripMenuItem});
			this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
			resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
			// 
			// englishToolStripMenuItem
			// 
			this.englishToolStripMenuItem.CheckOnClick = true;
			this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
			resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
			// 
			// japaneseToolStripMenuItem
			// 
			this.japaneseToolStripMenuItem.CheckOnClick = true;
			this.japaneseToolStripMenuItem.Name = "japaneseToolStripMenuItem";
			resources.ApplyResources(this.japaneseToolStripMenuItem, "japaneseToolStripMenuItem");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// workerConfigurationToolStripMenuItem
			// 
			this.workerConfigurationToolStripMenuItem.Name = "workerConfigurationToolStripMenuItem";
			resources.ApplyResources(this.workerConfigurationToolStripMenuItem, "workerConfigurationToolStripMenuItem");
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			// 
			// nodeToolStripMenuItem
			// 
			this.nodeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newNodeToolStripMenuItem,
            this.duplicateNodeToolStripMenuItem,
            this.deleteNodeToolStripMenuItem,
            this.toolStripSeparator6,
            this.openLogFileNodeToolStripMenuItem});
			this.nodeToolStripMenuItem.Name = "nodeToolStripMenuItem";
			resources.ApplyResources(this.nodeToolStripMenuItem, "nodeToolStripMenuItem");
			// 
			// newNodeToolStripMenuItem
			// 
			this.newNodeToolStripMenuItem.Name = "newNodeToolStripMenuItem";
			resources.ApplyResources(this.newNodeToolStripMenuItem, "newNodeToolStripMenuItem");
			// 
			// duplicateNodeToolStripMenuItem
			// 
			this.duplicateNodeToolStripMenuItem.Name = "duplicateNodeToolStripMenuItem";
			resources.ApplyResources(this.duplicateNodeToolStripMenuItem, "duplicateNodeToolStripMenuItem");
			// 
			// deleteNodeToolStripMenuItem
			// 
			this.deleteNodeToolStripMenuItem.Name = "deleteNodeToolStripMenuItem";
			resources.ApplyResources(this.deleteNodeToolStripMenuItem, "deleteNodeToolStripMenuItem");
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// openLogFileNodeToolStripMenuItem
			// 
			this.openLogFileNodeToolStripMenuItem.Name = "openLogFileNodeToolStripMenuItem";
			resources.ApplyResources(this.openLogFileNodeToolStripMenuItem, "openLogFileNodeToolStripMenuItem");
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showOnlyInstalledToolStripMenuItem,
            this.showAdvancedSettingToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
			// 
			// showOnlyInstalledToolStripMenuItem
			// 
			this.showOnlyInstalledToolStripMenuItem.Checked = true;
			this.showOnlyInstalledToolStripMenuItem.CheckOnClick = true;
			this.showOnlyInstalledToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.showOnlyInstalledToolStripMenuItem.Name = "showOnlyInstalledToolStripMenuItem";
			resources.ApplyResources(this.showOnlyInstalledToolStripMenuItem, "showOnlyInstalledToolStripMenuItem");
			// 
			// showAdvancedSettingToolStripMenuItem
			// 
			this.showAdvancedSettingToolStripMenuItem.CheckOnClick = true;
			this.showAdvancedSettingToolStripMenuItem.Name = "showAdvancedSettingToolStripMenuItem";
			resources.ApplyResources(this.showAdvancedSettingToolStripMenuItem, "showAdvancedSettingToolStripMenuItem");
			// 
			// runToolStripMenuItem
			// 
			this.runToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startAllToolStripMenuItem,
            this.stopAllToolStripMenuItem});
			this.runToolStripMenuItem.Name = "runToolStripMenuItem";
			resources.ApplyResources(this.runToolStripMenuItem, "runToolStripMenuItem");
			// 
			// startAllToolStripMenuItem
			// 
			this.startAllToolStripMenuItem.Name = "startAllToolStripMenuItem";
			resources.ApplyResources(this.startAllToolStripMenuItem, "startAllToolStripMenuItem");
			// 
			// stopAllToolStripMenuItem
			// 
			this.stopAllToolStripMenuItem.Name = "stopAllToolStripMenuItem";
			resources.ApplyResources(this.stopAllToolStripMenuItem, "stopAllToolStripMenuItem");
			// 
			// serviceToolStripMenuItem
			// 
			this.serviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createServiceToolStripMenuItem,
            this.deleteServiceToolStripMenuItem,
            this.runServiceToolStripMenuItem,
            this.stopServiceToolStripMenuItem});
			this.serviceToolStripMenuItem.Name = "serviceToolStripMenuItem";
			resources.ApplyResources(this.serviceToolStripMenuItem, "serviceToolStripMenuItem");
			// 
			// createServiceToolStripMenuItem
			// 
			this.createServiceToolStripMenuItem.Name = "createServiceToolStripMenuItem";
			resources.ApplyResources(this.createServiceToolStripMenuItem, "createServiceToolStripMenuItem");
			this.createServiceToolStripMenuItem.Click += new System.EventHandler(this.CreateServiceToolStripMenuItem_Click);
			// 
			// deleteServiceToolStripMenuItem
			// 
			this.deleteServiceToolStripMenuItem.Name = "deleteServiceToolStripMenuItem";
			resources.ApplyResources(this.deleteServiceToolStripMenuItem, "deleteServiceToolStripMenuItem");
			this.deleteServiceToolStripMenuItem.Click += new System.EventHandler(this.DeleteServiceToolStripMenuItem_Click);
			// 
			// runServiceToolStripMenuItem
			// 
			this.runServiceToolStripMenuItem.Name = "runServiceToolStripMenuItem";
			resources.ApplyResources(this.runServiceToolStripMenuItem, "runServiceToolStripMenuItem");
			this.runServiceToolStripMenuItem.Click += new System.EventHandler(this.RunServiceToolStripMenuItem_Click);
			// 
			// stopServiceToolStripMenuItem
			// 
			this.stopServiceToolStripMenuItem.Name = "stopServiceToolStripMenuItem";
			resources.ApplyResources(this.stopServiceToolStripMenuItem, "stopServiceToolStripMenuItem");
			this.stopServiceToolStripMenuItem.Click += new System.EventHandler(this.StopServiceToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutProductToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			// 
			// aboutProductToolStripMenuItem
			// 
			this.aboutProductToolStripMenuItem.Name = "aboutProductToolStripMenuItem";
			resources.ApplyResources(this.aboutProductToolStripMenuItem, "aboutProductToolStripMenuItem");
			// 
			// statusStrip
			// 
			this.errorProviderListenPort.SetIconAlignment(this.statusStrip, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("statusStrip.IconAlignment"))));
			this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
			resources.ApplyResources(this.statusStrip, "statusStrip");
			this.statusStrip.Name = "statusStrip";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
			// 
			// toolStripProgressBar
			// 
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
			// 
			// timerMonitoringWorkerNode
			// 
			this.timerMonitoringWorkerNode.Interval = 1000;
			this.timerMonitoringWorkerNode.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// errorProviderListenPort
			// 
			this.errorProviderListenPort.ContainerControl = this;
			// 
			// MainDialog
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainerV);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainDialog";
			this.splitContainerH.Panel1.ResumeLayout(false);
			this.splitContainerH.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerH)).EndInit();
			this.splitContainerH.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.pageCommon.ResumeLayout(false);
			this.groupBoxWorkerNode.ResumeLayout(false);
			this.groupBoxWorkerNode.PerformLayout();
			this.pageElysiumComponent.ResumeLayout(false);
			this.pageElysiumComponent.PerformLayout();
			this.groupBoxAsfalisCommon.ResumeLayout(false);
			this.groupBoxAsfalisCommon.PerformLayout();
			this.pageAdvancedSetting.ResumeLayout(false);
			this.groupBoxCommon.ResumeLayout(false);
			this.groupBoxCommon.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewEnvironmentVariable)).EndInit();
			this.groupBoxCustomComponent.ResumeLayout(false);
			this.groupBoxCustomComponent.PerformLayout();
			this.splitContainerV.Panel1.ResumeLayout(false);
			this.splitContainerV.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerV)).EndInit();
			this.splitContainerV.ResumeLayout(false);
			this.contextMenuStripNode.ResumeLayout(false);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderListenPort)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Created in BindViewModel; shows and hides pageAdvancedSetting without destroying it.
		/// </summary>
		private TabPageManager tabPageManager;
		/// <summary>
		/// Only ConfigFolder is read, as the import dialog's starting folder.
		/// </summary>
		private readonly InitialConfig initialConfig;
		/// <summary>
		/// Null until BindViewModel assigns it.
		/// </summary>
		private MainDialogViewModel mainDialogViewModel;
		/// <summary>
		/// Passed as DataContext to each About dialog that is opened.
		/// </summary>
		private readonly AboutDialogViewModel aboutDialogViewModel;

		/// <summary>
		/// Per-control flag read by MakeEditedHandler: a control counts user edits only once it is
		/// in this map with true, so changes made while bindings fill it are not treated as edits.
		/// </summary>
		private readonly Dictionary<Control, bool> controlInitialized;

		/// <summary>
		/// The getter builds a new delegate on each read; it maps the Abort/Retry/Ignore answer
		/// onto the view model's ConfirmationResult.
		/// </summary>
		internal Func<MainDialogViewModel.ConfirmationResult> OnMandatoryItemNotConfiguredFound => () =>
		{
			var result = MessageBox.Show(Resources.NotConfiguredSettingExist, this.Text, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
			switch (result)
			{
				case DialogResult.Abort: return MainDialogViewModel.ConfirmationResult.Abort;
				case DialogResult.Retry: return MainDialogViewModel.ConfirmationResult.Retry;
				case DialogResult.Ignore: return MainDialogViewModel.ConfirmationResult.Ignore;
			}

			// Any other dialog result falls back to Abort.
			return MainDialogViewModel.ConfirmationResult.Abort;
		};

		/// <summary>
		/// Stores dependencies and builds controls only; no view-model access happens until
		/// BindViewModel.
		/// </summary>
		internal MainDialog(AboutDialogViewModel aboutDialogViewModel, InitialConfig initialConfig)
		{
			this.aboutDialogViewModel = aboutDialogViewModel;
			this.initialConfig = initialConfig;

			// Created before InitializeComponent so it exists before any handler can run.
			this.controlInitialized = new Dictionary<Control, bool>();

			InitializeComponent();
		}

		/// <summary>
		/// Order matters: the view model is stored first because each Initialize step reads it, and
		/// the tree's MouseDown and AfterSelect handlers are attached only near the end by
		/// InitializeTreeViewNode, after the first list fill.
		/// </summary>
		internal void BindViewModel(MainDialogViewModel viewModel)
		{
			this.mainDialogViewModel = viewModel;
			
			InitializeTabPageManager();
			InitializeWorkerNodeList();

			InitializeNodeListStatusImage();
			// The refresh button is enabled only while "show only installed" is checked, and it
			// follows later toggles automatically.
			buttonUpdateSelectableList.DataBindings.Add("Enabled", this.showOnlyInstalledToolStripMenuItem, "Checked");

			// Started after the view model is set, since every tick reads it.
			this.timerMonitoringWorkerNode.Start();

			InitializeToolStripMenus();
			InitializeCommonUI();
			InitializeTreeViewNode();

			// The window caption follows the view model's Title property.
			DataBindings.Add("Text", mainDialogViewModel, "Title");
		}

		/// <summary>
		/// Wires every menu item; most simply forward to the view model or to the node helpers
		/// below.
		/// </summary>
		private void InitializeToolStripMenus()
		{
			importToolStripMenuItem.Click += (sender, click) =>
			{
				// The file picker opens in the configured config folder.
				var dialog = new OpenFileDialog() { InitialDirectory = initialConfig.ConfigFolder };
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					if(MessageBox.Show(string.Format(Resources.ImportConfirmation, dialog.FileName), this.Text, MessageBoxButtons.OKCancel) == DialogResult.OK)
					{
						Console.Write(dialog.FileName);
						// After the import the tree is rebuilt from WorkerNodeList, which
						// reselects the first node.
						this.mainDialogViewModel.Import(dialog.FileName, false);
						ResetWorkerNodeList(this.mainDialogViewModel.WorkerNodeList);
					}
				}
			};

			// Tag carries the culture name that SetLanguage passes to UpdateLanguage; the initial
			// check comes from the current UI culture.
			this.englishToolStripMenuItem.Tag = "en-US";
			this.englishToolStripMenuItem.Checked = GetLanguage() == "en";
			this.englishToolStripMenuItem.Click += (sender, click) => SetLanguage(sender as ToolStripMenuItem);
			this.japaneseToolStripMenuItem.Tag = "ja-JP";
			this.japaneseToolStripMenuItem.Checked = GetLanguage() == "ja";
			this.japaneseToolStripMenuItem.Click += (sender, click) => SetLanguage(sender as ToolStripMenuItem);

			// Caption is set in code from resources with an ellipsis appended, replacing the
			// designer text.
			this.workerConfigurationToolStripMenuItem.Text = $"{Resources.CommonConfiguration}...";
			this.workerConfigurationToolStripMenuItem.Click +=
				(sender, click) => { mainDialogViewModel.OnClickCommonConfiguration(); };

			this.exitToolStripMenuItem.Click += (sender, click) => Close();

			this.newNodeToolStripMenuItem.Click += (sender, click) => { AddNewNode(); };
			this.duplicateNodeToolStripMenuItem.Click += (sender, click) => { DuplicateNodeFromSelectedNode(); };
			this.deleteNodeToolStripMenuItem.Click += (sender, click) => { DeleteSelectedNode(); };
			this.openLogFileNodeToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OpenSelectedWorkerNodeLog(); };

			// CheckOnClick toggles Checked before Click is raised, so this handler sees the new
			// state.
			this.showAdvancedSettingToolStripMenuItem.Click += (sender, click) =>
			{
				if (this.showAdvancedSettingToolStripMenuItem.Checked)
				{
					this.tabPageManager.ShowPage(this.pageAdvancedSetting);
				}
				else
				{
					this.tabPageManager.HidePage(this.pageAdvancedSetting);
				}
			};
			this.showOnlyInstalledToolStripMenuItem.Click +=
				(sender, click) =>
				{
					// Receives the already-toggled Checked value, as above.
					this.mainDialogViewModel.ToggleComponentVisibility(this.showOnlyInstalledToolStripMenuItem.Checked);
				};

			this.startAllToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OnClickStartAll(); };
			this.stopAllToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OnClickStopAll(); };

			this.aboutProductToolStripMenuItem.Click += (_sender, _click) =>
			{
				// AboutDialog is a WPF window; WindowInteropHelper makes this form its owner so
				// the modal dialog stays above it.
				var aboutDialog = new AboutDialog { DataContext = this.aboutDialogViewModel };
				var wih = new System.Windows.Interop.WindowInteropHelper(aboutDialog);
				wih.Owner = this.Handle;
				aboutDialog.ShowDialog();
			};

			// Context-menu entries mirror the Node menu and act on the selected node, which
			// MouseDown sets before the menu opens.
			this.startToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OnClickStart(); };
			this.stopToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OnClickStop(); };
			this.openLogFileToolStripMenuItem.Click += (sender, click) => { this.mainDialogViewModel.OpenSelectedWorkerNodeLog(); };
			this.duplicateToolStripMenuItem.Click += (sender, click) => { DuplicateNodeFromSelectedNode(); };
			this.deleteToolStripMenuItem.Click += (sender, e) => { DeleteSelectedNode(); };
		}

		/// <summary>
		/// Wires buttons, drag and drop and port validation.
		/// </summary>
		private void InitializeCommonUI()
		{
			buttonOk.Click += (sender, click) =>
			{
				// The dialog closes only when the view model approves OK.
				if (mainDialogViewModel.OnClickOk())
				{
					// Since Closing is called even there is a case have to close forcefully
					skipConfirmationOnExit = true;
					Close();
				}
			};

			buttonCancel.Click += (sender, click) =>
			{
				if (mainDialogViewModel.OnClickCancel())
				{
					// Since Closing is called even there is a case that just close without saving
					skipConfirmationOnExit = true;
					Close();
				}
			};

			buttonApply.Click += (sender, click) =>
			{
				// On a successful apply the node captions are re-read from the view model before
				// the restart notice.
				if (mainDialogViewModel.OnClickApply())
				{
					UpdateNodeLabel();
					MessageBox.Show(Resources.NeedRestartAfterApply, Text);
				}
			};

			buttonCustomComponentFolderBrowser.Click += (_sender, _e) =>
			{
				SelectCustomComponentFolder();
			};

			buttonDeleteEnvironmentVariable.Click += (_sender, _e) =>
			{
				// Whole selected rows are removed first; the cell loop then removes rows that were
				// only partly selected, skipping the placeholder new row, which cannot be removed,
				// and a row already removed for another of its cells.
				foreach (DataGridViewRow row in dataGridViewEnvironmentVariable.SelectedRows)
				{
					dataGridViewEnvironmentVariable.Rows.Remove(row);
				}

				foreach (DataGridViewCell cell in dataGridViewEnvironmentVariable.SelectedCells)
				{
					if (!cell.OwningRow.IsNewRow && cell.OwningRow.DataGridView != null)
					{
						dataGridViewEnvironmentVariable.Rows.Remove(cell.OwningRow);
					}
				}

				// Removing rows raises no CellValueChanged, so the edit flag is set here
				// explicitly.
				mainDialogViewModel.MakeEdited();
			};
			
			buttonNewEnvironmentVariable.Click += (_sender, _e) =>
			{
				// NewRowIndex is the grid's placeholder row; focusing its "Key" cell and starting
				// edit lets the user type a new variable at once, with the cell text selected.
				int newIndex = dataGridViewEnvironmentVariable.NewRowIndex;
				dataGridViewEnvironmentVariable.CurrentCell = dataGridViewEnvironmentVariable.Rows[newIndex].Cells["Key"];
				dataGridViewEnvironmentVariable.BeginEdit(true);
			};

			comboBoxLogLevel.SelectedIndexChanged += (_sender, _e) =>
			{
				// Items are resource strings, so SelectedItem is passed as a string.
				mainDialogViewModel.UpdateLogLevel(comboBoxLogLevel.SelectedItem as string);
			};

			this.DragEnter += (sender, drag) =>
			{
				// Only file drops show a drop cursor; other data is refused.
				if (drag.Data.GetDataPresent(DataFormats.FileDrop))
				{
					drag.Effect = DragDropEffects.All;
				}
				else
				{
					drag.Effect = DragDropEffects.None;
				}
			};
			this.DragDrop += (sender, drag) =>
			{
				string[] dragged = (string[])drag.Data.GetData(DataFormats.FileDrop, false);
				// Only a drop of exactly one file is handled; dropping several does nothing.
				if (dragged.Length == 1)
				{
					// After the view model handles the file, the tree is rebuilt as after a menu
					// import.
					this.mainDialogViewModel.OnDropFile(dragged[0]);
					ResetWorkerNodeList(this.mainDialogViewModel.WorkerNodeList);
				}
			};

			// Validating rejects bad input and Validated clears the error once the text passes.
			textBoxListenPort.Validating += ValidatingPortNumber;
			textBoxListenPort.Validated += ValidatedPortNumber;
		}

		/// <summary>
		/// Accepts an integer from 0 to 65535 inclusive. For example "8080" passes, "70000" parses
		/// but is out of range, and "abc" fails to parse; both failures show the error and cancel
		/// validation, which keeps focus in the box.
		/// </summary>
		private void ValidatingPortNumber(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (sender is TextBox textBox)
			{
				bool error = false;
				if (int.TryParse(textBox.Text, out int number))
				{
					if (number < 0 || number > 65535)
					{
						error = true;
					}
				}
				else
				{
					error = true;
				}

				if (error)
				{
					errorProviderListenPort.SetError(textBox, Resources.InputValidPortNumber);
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Runs only after Validating did not cancel, so the earlier error icon is removed.
		/// </summary>
		private void ValidatedPortNumber(object sender, EventArgs e)
		{
			if (sender is TextBox textBox)
			{
				errorProviderListenPort.SetError(textBox, null);
			}
		}

		/// <summary>
		/// Image order sets the StateImageIndex meaning: 0 is running, 1 is stopped.
		/// </summary>
		private void InitializeNodeListStatusImage()
		{
			treeViewNode.StateImageList = new ImageList();
			treeViewNode.StateImageList.Images.Add(Properties.Resources.WorkerNodeRunning);
			treeViewNode.StateImageList.Images.Add(Properties.Resources.WorkerNodeStopped);
		}

		private void InitializeWorkerNodeList()
		{
			ResetWorkerNodeList();
		}

		private void InitializeTabPageManager()
		{
			// The manager wraps tabControl; the advanced page starts hidden.
			this.tabPageManager = new TabPageManager(tabControl);
			this.tabPageManager.HidePage(pageAdvancedSetting);
		}

		private void InitializeTreeViewNode()
		{
			// Selecting the node under the pointer on any button press makes right-click commands
			// act on that node; clicking empty space leaves the selection unchanged.
			this.treeViewNode.MouseDown += (sender, e) =>
			{
				var target = this.treeViewNode.GetNodeAt(e.Location);

				if (target != null) this.treeViewNode.SelectedNode = target;
			};


			this.treeViewNode.AfterSelect += (sender, e) =>
			{
				var selected = e.Node;
				// Every node is recoloured so the old selection loses its highlight.
				ResetTreeNodeBackGroundColor(selected);

				// Only nodes carrying a Guid string in Tag change the view model's selection.
				if (selected.Tag is string guid)
				{
					this.mainDialogViewModel.ChangeWorkerNodeSelection(guid);
					ResetBindingsToWorkerNode(this.mainDialogViewModel.SelectedWorkerNode);
				}
			};
		}

		/// <summary>
		/// Flow: with no edits, or after OK or Cancel has set the skip flag, closing proceeds;
		/// otherwise the user confirms, and answering Cancel aborts the close.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// If user did not edited, do not need to confirm before close.
			if (!mainDialogViewModel.Edited)
			{
				this.skipConfirmationOnExit = true;
			}

			// Do not confirm if the close was forcefully requested
			if (this.skipConfirmationOnExit)
			{
				base.OnClosing(e);
				return;
			}
			
			if (MessageBox.Show(Resources.DoYouWantToCancelConfiguration, Text, MessageBoxButtons.OKCancel) == DialogResult.OK)
			{
				base.OnClosing(e);
				return;
			}
			// Reset so the next close attempt asks again.
			this.skipConfirmationOnExit = false;
			e.Cancel = true;
		}
		protected override void OnClosed(EventArgs e)
		{
			// The view model is closed only after the form has actually closed, not when closing
			// is cancelled.
			mainDialogViewModel.Close();
			base.OnClosed(e);
		}

		/// <summary>
		/// Set by OK/Cancel before Close, or by OnClosing when nothing was edited.
		/// </summary>
		private bool skipConfirmationOnExit;

		#region Language

		/// <summary>
		///  Set language. (en or ja)
		/// </summary>
		/// <param name="menuItemChecked">Menu item of setting language</param>
		private void SetLanguage(ToolStripMenuItem menuItemChecked)
		{
			// Only the stored setting changes here; the menu text of this running form is not
			// reloaded.
			this.mainDialogViewModel.UpdateLanguage(menuItemChecked.Tag as string);

			// Unchecks the other language item so that at most one stays checked.
			new List<ToolStripMenuItem> { this.englishToolStripMenuItem, this.japaneseToolStripMenuItem }.ForEach((ToolStripMenuItem menuItem) =>
			{
				if (menuItem != menuItemChecked)
				{
					menuItem.Checked = false;
				}
			});
		}

		/// <summary>
		/// Get now settings language. (en or ja)
		/// </summary>
		/// <returns>a language setting.</returns>
		private string GetLanguage()
		{
			// Any culture other than Japanese maps to "en"; for example "fr" gives "en" and "ja"
			// gives "ja".
			string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			if (language != "ja")
			{
				return "en";
			}

			return language;
		}

		#endregion Language

		#region WorkerNode

		/// <summary>
		/// The first root node, which holds all worker nodes as children.
		/// </summary>
		private TreeNode NodeListNode => this.treeViewNode.Nodes.Cast<TreeNode>().First(n => n.Parent == null);

		
		// For TopLevelCommand
		private void AddNewNode()
		{
			// The new tree node is appended and selected, which raises AfterSelect and binds the
			// controls to it.
			this.AddNewNodeToNodeList(this.mainDialogViewModel.AddNewNode());
		}

		// For TopLevelCommand
		private void DuplicateNodeFromSelectedNode()
		{
			this.AddNewNodeToNodeList(this.mainDialogViewModel.DuplicateSelectedNode());
		}
		
		// For TopLevelCommand
		private void DeleteSelectedNode()
		{
			// Nodes without a Tag, such as the root, are ignored.
			var selected = treeViewNode.SelectedNode;

			if (selected.Tag == null)
			{
				return;
			}

			// The port is taken from the view model's selected node, kept in step with the tree by
			// AfterSelect, and it also keys the deletion.
			int listenPort = mainDialogViewModel.SelectedWorkerNode.ListenPort;
				
			var question = String.Format(Resources.NodeDeletionConfirmation, listenPort);
			if (MessageBox.Show(this, question, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
			{
				// The tree node is removed only after the user confirms, and before the view-model
				// deletion.
				NodeListNode.Nodes.Remove(selected);
				mainDialogViewModel.DeleteWorkerNode(listenPort);
			}
		}

		/// <summary>
		/// Linear search of the root's children by Guid; returns null when no tree node matches,
		/// such as a node deleted since the snapshot.
		/// </summary>
		private TreeNode FindTreeNode(WorkerNodeViewModel wn)
		{
			foreach (var node in this.NodeListNode.Nodes.Cast<TreeNode>())
			{
				if (node.Tag as string == wn.Guid)
				{
					return node;
				}
			}
			return null;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Status text and progress are copied on the UI thread each second.
			this.toolStripStatusLabel.Text = this.mainDialogViewModel.StatusBarViewModel.Text;
			// ProgressBar.Value throws when the value lies outside the bar's Minimum to Maximum
			// range.
			this.toolStripProgressBar.ProgressBar.Value = this.mainDialogViewModel.StatusBarViewModel.Progress;

			
			try
			{
				// Tick runs on the UI thread, so this scheduler lets the continuation update tree
				// nodes on that thread.
				var uiThreadContext = TaskScheduler.FromCurrentSynchronizationContext();
				Task.Factory.StartNew(() =>
				{
					// Snapshot of each node's state image index, taken off the UI thread.
					var dictionary = new Dictionary<WorkerNodeViewModel, int>();
					foreach (var workerNode in this.mainDialogViewModel.WorkerNodeList)
					{
						dictionary.Add(workerNode, workerNode.StateImageIndex);
					}
					return dictionary;
				}).ContinueWith(taskRef =>
				{
					foreach (var kv in taskRef.Result)
					{
						var node = kv.Key;
						var imageIndex = kv.Value;

						// Nodes that no longer have a tree node are skipped.
						var found = FindTreeNode(node);
						if (found != null)
						{
							found.StateImageIndex = imageIndex;
						}
					}
				}, uiThreadContext);
			}
			catch(Exception)
			{
				// Exceptions here are ignored.
			}
		}

		// For TopLevelCommand
		private void AddNewNodeToNodeList(WorkerNodeViewModel workerNode)
		{
			// Shared by the new and duplicate commands; selecting the node triggers rebinding.
			var node = CreateNodeTreeNode(workerNode);
			this.NodeListNode.Nodes.Add(node);
			this.treeViewNode.SelectedNode = node;
		}

		/// <summary>
		/// Recursive walk from the tree's top level; each node with a Guid Tag gets its caption
		/// from the matching view model's Text.
		/// </summary>
		private void UpdateNodeLabel(TreeNodeCollection nodes = null)
		{
			if (nodes == null)
			{
				nodes = this.treeViewNode.Nodes;
			}

			if (nodes != null)
			{
				foreach (var node in nodes.Cast<TreeNode>())
				{
					if (node.Tag is string guid)
					{
						var workerNode =
							this.mainDialogViewModel.WorkerNodeList.FirstOrDefault(wn => wn.Guid == guid);
						node.Text = workerNode.Text;
					}
					UpdateNodeLabel(node.Nodes);
				}
			}
		}

		/// <summary>
		/// Colour rules: selected nodes get white text on red when mandatory settings are missing,
		/// otherwise on midnight blue; unselected incomplete nodes get white on red; the rest black
		/// on white. Red therefore always marks an incomplete node.
		/// </summary>
		private void ResetTreeNodeBackGroundColor(TreeNode selectedNode, TreeNodeCollection nodes = null)
		{
			if (nodes == null)
			{
				nodes = this.treeViewNode.Nodes;
			}
			foreach (var node in nodes.Cast<TreeNode>())
			{
				if (node.Tag is string guid)
				{
					var workerNode = this.mainDialogViewModel.WorkerNodeList.FirstOrDefault(wn => wn.Guid == guid);
					bool allMandatoryConfigurationConfigured = workerNode.AreAllMandatoryConfigurationsConfigured;
					if (node == selectedNode)
					{
						node.ForeColor = Color.White;
						if (!allMandatoryConfigurationConfigured)
						{
							node.BackColor = Color.Red;
						}
						else
						{
							node.BackColor = Color.MidnightBlue;
						}
					}
					else if (!allMandatoryConfigurationConfigured)
					{
						node.ForeColor = Color.White;
						node.BackColor = Color.Red;
					}
					else
					{
						node.ForeColor = Color.Black;
						node.BackColor = Color.White;
					}
				}

				// Recurses so nodes at every depth are recoloured.
				ResetTreeNodeBackGroundColor(selectedNode, node.Nodes);
			}
		}

		private TreeNode CreateNodeTreeNode(WorkerNodeViewModel workerNode)
		{
			// Tag stores the Guid that selection, labelling and state updates use to find the view
			// model.
			return new TreeNode(workerNode.Text) { Tag = workerNode.Guid, ContextMenuStrip = this.contextMenuStripNode};
		}

		/// <summary>
		/// The list is rebuilt from scratch and the first node is selected, which raises
		/// AfterSelect and rebinds the editing controls to that node. The selection is cleared
		/// first, so that removing the old nodes selects none of them, and the first node is
		/// selected before the tree takes focus, which could otherwise select a removed node.
		/// </summary>
		private void ResetWorkerNodeList(IEnumerable<WorkerNodeViewModel> workerNodeList)
		{
			var listNode = NodeListNode;
			if (listNode != null)
			{
				this.treeViewNode.SelectedNode = null;
				listNode.Nodes.Clear();
				
				foreach (var workerNode in workerNodeList)
				{
					listNode.Nodes.Add(CreateNodeTreeNode(workerNode));
				}

				this.treeViewNode.ExpandAll();
				// An empty list leaves nothing selected and the editors keep their previous
				// bindings.
				if (listNode.Nodes.Count > 0)
				{
					this.treeViewNode.SelectedNode = listNode.Nodes[0];
				}
				this.treeViewNode.Focus();
			}
		}

		/// <summary>
		/// Rebuilds from the view model's current list.
		/// </summary>
		private void ResetWorkerNodeList()
		{
			ResetWorkerNodeList(this.mainDialogViewModel.WorkerNodeList);
		}

		/// <summary>
		/// Marks the view model edited only for controls registered in controlInitialized with
		/// true; other senders are ignored.
		/// </summary>
		private void MakeEditedHandler(object sender, EventArgs e)
		{
			if (!(sender is Control control))
			{
				return;
			}

			if (!controlInitialized.ContainsKey(control))
			{
				return;
			}
			
			if (controlInitialized[control])
			{
				this.mainDialogViewModel.MakeEdited();
			}
		}
		
		/// <summary>
		/// Any committed grid cell change counts as an edit.
		/// </summary>
		private void MakeDataGridEditedHandler(object sender, DataGridViewCellEventArgs e)
		{
			this.mainDialogViewModel.MakeEdited();
		}

		/// <summary>
		/// Runs when the grid's columns change, such as when they are generated from a new
		/// DataSource, and stretches the Value column when it exists.
		/// </summary>
		private void FillValueColumnHandler(object sender, CollectionChangeEventArgs e)
		{
			var valueColumn = dataGridViewEnvironmentVariable.Columns["Value"];
			if (valueColumn != null)
			{
				valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
		}

		/// <summary>
		/// Bindings of the node shown before stop moving values either way, so that they touch
		/// that node no more even where clearing them leaves them attached to the control.
		/// </summary>
		private static void StopBindings(Control control)
		{
			foreach (Binding binding in control.DataBindings)
			{
				binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
				binding.ControlUpdateMode = ControlUpdateMode.Never;
			}
		}

		/// <summary>
		/// Rebinds every editor to the given node; null leaves the current bindings in place.
		/// </summary>
		private void ResetBindingsToWorkerNode(WorkerNodeViewModel workerNode)
		{
			if (workerNode == null)
			{
				return;
			}

			// Editable text boxes mapped to the view-model property each one shows.
			var textBoxAttrPair = new Dictionary<TextBox, string>
			{
				{this.textBoxListenPort, "ListenPort"},
				{this.textBoxLabel, "Label"}
			};

			foreach (var kv in textBoxAttrPair)
			{
				var tb = kv.Key;
				var attr = kv.Value;

				// Detached first so that filling the box from the new binding is not reported as
				// an edit, and so one handler remains after reattaching.
				tb.TextChanged -= MakeEditedHandler;
				StopBindings(tb);
				tb.DataBindings.Clear();
				
				// The flag starts false so that the TextChanged raised while the binding first
				// fills the box is not counted as a user edit; it turns true once a binding for
				// this box has completed, or right after binding when the binding is live, since
				// the box was then filled while the handler was detached.
				if(controlInitialized.ContainsKey(tb) == false) controlInitialized.Add(tb, false);
				// Values are formatted, and written back only on validation, so the port check
				// runs before ListenPort is updated.
				tb.DataBindings.Add("Text", workerNode, attr, true, DataSourceUpdateMode.OnValidation).BindingComplete += (sender, e) =>
				{
					if (e.BindingCompleteState == BindingCompleteState.Success)
					{
						if (tb == e.Binding.Control)
						{
							controlInitialized[tb] = true;
						}
					}
				};
				// A live binding has already filled the box while the handler was detached.
				if (tb.DataBindings["Text"].IsBinding) controlInitialized[tb] = true;

				tb.TextChanged += MakeEditedHandler;
			}

			// Folder boxes are handled the same way as the boxes above.
			var textBoxAttributePair = new Dictionary<TextBox, string>
			{
				{this.textBoxAsfalisModuleFolder, "ModuleFolder"},
				{this.textBoxCustomComponentFolder, "CustomFolder"}
			};

			foreach (var kv in textBoxAttributePair)
			{
				var tb = kv.Key;
				var attr = kv.Value;

				tb.TextChanged -= MakeEditedHandler;
				
				StopBindings(tb);
				tb.DataBindings.Clear();
				if(controlInitialized.ContainsKey(tb) == false) controlInitialized.Add(tb, false);
				tb.DataBindings.Add("Text", workerNode, attr, true, DataSourceUpdateMode.OnValidation).BindingComplete += (sender, e) =>
				{
					if (e.BindingCompleteState == BindingCompleteState.Success)
					{
						if (tb == e.Binding.Control)
						{
							controlInitialized[tb] = true;
						}
					}
				};
				if (tb.DataBindings["Text"].IsBinding) controlInitialized[tb] = true;
				
				tb.TextChanged += MakeEditedHandler;
			}

			// For Environment Variables
			dataGridViewEnvironmentVariable.CellValueChanged -= MakeDataGridEditedHandler;
			// Assigning the node's collection replaces the grid's rows and lets it generate
			// columns from it.
			this.dataGridViewEnvironmentVariable.DataSource = workerNode.EnvironmentVariables;
			// The handler is detached first, so selecting nodes again leaves only one; it sets the
			// Value column to fill the remaining width.
			this.dataGridViewEnvironmentVariable.Columns.CollectionChanged -= FillValueColumnHandler;
			this.dataGridViewEnvironmentVariable.Columns.CollectionChanged += FillValueColumnHandler;
			dataGridViewEnvironmentVariable.CellValueChanged += MakeDataGridEditedHandler;

			// For LogLevel
			comboBoxLogLevel.TextChanged -= MakeEditedHandler;
			if(controlInitialized.ContainsKey(comboBoxLogLevel) == false) controlInitialized.Add(comboBoxLogLevel, false);
			// Set while TextChanged is detached; SelectedIndexChanged stays attached, so a changed
			// index also passes the level to UpdateLogLevel.
			comboBoxLogLevel.SelectedItem =  workerNode.LogLevel;
			controlInitialized[comboBoxLogLevel] = true;
			comboBoxLogLevel.TextChanged += MakeEditedHandler;

			// Tag records which node each list currently shows.
			this.listBoxDisabled.Tag = workerNode;
			listBoxDisabled.DataSource = workerNode.DisabledView;
			listBoxDisabled.DisplayMember = ComponentListViewModel.ColumnNameDisplayName;

			this.listBoxEnabled.Tag = workerNode;
			listBoxEnabled.DataSource = workerNode.EnabledView;
			listBoxEnabled.DisplayMember = ComponentListViewModel.ColumnNameDisplayName;

			// The installed-only filter is applied to each newly shown node while the option is
			// checked.
			if (this.showOnlyInstalledToolStripMenuItem.Checked)
			{
				workerNode.ShowOnlyInstalledComponents();
			}
		}

		private List<string> SelectedEnabledComponentList => SelectedComponentList(listBoxEnabled);
		private List<DataRow> SelectedEnabledDataRowList => SelectedRowList(listBoxEnabled);

		private List<string> SelectedDisabledComponentList => SelectedComponentList(listBoxDisabled);

		/// <summary>
		/// Collects component definition ids of selected rows in selection order; rows whose id is
		/// null and items that are not DataRowView are skipped.
		/// </summary>
		private List<string> SelectedComponentList(ListBox listBox)
		{
			var componentDefinitionIdList = new List<string>();
			foreach (var item in listBox.SelectedItems)
			{
				if (item is DataRowView dataRowView)
				{
					var dr = dataRowView.Row;
					if (!dr.IsNull(ComponentListViewModel.ColumnNameComponentDefinitionId))
					{
						componentDefinitionIdList.Add(dr[ComponentListViewModel.ColumnNameComponentDefinitionId] as string);
					}
				}
			}

			return componentDefinitionIdList;
		}

		/// <summary>
		/// Unlike the id list, rows with a null id are included, so the two lists can differ in
		/// length.
		/// </summary>
		private List<DataRow> SelectedRowList(ListBox listBox)
		{
			var dataRowList = new List<DataRow>();
			foreach (var item in listBox.SelectedItems)
			{
				if (item is DataRowView dataRowView)
				{
					dataRowList.Add(dataRowView.Row);
				}
			}

			return dataRowList;
		}

		private void ListBoxEnabled_SelectedValueChanged(object sender, EventArgs e)
		{
			UpdateEditCadInfoButtonStatus();
		}

		private void ListBoxEnabled_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Index is -1 when there is no item to draw, such as an empty list.
			if (e.Index < 0)
			{
				return;
			}

			e.DrawBackground();

			Brush brush = Brushes.Black;
			string text = "";
			
			if (this.listBoxEnabled.Items[e.Index] is DataRowView dataRowView)
			{
				var dataRow = dataRowView.Row;
				text = dataRow.Field<string>(ComponentListViewModel.ColumnNameDisplayName);
				bool everythingConfigured = dataRow.Field<bool>(ComponentListViewModel.ColumnNameAllMandatoryConfigurationsConfigured);
				// Incomplete components are drawn red whether or not selected; complete ones are
				// black, or white on the selection highlight.
				if (!everythingConfigured)
				{
					brush = Brushes.Red;
				}
				else
				{
					if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
					{
						brush = Brushes.Black;
					}
					else
					{
						brush = Brushes.White;
					}
				}
			}

			e.Graphics.DrawString(text, e.Font, brush, e.Bounds, StringFormat.GenericDefault);
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Resets the button, lets the view model decide whether it is clickable for the selection,
		/// then paints it red when the first selected row lacks mandatory settings.
		/// </summary>
		internal void UpdateEditCadInfoButtonStatus()
		{
			buttonEditCadInfo.Enabled = false;
			buttonEditCadInfo.BackColor = Color.Empty;
			buttonEditCadInfo.Enabled = this.mainDialogViewModel.EditCadInfoButtonClickable(this.SelectedEnabledComponentList);
			if (buttonEditCadInfo.Enabled)
			{
				if (!this.SelectedEnabledDataRowList.First().Field<bool>(ComponentListViewModel.ColumnNameAllMandatoryConfigurationsConfigured))
				{
					this.buttonEditCadInfo.BackColor = Color.Red;
				}
			}
		}

		/// <summary>
		/// Offers to open the module folder picker when the view model reports a missing module
		/// folder.
		/// </summary>
		internal void PromptSettingValidAsfalisModuleFolder()
		{
			if (MessageBox.Show(
					string.Format(Elysium.WorkerNodeSetting.Properties.Resources.AsfalisModuleFolderNotFound, Elysium.WorkerNodeSetting.Properties.Resources.SetAsfalisModule) + Environment.NewLine +
					Environment.NewLine +
					Elysium.WorkerNodeSetting.Properties.Resources.SetAsfalisModule, this.Text, MessageBoxButtons.YesNo,
					MessageBoxIcon.Hand) == DialogResult.Yes)
			{
				SelectAsfalisModuleFolder();
			}
		}

		private void ButtonUpdateSelectableList_Click(object sender, EventArgs e)
		{
			// Refreshes the component lists using the current installed-only setting.
			this.mainDialogViewModel.UpdateSelectableComponents(this.showOnlyInstalledToolStripMenuItem.Checked);
		}

		private void ButtonAsfalisModuleFolderBrowser_Click(object sender, EventArgs e)
		{
			SelectAsfalisModuleFolder();
		}

		/// <summary>
		/// Returns whether a folder was chosen; on OK the text box and the view model both receive
		/// the path, and the text change also marks an edit once the box's binding is in place.
		/// </summary>
		private bool SelectAsfalisModuleFolder()
		{
			this.folderBrowserDialogAsfalisModuleFolder.SelectedPath = FindPathForFolderBrowserDialog(this.textBoxAsfalisModuleFolder.Text);

			if (this.folderBrowserDialogAsfalisModuleFolder.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = this.folderBrowserDialogAsfalisModuleFolder.SelectedPath;
				this.textBoxAsfalisModuleFolder.Text = selectedPath;
				this.mainDialogViewModel.UpdateModuleFolder(selectedPath);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same flow as the module folder, for the custom component folder.
		/// </summary>
		private bool SelectCustomComponentFolder()
		{
			this.folderBrowserDialogCustomComponentFolder.SelectedPath = FindPathForFolderBrowserDialog(this.textBoxCustomComponentFolder.Text);

			if (this.folderBrowserDialogCustomComponentFolder.ShowDialog() == DialogResult.OK)
			{
				string selectedPath = this.folderBrowserDialogCustomComponentFolder.SelectedPath;
				this.textBoxCustomComponentFolder.Text = selectedPath;
				this.mainDialogViewModel.UpdateCustomComponentFolder(selectedPath);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Falls back one level when the path does not exist: "C:\a\b\missing" becomes "C:\a\b".
		/// Empty, existing or separator-free paths are returned unchanged, and only the last
		/// segment is trimmed.
		/// </summary>
		private string FindPathForFolderBrowserDialog(string originalPath)
		{
			string result = originalPath;
			if (!string.IsNullOrEmpty(originalPath) && !Directory.Exists(originalPath))
			{
				int lastDelimiterPos = originalPath.LastIndexOf(Path.DirectorySeparatorChar);
				if (lastDelimiterPos != -1)
				{
					result = originalPath.Substring(0, lastDelimiterPos);
				}
			}

			return result;
		}

		private void ButtonEnableComponent_Click(object sender, EventArgs e)
		{
			// Moves the selected disabled components to the enabled set.
			this.mainDialogViewModel.EnableComponents(this.SelectedDisabledComponentList);
		}

		/// <summary>
		/// Offers to open the CAD info dialog for a component with unconfigured settings; nothing
		/// opens on No.
		/// </summary>
		internal void PromptSettingCadInfo(string componentDefinitionId, string displayName)
		{
			if (MessageBox.Show(
					Elysium.WorkerNodeSetting.Properties.Resources.NotConfiguredSettingExist + Environment.NewLine +
					Environment.NewLine +
					String.Format(Elysium.WorkerNodeSetting.Properties.Resources.MessageOnShowingSettingCadInformation, displayName), this.Text, MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.mainDialogViewModel.ShowSettingCadInfoDialog(componentDefinitionId);
			}
		}

		private void ButtonDisableComponent_Click(object sender, EventArgs e)
		{
			// Moves the selected enabled components to the disabled set.
			this.mainDialogViewModel.DisableComponent(this.SelectedEnabledComponentList);
		}

		/// <summary>
		/// Also the enabled list's double-click handler; it acts only when exactly one row with an
		/// id is selected.
		/// </summary>
		private void ButtonEditCadInfo_Click(object sender, EventArgs e)
		{
			var selected = this.SelectedEnabledComponentList;

			// When single item is selected.
			if (selected.Count != 1)
			{
				return;
			}

			var selectedComponentDefinitionId = selected[0];
			if (selectedComponentDefinitionId != null)
			{
				this.mainDialogViewModel.ShowSettingCadInfoDialog(selectedComponentDefinitionId);
			}
		}

		#endregion

		#region Service

		/// <summary>
		/// Service menu handlers forward directly to the view model's service operations.
		/// </summary>
		private void CreateServiceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.mainDialogViewModel.RegisterAsService();
		}

		private void DeleteServiceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.mainDialogViewModel.DeleteAsService();
		}

		private void RunServiceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.mainDialogViewModel.RunAsService();
		}

		private void StopServiceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.mainDialogViewModel.StopAsService();
		}

		#endregion
	}
}
