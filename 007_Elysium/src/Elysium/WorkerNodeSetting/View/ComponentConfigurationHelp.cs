/*
 * Shows localized help texts in modal, read-only dialogs, one dialog after another for each
 * message set.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Elysium.WorkerNodeSetting.View
{
    public class ComponentConfigurationHelp : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonOk;
        System.Windows.Forms.TextBox textBox;

        public ComponentConfigurationHelp(string message) {
            InitializeComponent();
            textBox.Text = message;
        }

        /// <summary>
        /// Each dictionary maps language names to text. The requested language wins, then "en"; a
        /// set with neither, or with empty text, shows no dialog. For example, with languageName
        /// "fr" and a set holding only "en" and "de", the "en" text is shown.
        /// </summary>
        public static void ShowHelpMessages(IEnumerable<IReadOnlyDictionary<string, string>> helpMessages, string languageName) {
            foreach (var messages in helpMessages) {
                string message = "";
                if (messages.ContainsKey(languageName)) {
                    message = messages[languageName];
                } else if (messages.ContainsKey("en")) {
                    message = messages["en"];
                }
                if (message != "") {
                    // The loop blocks on ShowDialog, so dialogs appear one at a time, and the
                    // using declaration disposes each form when the if block ends.
                    using var helpForm = new ComponentConfigurationHelp(message);
                    helpForm.ShowDialog();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentConfigurationHelp));
            this.buttonOk = new System.Windows.Forms.Button();
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // buttonOk
            //
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            //
            // textBox
            //
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            //
            // ComponentConfigurationHelp
            //
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.buttonOk);
            this.Name = "ComponentConfigurationHelp";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
