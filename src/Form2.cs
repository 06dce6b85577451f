/*
 * A dialog that edits one path: OK copies the text box into d88readPath_ and returns
 * DialogResult.OK, while キャンセル returns Cancel and leaves the path unset.
 */
using System;
using System.Windows.Forms;

namespace test_IPL
{
	/// <summary>
	/// 設定: the path of D88read.
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		public string d88readPath_;

		private Label label1;
		public TextBox textBox1;
		private Button button1;
		private Button button2;

		public Form2()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
            label1 = new System.Windows.Forms.Label();
            textBox1 = new System.Windows.Forms.TextBox();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "D88readのパス";
            // 
            // textBox1
            // 
            textBox1.Location = new System.Drawing.Point(12, 33);
            textBox1.Name = "textBox1";
            textBox1.Size = new System.Drawing.Size(320, 19);
            textBox1.TabIndex = 0;
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(176, 64);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 1;
            button1.Text = "OK";
            button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button2.Location = new System.Drawing.Point(257, 64);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(75, 23);
            button2.TabIndex = 2;
            button2.Text = "キャンセル";
            // 
            // Form2
            // 
            AcceptButton = button1;
            CancelButton = button2;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(344, 99);
            Controls.Add(label1);
            Controls.Add(textBox1);
            Controls.Add(button1);
            Controls.Add(button2);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "設定";
            ResumeLayout(false);
            PerformLayout();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			d88readPath_ = textBox1.Text;
			DialogResult = DialogResult.OK;
		}
	}
}
