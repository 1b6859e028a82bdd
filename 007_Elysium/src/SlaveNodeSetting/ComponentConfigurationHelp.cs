/*
 * Shows each of a component's help messages in turn in a modal read-only dialog, choosing the
 * entry for the requested language and otherwise the "en" entry.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Elysium.SlaveNode;

namespace SlaveNodeSetting
{
	public class ComponentConfigurationHelp : Form
	{
		private IContainer components;
		private Button buttonOk;
		private TextBox textBox;

		public ComponentConfigurationHelp(string message)
		{
			InitializeComponent();

			textBox.Text = message;
		}

		public static void ShowHelpMessages(AsfalisComponent asfalisComponent, string languageName)
		{
			if (asfalisComponent.HasHelpMessages == true)
				asfalisComponent.HelpMessages.ForEach(messageDict =>
				{
					string message = "";
					// When a dictionary has neither key, or holds an empty string, the message
					// stays empty and no dialog opens for it.
					if (messageDict.ContainsKey(languageName))
						message = messageDict[languageName];
					else
					{
						if (messageDict.ContainsKey("en"))
							message = messageDict["en"];
					}

					if (message != "")
					{
						using ComponentConfigurationHelp help = new ComponentConfigurationHelp(message);
						// ShowDialog blocks until OK closes the dialog, so the messages appear one
						// after another.
						help.ShowDialog();
					}
				});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ComponentConfigurationHelp));
			buttonOk = new Button();
			textBox = new TextBox();
			SuspendLayout();
			// 
			// buttonOk
			// 
			resources.ApplyResources(buttonOk, "buttonOk");
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.Name = "buttonOk";
			buttonOk.UseVisualStyleBackColor = true;
			// 
			// textBox
			// 
			resources.ApplyResources(textBox, "textBox");
			textBox.Name = "textBox";
			textBox.ReadOnly = true;
			// 
			// ComponentConfigurationHelp
			// 
			AcceptButton = buttonOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(textBox);
			Controls.Add(buttonOk);
			Name = "ComponentConfigurationHelp";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
