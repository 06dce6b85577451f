/*
 * A fixed dialog with only an OK button, showing the assembly's name and version, read by
 * reflection as its controls are built.
 */
using System.Reflection;
using System.Windows.Forms;

namespace test_IPL
{
	/// <summary>
	/// バージョン情報: the program's name and its assembly version.
	/// </summary>
	public class VersionDialog : System.Windows.Forms.Form
	{
		private Label label1;
		private Button button1;

		public VersionDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
            AssemblyName name = typeof(VersionDialog).Assembly.GetName();
            label1 = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = name.Name + "  Version " + name.Version;
            // 
            // button1
            // 
            button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            button1.Location = new System.Drawing.Point(97, 44);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 0;
            button1.Text = "OK";
            // 
            // VersionDialog
            // 
            AcceptButton = button1;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(268, 79);
            Controls.Add(label1);
            Controls.Add(button1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "VersionDialog";
            ShowInTaskbar = false;
            Text = "バージョン情報";
            ResumeLayout(false);
            PerformLayout();
		}
	}
}
