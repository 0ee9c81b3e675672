using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WelnoRix
{
    //----------> This Class Can:
    //
    // Find the resource and save folders
    // Tell odd numbers
    // Ask the player for a line of text
    // Open a web address in the desktop's browser
    //
    //----------------------------------------------------------

    class General
    {
        public string ResourcePath
        {
            get
            {
                // The resources are copied beside the program
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            }
        }

        public string SavePath
        {
            get
            {
                // Settings, scores, saved games and the player's word list live here
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Icy Words");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public bool IsOdd(int value)
        {
            return value % 2 != 0;
        }

        public void OpenAddress(string address)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(address);
            // Mono looks for a file of the address's name; xdg-open hands it to the desktop's browser
            if (Type.GetType("Mono.Runtime") != null)
                startInfo = new ProcessStartInfo("xdg-open", address);
            Process.Start(startInfo);
        }

        public DialogResult InputBox(string title, string prompt, ref string value)
        {
            if (Debug.Enabled)
            {
                Debug.Update("General", "InputBox", title);
            }

            DialogResult result;

            using (Form frm = new Form())
            {
                Label lblPrompt = new Label();
                TextBox txtValue = new TextBox();
                Button cmdOK = new Button();
                Button cmdCancel = new Button();

                frm.Text = title;
                frm.ClientSize = new Size(360, 110);
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.MinimizeBox = false;
                frm.MaximizeBox = false;
                frm.ShowInTaskbar = false;

                lblPrompt.Text = prompt;
                lblPrompt.SetBounds(10, 10, 340, 20);

                txtValue.Text = value;
                txtValue.SetBounds(10, 35, 340, 20);

                cmdOK.Text = "OK";
                cmdOK.DialogResult = DialogResult.OK;
                cmdOK.SetBounds(194, 72, 75, 25);

                cmdCancel.Text = "Cancel";
                cmdCancel.DialogResult = DialogResult.Cancel;
                cmdCancel.SetBounds(275, 72, 75, 25);

                frm.Controls.AddRange(new Control[] { lblPrompt, txtValue, cmdOK, cmdCancel });
                frm.AcceptButton = cmdOK;
                frm.CancelButton = cmdCancel;

                result = frm.ShowDialog();
                if (result == DialogResult.OK)
                {
                    value = txtValue.Text;
                }
            }

            if (Debug.Enabled)
            {
                Debug.Update("General", "InputBox", result.ToString());
            }

            return result;
        }
    }
}
