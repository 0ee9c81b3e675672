/*
 * Collects a name, an e-mail address and a key in a fixed dialog. OK passes the three strings to
 * Program.fileop.setreginfo, and any other way of closing sets Program.fileop.cancelreg. The two
 * handlers meet through DialogResult: the OK button sets it to OK before FormClosing runs, so the
 * closing handler sees OK and leaves cancelreg alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    /// <summary>
    /// Takes the name, e-mail address and key the player was given on purchase
    /// </summary>
    public class Register : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.Label lblKey;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;

        public Register()
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Register", "Register", "", true);

            InitializeComponent();

            this.Icon = Program.graphic.GetIcon("icon.ico");
        }

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblKey = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Size = new System.Drawing.Size(90, 20);
            this.lblName.Text = "Name:";
            // 
            // lblEmail
            // 
            this.lblEmail.Location = new System.Drawing.Point(12, 45);
            this.lblEmail.Size = new System.Drawing.Size(90, 20);
            this.lblEmail.Text = "E-mail:";
            // 
            // lblKey
            // 
            this.lblKey.Location = new System.Drawing.Point(12, 75);
            this.lblKey.Size = new System.Drawing.Size(90, 20);
            this.lblKey.Text = "Key:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(105, 12);
            this.txtName.Size = new System.Drawing.Size(250, 20);
            this.txtName.TabIndex = 0;
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(105, 42);
            this.txtEmail.Size = new System.Drawing.Size(250, 20);
            this.txtEmail.TabIndex = 1;
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(105, 72);
            this.txtKey.Size = new System.Drawing.Size(250, 20);
            this.txtKey.TabIndex = 2;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(199, 108);
            this.cmdOK.Size = new System.Drawing.Size(75, 25);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(280, 108);
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            // 
            // Register
            // 
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(367, 145);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Register";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Register";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Register_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs before the form closes; the three texts go on exactly as typed, untrimmed and
        /// possibly empty.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Register", "cmdOK_Click", "", true);

            // FileOperations checks the key when MainMenu saves it
            Program.fileop.setreginfo(txtName.Text, txtEmail.Text, txtKey.Text);
        }

        private void Register_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, Escape and the close box all cancel the registration
            if (this.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                if (WelnoRix.Debug.Enabled)
                    WelnoRix.Debug.Update("Register", "Register_FormClosing", "Cancelled", true);

                Program.fileop.cancelreg = true;
            }
        }
    }
}
