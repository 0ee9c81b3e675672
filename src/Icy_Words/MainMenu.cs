/*
 * Runs the game's title menu window. On load it builds every screen in code, then slides the eight
 * menu labels off and back to switch between the menu and the settings, credits, about and
 * download screens, and it opens the game, high scores and other dialogs. It also looks for a
 * newer release, first in an encrypted cache file and otherwise with a background worker that
 * reads a remote version file. A newer version shows an icon that starts a file download, which a
 * one-second timer watches and then cancels, retries or gives up on. Music, settings, registration
 * and saved-game state go through shared objects on Program.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using Debug = WelnoRix.Debug;

namespace Icy_Words
{
    public class MainMenu : Form
    {
        /// <summary>
        /// Retry limit for the update download. It is also the base of the watchdog's give-up time:
        /// 10 * 2.5 = 25 seconds without progress.
        /// </summary>
        int maxRetry = 10;
        string NewVersion = "0.0.0.0";

        Panel pnlSettings = new Panel();
        Panel pnlDownload = new Panel();
        
        CheckBox chkSFX = new CheckBox();
        
        Slider sldVolume = new Slider();

        Label lblSettings = new Label();
        Label lblHeader1 = new Label();
        Label lblHeader2 = new Label();
        Label lblSFX = new Label();
        Label lblVolume = new Label();
        Label lblDifficulty = new Label();
        Label lblMode = new Label();
        Label lblRegister = new Label();
        Label lblDownload = new Label();
        Label lblAbout = new Label();
        Label lblLogo = new Label();
        Label lblpbpct = new Label();
        Label[] Choices;

        LinkLabel lblWebsite = new LinkLabel();

        ComboBox cboDifficulty = new ComboBox();

        PictureBox imgLogo = new PictureBox();
        PictureBox imgTitle = new PictureBox();
        PictureBox imgUpdate = new PictureBox();

        ScrollingBox sbox = new ScrollingBox();

        Button cmdClose = new Button();
        Button cmdRegister = new Button();
        Button cmdWordEdit = new Button();

        ToolTip Tip = new ToolTip();

        WebClient client = new WebClient();

        BackgroundWorker CheckUpdate = new BackgroundWorker();

        private IContainer components;

        System.Windows.Forms.Timer tmrMusic;

        System.Windows.Forms.Timer tmrDownload;

        ProgressBar pbDownload = new ProgressBar();

        /// <summary>
        /// True from the start of a download until the completion handler sees a cancel, a success
        /// or a final failure. Several places pump messages until it turns false, so only that
        /// handler and ShowFailMessage may clear it.
        /// </summary>
        bool Downloading = false;
        /// <summary>
        /// Set when a newer version is known. cmdClose_Click reads it to decide whether the update
        /// icon comes back after a sub-screen closes.
        /// </summary>
        bool UpdateAvailable = false;
        string updateversion = "";
        string updatedetails = "";

        /// <summary>
        /// Download errors since the last progress event. Progress resets it to 0, and each retry
        /// adds 1.
        /// </summary>
        int retryCount = 0;
        /// <summary>
        /// Last progress percentage drawn, so that repeated events with the same percentage skip
        /// the redraw.
        /// </summary>
        int pct = 0;
        
        /// <summary>
        /// Client size captured on the first background paint and reused for every later gradient
        /// fill.
        /// </summary>
        int FormWidth = 0;
        int FormHeight = 0;
        /// <summary>
        /// Starts at -1, outside the slider's 0-100 range, so the first slider value the handler
        /// sees is never taken as unchanged.
        /// </summary>
        int GameVolume = -1;

        /// <summary>
        /// Time of the last download progress, a restart or a retry. The download timer measures
        /// stalls from this value.
        /// </summary>
        DateTime LastPBUpdate;

        /// <summary>
        /// The game form, created once on load. It is shown modally for new and resumed games and
        /// closed when the menu closes.
        /// </summary>
        public Game game;

        /// <summary>
        /// Runs on the worker thread. It reads the whole version file, splits out the version and
        /// details fields, and writes the encrypted text to update.dat for later starts. Any
        /// exception is swallowed, so a failed check leaves NewVersion unchanged and the completion
        /// handler sees no error.
        /// </summary>
        private void CheckUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckUpdate_DoWork");

            try
            {
                string versionInfo;
                using (WebClient versionClient = new WebClient())
                using (Stream stream = versionClient.OpenRead("http://www.frostylantern.example/apps/icy_words/version.txt"))
                using (StreamReader reader = new StreamReader(stream))
                    versionInfo = reader.ReadToEnd();

                int sepIndex = versionInfo.IndexOf("~", 0);
                updateversion = versionInfo.Substring(0, sepIndex);
                int lastIndex = sepIndex;
                sepIndex = versionInfo.IndexOf("~", sepIndex + 1);
                updatedetails = versionInfo.Substring(lastIndex + 1, sepIndex - lastIndex - 1);
                // NewVersion is set only after both fields parse. The completion handler compares
                // it on the UI thread once this method returns.
                NewVersion = updateversion;

                File.WriteAllText(Path.Combine(Program.SavePath, "update.dat"), Program.security.encrypt(versionInfo));
            }
            catch
            {
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckUpdate_DoWork");
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. It shows the update icon only when the fetched
        /// version is strictly greater than the running product version.
        /// </summary>
        private void CheckUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckUpdate_RunWorkerCompleted");

            if (e.Cancelled == false)
            {
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message, "Error Message");
                }
                else
                {
                    string currentVersion = Application.ProductVersion;
                    Version newVer = new Version(NewVersion);
                    Version curVer = new Version(currentVersion);

                    if (newVer > curVer)
                    {
                        UpdateAvailable = true;
                        imgUpdate.Visible = true;
                        Tip.SetToolTip(imgUpdate, "An update is available.");
                    }
                }
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckUpdate_RunWorkerCompleted");
        }

        /// <summary>
        /// Reads the cached version text from update.dat. It returns true and fills updateversion
        /// and updatedetails when that version is newer than the running build. Otherwise it
        /// deletes the file, so the next check goes online.
        /// </summary>
        private bool IsUpdateValid()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "IsUpdateValid");

            string versionInfo = Program.security.decrypt(File.ReadAllText(Path.Combine(Program.SavePath, "update.dat")));

            int sepIndex = versionInfo.IndexOf("~", 0);
            // Only the version field is parsed up front. The details are split out only when the
            // update is still newer.
            NewVersion = versionInfo.Substring(0, sepIndex);

            string currentVersion = Application.ProductVersion;
            Version newVer = new Version(NewVersion);
            Version curVer = new Version(currentVersion);

            if (newVer > curVer)
            {
                updateversion = NewVersion;
                int lastIndex = sepIndex;
                sepIndex = versionInfo.IndexOf("~", sepIndex + 1);
                updatedetails = versionInfo.Substring(lastIndex + 1, sepIndex - lastIndex - 1);

                if (Debug.Enabled)
                    Debug.Update("MainMenu", "IsUpdateValid");

                return true;
            }

            // A cached version that is equal or older means the update is already installed or
            // stale, so the cache is removed.
            File.Delete(Path.Combine(Program.SavePath, "update.dat"));

            if (Debug.Enabled)
                Debug.Update("MainMenu", "IsUpdateValid");

            return false;
        }

        /// <summary>
        /// Called on load and again after a cancelled download. A valid cached update shows the
        /// icon at once and skips the network. Otherwise the check runs in the background, and the
        /// icon appears later from the completion handler.
        /// </summary>
        public void CheckForUpdate()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckForUpdate");

            bool checkOnline = true;

            // The && stops IsUpdateValid from reading a file that does not exist.
            if (File.Exists(Path.Combine(Program.SavePath, "update.dat")) && IsUpdateValid())
            {
                UpdateAvailable = true;
                imgUpdate.Visible = true;
                Tip.SetToolTip(imgUpdate, "An update is available.");
                checkOnline = false;
            }

            if (checkOnline)
            {
                // A check after a cancelled download runs on the same worker: its handlers go on once
                CheckUpdate.DoWork -= new DoWorkEventHandler(CheckUpdate_DoWork);
                CheckUpdate.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(CheckUpdate_RunWorkerCompleted);
                CheckUpdate.DoWork += new DoWorkEventHandler(CheckUpdate_DoWork);
                CheckUpdate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CheckUpdate_RunWorkerCompleted);
                CheckUpdate.RunWorkerAsync();
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckForUpdate");
        }

        /// <summary>
        /// Lays the scrolling credits box over the middle of the form and fills it with entries.
        /// Each entry is tagged by a one-character code and appended in display order. The box
        /// stays hidden until ShowCredits resets and starts it.
        /// </summary>
        private void CreateCreditsScreen()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateCreditsScreen");

            int left = 60;
            // The box is centred vertically. For a form height of 400, top is 80 and height is 400
            // - 160 = 240, and the box is drawn 10 px higher, at y = 70.
            int top = this.Height / 2 - 120;
            int width = this.Width - (left + 13);
            int height = this.Height - top * 2;

            sbox.Location = new Point(left, top - 10);
            sbox.Size = new Size(width, height);

            sbox.AddObject('I', "icy.png");
            sbox.AddObject('l', "Version " + Application.ProductVersion);
            sbox.AddObject('l', "Copyright 2012");
            sbox.AddObject('B');
            sbox.AddObject('L', "Created By");
            sbox.AddObject('B');
            sbox.AddObject('I', "Logo.png");
            sbox.AddObject('L', "Frosty Lantern Games");
            sbox.AddObject('H', "http://www.frostylantern.example");
            sbox.AddObject('B');
            sbox.AddObject('B');
            sbox.AddObject('L', "Music");
            sbox.AddObject('L', "=========================");
            sbox.AddObject('l', "JewelBeat");
            sbox.AddObject('h', "http://www.jewelbeat.com");
            sbox.AddObject('B');
            sbox.AddObject('L', "Third Party Controls");
            sbox.AddObject('L', "=========================");
            sbox.AddObject('l', "ZPlay");
            sbox.AddObject('l', "Milan Petrov");
            sbox.AddObject('h', "http://libzplay.sourceforge.net");
            sbox.AddObject('B');
            sbox.AddObject('L', "Sound Effects");
            sbox.AddObject('L', "=========================");
            sbox.AddObject('l', "Jordan Avery");
            sbox.AddObject('l', "Created With BFXR");
            sbox.AddObject('h', "http://www.bfxr.net");
            sbox.AddObject('B');
            sbox.AddObject('L', "Graphics");
            sbox.AddObject('L', "=========================");
            sbox.AddObject('l', "Jordan Avery");
            sbox.AddObject('l', "Created With Gimp");
            sbox.AddObject('h', "http://www.gimp.org");
            sbox.AddObject('B');
            sbox.AddObject('L', "Fonts");
            sbox.AddObject('L', "=========================");
            sbox.AddObject('l', "BlueStone");
            sbox.AddObject('l', "Peter Lang");
            sbox.AddObject('h', "http://www.fonts-one.example");
            sbox.AddObject('B');
            sbox.AddObject('l', "Dunkin");
            sbox.AddObject('l', "Owen Marsh");
            sbox.AddObject('h', "http://www.fonts-two.example");
            sbox.AddObject('B');
            sbox.AddObject('l', "Patinio Basica");
            sbox.AddObject('l', "Diego Ramos");
            sbox.AddObject('h', "http://fontblog.example");
            sbox.AddObject('B');
            sbox.AddObject('l', "Patinio Contexto");
            sbox.AddObject('l', "Diego Ramos");
            sbox.AddObject('h', "http://fontblog.example");
            sbox.AddObject('B');
            sbox.AddObject('l', "Blocky Basic");
            sbox.AddObject('l', "Jordan Avery");
            sbox.AddObject('h', "http://fontstruct.com/fontstructions/show/633330");

            sbox.Visible = false;
            this.Controls.Add(sbox);

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateCreditsScreen");
        }

        /// <summary>
        /// Sets the audio volume from the stored music setting rather than from the slider.
        /// </summary>
        private void SetMusicVolume()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "SetMusicVolume", "", true);

            Program.audio.SetVolume(Program.fileop.Music);
        }

        /// <summary>
        /// Builds the hidden download panel with its status label and progress bar, and attaches
        /// the download client's progress and completion handlers. This runs once per load, so each
        /// event reaches its handler once.
        /// </summary>
        private void CreateDownloadScreen()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateDownloadScreen");

            Font labelFont = new Font("Georgia", 14f, FontStyle.Regular, GraphicsUnit.Point, 0);

            pnlDownload.Left = 110;
            pnlDownload.Top = 85;
            pnlDownload.Height = 265;
            pnlDownload.Width = 500;
            pnlDownload.BackColor = Color.Transparent;
            pnlDownload.Visible = false;
            this.Controls.Add(pnlDownload);

            lblDownload.Top = 75;
            lblDownload.Left = 7;
            lblDownload.Font = labelFont;
            lblDownload.AutoSize = true;
            lblDownload.ForeColor = Color.White;
            lblDownload.Text = "Downloading Update, Please Wait...";
            lblDownload.Visible = true;
            pnlDownload.Controls.Add(lblDownload);

            pbDownload.Top = 100;
            pbDownload.Left = 5;
            pbDownload.Width = 325;
            pbDownload.ForeColor = Color.DarkGreen;
            pbDownload.BackColor = Color.DarkBlue;
            pbDownload.Visible = true;
            pnlDownload.Controls.Add(pbDownload);
            // The maximum of 100 lets the bar take the client's progress percentage directly.
            pbDownload.Maximum = 100;

            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateDownloadScreen");
        }

        /// <summary>
        /// Builds the hidden settings panel. The panel holds the volume slider, the sound effects
        /// check box, the difficulty list and the registration line, and the form itself holds the
        /// title and buttons. LoadRegistration must run before isRegistered is read, because that
        /// flag decides which controls are added.
        /// </summary>
        private void CreateSettingsScreen()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateSettingsScreen");

            Font labelFont = new Font("Georgia", 14f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Font comboFont = new Font("Georgia", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);

            pnlSettings.Left = 115;
            pnlSettings.Top = 85;
            pnlSettings.Height = 265;
            pnlSettings.Width = 500;
            pnlSettings.BackColor = Color.Transparent;
            pnlSettings.Visible = false;
            this.Controls.Add(pnlSettings);

            Font titleFont = new Font("BlueStone", 24f, FontStyle.Bold, GraphicsUnit.Point, 0);

            lblSettings.Text = "Settings";
            lblSettings.ForeColor = Color.White;
            lblSettings.AutoSize = true;
            lblSettings.Top = 30;
            lblSettings.Left = 155;
            lblSettings.Font = titleFont;
            lblSettings.BackColor = Color.Transparent;
            lblSettings.Visible = false;
            // The title goes on the form rather than the panel, so it must be shown and hidden
            // separately from pnlSettings.
            this.Controls.Add(lblSettings);

            Program.fileop.LoadRegistration();

            cmdRegister.Visible = false;

            if (Program.fileop.isRegistered)
            {
                lblRegister.Text = "Registered to: " + Program.fileop.username;
            }
            else
            {
                lblRegister.Text = "Unregistered Copy";
                // On an unregistered copy the difficulty cannot be changed, and a Register button
                // is added and wired here. Registered copies never get this button on the form.
                cboDifficulty.Enabled = false;

                cmdRegister.Text = "Register";
                cmdRegister.TabStop = false;
                cmdRegister.ForeColor = Color.White;
                cmdRegister.BackColor = Color.DarkBlue;
                cmdRegister.Top = 350;
                cmdRegister.Left = 85;
                this.Controls.Add(cmdRegister);
                cmdRegister.Click += new EventHandler(cmdRegister_Click);
            }

            lblRegister.ForeColor = Color.White;
            lblRegister.Top = 130;
            lblRegister.Left = 5;
            lblRegister.Font = labelFont;
            lblRegister.AutoSize = true;
            pnlSettings.Controls.Add(lblRegister);

            lblVolume.Text = "Game Volume";
            lblVolume.ForeColor = Color.White;
            lblVolume.Left = 5;
            lblVolume.Top = 10;
            lblVolume.AutoSize = true;
            lblVolume.Font = labelFont;
            lblVolume.BackColor = Color.Transparent;
            pnlSettings.Controls.Add(lblVolume);

            sldVolume.Left = 140;
            sldVolume.Top = 10;
            sldVolume.Width = 125;
            sldVolume.ThumbSize = 4;
            sldVolume.Minimum = 0;
            sldVolume.Maximum = 100;
            sldVolume.Value = 100;
            // The handler is attached before LoadSettings assigns the stored volume, so that
            // assignment can reach the audio object.
            sldVolume.ValueChanged += new EventHandler(sldVolume_ValueChanged);
            pnlSettings.Controls.Add(sldVolume);

            lblSFX.Text = "Enable Sound Effects";
            lblSFX.ForeColor = Color.White;
            lblSFX.Left = 5;
            lblSFX.Top = 45;
            lblSFX.AutoSize = true;
            lblSFX.Font = labelFont;
            lblSFX.BackColor = Color.Transparent;
            pnlSettings.Controls.Add(lblSFX);

            chkSFX.Left = 205;
            chkSFX.Top = 45;
            chkSFX.Visible = true;
            chkSFX.CheckedChanged += new EventHandler(chkSFX_ValueChanged);
            pnlSettings.Controls.Add(chkSFX);

            lblMode.Text = "Select Difficulty:";
            lblMode.ForeColor = Color.White;
            lblMode.Font = labelFont;
            lblMode.Left = 5;
            lblMode.Top = 80;
            lblMode.AutoSize = true;
            pnlSettings.Controls.Add(lblMode);

            cboDifficulty.Font = comboFont;
            cboDifficulty.BackColor = Color.DarkBlue;
            cboDifficulty.ForeColor = Color.White;
            cboDifficulty.Left = 165;
            cboDifficulty.Top = 80;
            cboDifficulty.Width = 75;
            cboDifficulty.Items.Add(" Easy");
            cboDifficulty.Items.Add(" Normal");
            cboDifficulty.Items.Add(" Hard");
            cboDifficulty.Items.Add(" Insane");
            // DropDownList allows no free text, so assigning Text selects the matching item. The
            // leading spaces are part of each item and must match exactly in LoadSettings and
            // SaveSettings.
            cboDifficulty.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDifficulty.Text = " Easy";
            pnlSettings.Controls.Add(cboDifficulty);

            cmdWordEdit.Text = "Word Editor";
            cmdWordEdit.TabStop = false;
            cmdWordEdit.ForeColor = Color.White;
            cmdWordEdit.BackColor = Color.DarkBlue;
            cmdWordEdit.Top = 350;
            cmdWordEdit.Left = 5;
            cmdWordEdit.Visible = false;
            this.Controls.Add(cmdWordEdit);
            cmdWordEdit.Click += new EventHandler(cmdWordEdit_Click);

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateSettingsScreen");
        }

        /// <summary>
        /// Passes the check box state straight to the audio object, which plays or skips later
        /// sound effects based on it.
        /// </summary>
        private void chkSFX_ValueChanged(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "chkSFX_ValueChanged", "", true);

            Program.audio.SFXEnabled = chkSFX.Checked;
        }

        /// <summary>
        /// Applies a new slider value to the audio volume. It plays a sample drip only while the
        /// settings panel is visible, so the value set while loading settings makes no sound.
        /// </summary>
        private void sldVolume_ValueChanged(object sender, EventArgs e)
        {
            if (GameVolume == sldVolume.Value)
                return;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "sldVolume_ValueChanged", sldVolume.Value.ToString());

            GameVolume = sldVolume.Value;
            // Pumps pending messages so the slider repaints before the audio call runs.
            Application.DoEvents();

            Program.audio.SetVolume(GameVolume);

            if (pnlSettings.Visible == true)
                Program.audio.PlaySFX("Drip.wav");

            if (Debug.Enabled)
                Debug.Update("MainMenu", "sldVolume_ValueChanged", Program.audio.GetVolume().ToString());
        }

        /// <summary>
        /// Places the hidden update icon in the top-right corner, 55 px in from the form's outer
        /// width. Update checks and cmdClose_Click show it.
        /// </summary>
        private void CreateUpdateIcon()
        {
            imgUpdate.Image = Program.graphic.GetGraphic("Update.png");
            imgUpdate.Top = 2;
            imgUpdate.Left = this.Width - 55;
            imgUpdate.BackColor = Color.Transparent;
            imgUpdate.Visible = false;
            this.Controls.Add(imgUpdate);
        }

        /// <summary>
        /// Builds the Close button shared by every sub-screen, plus the hidden logo, description
        /// text and website link of the about screen. ShowAbout only moves and reveals them.
        /// </summary>
        private void CreateAboutScreen()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateAboutScreen");

            cmdClose.Text = "Close";
            cmdClose.TabStop = false;
            cmdClose.BackColor = Color.DarkBlue;
            cmdClose.ForeColor = Color.White;
            cmdClose.Top = 350;
            cmdClose.Left = 185;
            cmdClose.Visible = false;
            this.Controls.Add(cmdClose);
            // This single Click handler serves settings, credits, about and the download cancel.
            // cmdClose_Click tells them apart by which panel is visible.
            cmdClose.Click += new EventHandler(cmdClose_Click);

            imgLogo.Image = Program.graphic.GetGraphic("Logo.png");
            imgLogo.Top = 80;
            imgLogo.Left = 65;
            imgLogo.Width = 150;
            imgLogo.Height = 250;
            imgLogo.BackColor = Color.Transparent;
            imgLogo.Visible = false;
            this.Controls.Add(imgLogo);

            lblAbout.Font = new Font("Palatino Linotype", 11f, FontStyle.Regular, GraphicsUnit.Point, 0);
            string about = Application.ProductName + "\r\n" + Application.ProductVersion + "\r\n\r\nA fun and entertaining game where you must form words from ice cubes that contain letters and special images as they are dropped and floating in a partially filled beverage.\r\n\r\nCopyright (c) 2012\r\nFrosty Lantern Games";
            lblAbout.Text = about;
            lblAbout.ForeColor = Color.White;
            lblAbout.Left = 225;
            lblAbout.Top = 85;
            lblAbout.Width = 250;
            lblAbout.Height = 225;
            lblAbout.BackColor = Color.Transparent;
            lblAbout.Visible = false;
            this.Controls.Add(lblAbout);

            lblWebsite.Font = new Font("Palatino Linotype", 11f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblWebsite.Text = "http://www.frostylantern.example";
            lblWebsite.LinkColor = Color.White;
            lblWebsite.Top = 305;
            lblWebsite.Left = 227;
            lblWebsite.AutoSize = true;
            lblWebsite.BackColor = Color.Transparent;
            lblWebsite.Visible = false;
            this.Controls.Add(lblWebsite);
            lblWebsite.LinkClicked += new LinkLabelLinkClickedEventHandler(lblWebsite_LinkClicked);

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateAboutScreen");
        }

        private void lblWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Program.general.OpenAddress(lblWebsite.Text);
        }

        /// <summary>
        /// Enables "Resume Game" only while a game.sav file exists in the save folder. It is called
        /// when the labels are built and each time the form's visibility changes, such as after a
        /// game dialog returns.
        /// </summary>
        private void CheckForSavedGame()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckForSavedGame");

            if (File.Exists(Path.Combine(Program.SavePath, "game.sav")))
                Choices[1].Enabled = true;
            else
                Choices[1].Enabled = false;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CheckForSavedGame");
        }

        /// <summary>
        /// Creates the eight menu labels in a vertical column centred on the form. Each label's Tag
        /// holds its index, which the mouse and click handlers use to find it in Choices.
        /// </summary>
        private void CreateLabels()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateLabels");

            Choices = new Label[8];

            float center, offset, top;

            for (int i = 0; i < 8; i++)
            {
                Choices[i] = new Label();
                Choices[i].AutoSize = true;
                Choices[i].BackColor = Color.Transparent;
                Choices[i].Font = new Font("BlueStone", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
                Choices[i].ForeColor = Color.White;
                Choices[i].TextAlign = ContentAlignment.MiddleCenter;
                Choices[i].Tag = i.ToString();
                Choices[i].Click += new EventHandler(Menu_Click);
                Choices[i].MouseEnter += new EventHandler(Menu_MouseEnter);
                Choices[i].MouseLeave += new EventHandler(Menu_MouseLeave);
                Choices[i].Visible = true;

                switch (i)
                {
                    case 0:
                        Choices[i].Text = "New Game";
                        break;
                    case 1:
                        Choices[i].Text = "Resume Game";
                        // This is called right after label 1 is created, and Choices[1] already
                        // exists at that point.
                        CheckForSavedGame();
                        break;
                    case 2:
                        Choices[i].Text = "Options";
                        break;
                    case 3:
                        Choices[i].Text = "High Scores";
                        break;
                    case 4:
                        Choices[i].Text = "How To Play";
                        break;
                    case 5:
                        Choices[i].Text = "Credits";
                        break;
                    case 6:
                        Choices[i].Text = "About";
                        break;
                    case 7:
                        Choices[i].Text = "Quit";
                        break;
                }

                // The label is added before its position is computed because its AutoSize width
                // and height are used to centre it.
                this.Controls.Add(Choices[i]);

                center = this.Height / 2 - Choices[i].Height / 2;
                // Labels are spaced 42 px apart. For i = 0, offset = 42 * 4.5 - 31 = 158, so the
                // label sits 158 px above centre. For i = 7, offset = -136, so it sits 136 px
                // below centre.
                offset = 42f * (4.5f - i) - 31f;
                top = center - offset;

                Choices[i].Top = Convert.ToInt32(top);
                Choices[i].Left = this.Width / 2 - Choices[i].Width / 2;
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "CreateLabels");
        }

        /// <summary>
        /// Centres the form using the primary screen's working area size.
        /// </summary>
        private void ReCenterForm()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "ReCenterForm");

            Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
            this.Top = workArea.Height / 2 - this.Height / 2;
            this.Left = workArea.Width / 2 - this.Width / 2;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "ReCenterForm");
        }

        /// <summary>
        /// Builds the whole menu. The form is sized to the title image before ReCenterForm and
        /// CreateLabels run, because both read Height and Width. The saved settings are loaded
        /// last, once the controls they set exist.
        /// </summary>
        private void InitializeMenu()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "InitializeMenu");

            // User painting with double buffering, together with the OnPaintBackground override,
            // draws the gradient without flicker.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            this.Text = Program.Name;

            imgTitle.Image = Program.graphic.GetGraphic("Title.png");
            imgTitle.SizeMode = PictureBoxSizeMode.AutoSize;
            // Mono sizes an AutoSize picture only once a parent lays it out
            imgTitle.Size = imgTitle.PreferredSize;
            imgTitle.Left = 5;
            imgTitle.Top = 5;

            this.Height = imgTitle.Height + 35;
            this.Width = 510;

            ReCenterForm();

            CreateLabels();
            CreateAboutScreen();
            CreateUpdateIcon();
            CreateSettingsScreen();
            CreateDownloadScreen();
            CreateCreditsScreen();

            imgTitle.BackColor = Color.Transparent;
            // Controls added later sit lower in the z-order. The transparent panel and the title
            // image therefore go behind every label and panel added earlier.
            this.Controls.Add(new TransparentPanel());
            this.Controls.Add(imgTitle);

            LoadSettings();

            // Other code can read this flag to know that the menu controls are built.
            Program.MainMenuReady = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "InitializeMenu");
        }

        /// <summary>
        /// Only the designer parts and the icon are set up here. The rest of the menu is built in
        /// MainMenu_Load.
        /// </summary>
        public MainMenu()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MainMenu", "", true);

            InitializeComponent();

            this.Icon = Program.graphic.GetIcon("icon.ico");
        }

        /// <summary>
        /// Fills the form with a vertical gradient from light blue to dark blue at 90 degrees. The
        /// rectangle uses the client size measured on the first paint and cached in FormWidth and
        /// FormHeight.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "OnPaintBackground");

            if (FormHeight == 0)
            {
                FormWidth = ClientSize.Width;
                FormHeight = ClientSize.Height;
            }

            Rectangle backRect = new Rectangle(0, 0, FormWidth, FormHeight);

            using (System.Drawing.Drawing2D.LinearGradientBrush linBrush =
                new System.Drawing.Drawing2D.LinearGradientBrush(backRect,
                Color.LightBlue, Color.DarkBlue, 90))
            {
                e.Graphics.FillRectangle(linBrush, backRect);
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "OnPaintBackground");
        }

        /// <summary>
        /// Builds the menu, creates the game form, and pumps messages until Program.GameReady
        /// becomes true. It then enables balloon tips, wires the update icon, starts the update
        /// check and starts the title music.
        /// </summary>
        private void MainMenu_Load(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MainMenu_Load");

            InitializeMenu();

            game = new Game();

            do
            {
                // This loop has no timeout. It ends only when the game side sets
                // Program.GameReady.
                Application.DoEvents();
            } while (Program.GameReady == false);
            
            Application.DoEvents();

            Tip.IsBalloon = true;

            imgUpdate.Click += new EventHandler(imgUpdate_Click);

            CheckForUpdate();

            StartTitleMusic();

            if (Debug.Enabled)
                Debug.Update("MainMenu", "MainMenu_Load");
        }

        /// <summary>
        /// Turns the hovered label red and plays the hover sound. The label's Tag supplies its
        /// index in Choices.
        /// </summary>
        private void Menu_MouseEnter(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "Menu_MouseEnter");

            Label lbl = sender as Label;
            int tag = Convert.ToInt32(lbl.Tag);
            Choices[tag].ForeColor = System.Drawing.Color.Red;
            Program.audio.PlaySFX("hover.wav");

            if (Debug.Enabled)
                Debug.Update("MainMenu", "Menu_MouseEnter");
        }

        /// <summary>
        /// Restores the label's white colour. Together with MouseEnter, only the label under the
        /// pointer stays red.
        /// </summary>
        private void Menu_MouseLeave(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "Menu_MouseLeave");

            Label lbl = sender as Label;
            int tag = Convert.ToInt32(lbl.Tag);
            Choices[tag].ForeColor = System.Drawing.Color.White;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "Menu_MouseLeave");
        }

        /// <summary>
        /// Slides the labels sideways in 90 steps of 10 px, 900 px in total. Odd-indexed labels
        /// move one way and even-indexed labels the other, with direction deciding which. Clicks
        /// are detached first and are put back only when direction is -1, as in MoveMenu.
        /// </summary>
        private void MoveMenu2(int direction)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MoveMouse2", direction.ToString());

            for (int j = 0; j < 8; j++)
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method. Removing one that is not attached does nothing.
                Choices[j].Click -= new EventHandler(Menu_Click);
            }

            for (int k = 0; k < 90; k++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (Program.general.IsOdd(j) == true)
                        Choices[j].Left -= 10 * direction;
                    else
                        Choices[j].Left += 10 * direction;
                }
                Application.DoEvents();
            }

            if (direction == -1)
            {
                for (int j = 0; j < 8; j++)
                {
                    Choices[j].Click += new EventHandler(Menu_Click);
                }
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "MoveMouse2", direction.ToString());
        }

        /// <summary>
        /// Slides the labels vertically, one label at a time, in 75 steps of 10 px, 750 px each.
        /// Direction 1 moves them down off the form, and -1 brings them back. Clicks are detached
        /// for the slide and re-attached only on the return, so labels that are off screen cannot
        /// open anything.
        /// </summary>
        private void MoveMenu(int direction)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MoveMouse", direction.ToString());

            for (int j = 0; j < 8; j++)
            {
                Choices[j].Click -= new EventHandler(Menu_Click);
            }

            for (int j = 0; j < 8; j++)
            {
                for (int k = 0; k < 75; k++)
                {
                    Choices[j].Top += 10 * direction;
                    Application.DoEvents();
                }
            }

            if (direction == -1)
            {
                for (int j = 0; j < 8; j++)
                {
                    Choices[j].Click += new EventHandler(Menu_Click);
                }
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "MoveMouse", direction.ToString());
        }

        /// <summary>
        /// Marks a download as running, resets the status text, and shows the download panel. The
        /// 0% text is drawn straight onto the progress bar, so the bar's own repaint can erase it
        /// until the next progress event draws again.
        /// </summary>
        private void ShowDownloadPanel()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowDownloadPanel");

            Downloading = true;

            using (Graphics pbGraphics = pbDownload.CreateGraphics())
            using (Font pbFont = new Font("Arial", 8.25f, FontStyle.Regular))
                pbGraphics.DrawString(""+0+"%", pbFont, System.Drawing.Brushes.White, new PointF(pbDownload.Width / 2 - 10, pbDownload.Height / 2 - 7));

            lblDownload.ForeColor = System.Drawing.Color.White;
            lblDownload.Text = "Downloading Update, Please Wait...";

            pnlDownload.Visible = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowDownloadPanel");
        }

        /// <summary>
        /// Lays out the buttons along the bottom and shows the settings panel. With the default 75
        /// px button and a 510 px form, an unregistered copy gets Word Editor at 218, Register at
        /// 218 - 75 - 5 = 138 and Close at 218 + 75 + 5 = 298.
        /// </summary>
        private void ShowSettings()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowSettings");

            // The update icon is hidden while any sub-screen is open. cmdClose_Click shows it
            // again if UpdateAvailable is still set.
            imgUpdate.Visible = false;

            this.cmdWordEdit.Top = this.Height - (cmdWordEdit.Height + 35);
            this.cmdClose.Top = cmdWordEdit.Top;
            
            if (Program.fileop.isRegistered)
            {
                // With two buttons, Word Editor's left edge is placed one Register-button width
                // left of centre, minus 5. Close then starts 5 px past Word Editor's right edge.
                this.cmdWordEdit.Left = this.Width / 2 - cmdRegister.Width - 5;
                this.cmdClose.Left = cmdWordEdit.Right + 5;
            }
            else
            {
                this.cmdWordEdit.Left = this.Width / 2 - cmdWordEdit.Width / 2;
                this.cmdRegister.Left = cmdWordEdit.Left - cmdRegister.Width - 5;
                this.cmdClose.Left = cmdWordEdit.Right + 5;
                
                this.cmdRegister.Top = cmdWordEdit.Top;
                this.cmdRegister.Visible = true;
            }

            cmdWordEdit.Visible = true;
            this.cmdClose.Visible = true;

            pnlSettings.Visible = true;
            lblSettings.Visible = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowSettings");
        }

        /// <summary>
        /// Centres the Close button under the credits box, then resets and starts the scroll so the
        /// credits always begin from the top.
        /// </summary>
        private void ShowCredits()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowCredits");

            imgUpdate.Visible = false;

            this.cmdClose.Top = this.Height - (cmdClose.Height + 35);
            this.cmdClose.Left = sbox.Width / 2 - cmdClose.Width / 2 + sbox.Left;
            sbox.Visible = true;
            sbox.Reset();
            sbox.Start();
            
            this.cmdClose.Visible = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowCredits");
        }

        /// <summary>
        /// Centres the Close button and shows the about controls that CreateAboutScreen built
        /// hidden.
        /// </summary>
        private void ShowAbout()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowAbout");

            imgUpdate.Visible = false;
            
            this.cmdClose.Top = this.Height - (cmdClose.Height + 35);
            this.cmdClose.Left = this.Width / 2 - cmdClose.Width / 2;
            this.cmdClose.Visible = true;
            this.lblAbout.Visible = true;
            this.imgLogo.Visible = true;
            this.lblLogo.Visible = true;
            lblWebsite.Visible = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "ShowAbout");
        }

        /// <summary>
        /// Shows the version and details of the update and asks whether to download it. On Yes it
        /// clears the update state, stops the music, resets the retry and stall tracking, deletes
        /// the cached update.dat, slides the menu away and starts the download.
        /// </summary>
        private void imgUpdate_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "imgUpdate_Click");

            string msg = "An updated version ("+updateversion+") of this software has been found.\r\n"+updatedetails+"\r\n\r\nWould you like to download the update?";

            if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show(msg, "Update", MessageBoxButtons.YesNo))
            {
                UpdateAvailable = false;
                imgUpdate.Visible = false;
                StopTitleMusic();

                retryCount = 0;
                LastPBUpdate = System.DateTime.Now;

                // With the cache gone, a check after a cancelled download goes online rather than
                // reusing this entry.
                File.Delete(System.IO.Path.Combine(Program.SavePath, "update.dat"));

                MoveMenu(1);
                DownloadUpdate();

                if (Debug.Enabled)
                    Debug.Update("MainMenu", "imgUpdate_Click");
            }
        }

        /// <summary>
        /// Opens the word editor modally. The title music is stopped first and is not restarted
        /// here; the settings Close restarts it.
        /// </summary>
        private void cmdWordEdit_Click(object sender, EventArgs e)
        {
            StopTitleMusic();

            WordEditor frm = new WordEditor();
            frm.ShowDialog();
            frm.Dispose();

            cboDifficulty.Focus();
        }

        /// <summary>
        /// Opens the registration dialog. When the user did not cancel and saving succeeds, it
        /// shows "Please Wait..." centred on the form, hides the settings controls and closes the
        /// menu.
        /// </summary>
        private void cmdRegister_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "cmdRegister_Click");

            Register frm = new Register();
            frm.ShowDialog();
            frm.Dispose();
            if (Program.fileop.cancelreg == false)
            {
                if (Program.fileop.SaveRegistration(Program.fileop.username, Program.fileop.email, Program.fileop.registerkey) == true)
                {
                    this.imgUpdate.Visible = false;

                    lblSettings.Text = "Please Wait...";

                    // The label is AutoSize, so the new text has already changed its width and
                    // height before this centring reads them.
                    lblSettings.Top = this.Height / 2 - lblSettings.Height / 2;
                    lblSettings.Left = this.Width / 2 - lblSettings.Width / 2;

                    pnlSettings.Visible = false;
                    cmdClose.Visible = false;
                    cmdRegister.Visible = false;
                    Application.DoEvents();

                    lblSettings.Visible = false;
                    this.Close();
                }
            }

            cboDifficulty.Focus();

            if (Debug.Enabled)
                Debug.Update("MainMenu", "cmdRegister_Click");
        }

        /// <summary>
        /// Loads the saved sound effects, volume and difficulty values and applies them to the
        /// controls. Setting the slider value can reach sldVolume_ValueChanged, which sets the
        /// audio volume. A difficulty outside 0-3 leaves the list as it was.
        /// </summary>
        private void LoadSettings()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "LoadSettings");

            int SFX = 0;
            int Volume = 0;
            int Difficulty = 0;

            Program.fileop.LoadSettings(ref SFX, ref Volume, ref Difficulty);

            if (SFX == 1)
                chkSFX.Checked = true;
            else
                chkSFX.Checked = false;

            sldVolume.Value = Volume;

            switch (Difficulty)
            {
                case 0:
                    cboDifficulty.Text = " Easy";
                    break;
                case 1:
                    cboDifficulty.Text = " Normal";
                    break;
                case 2:
                    cboDifficulty.Text = " Hard";
                    break;
                case 3:
                    cboDifficulty.Text = " Insane";
                    break;
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "LoadSettings");
        }

        /// <summary>
        /// Maps the difficulty text back to 0-3, with unmatched text giving 0, and saves the three
        /// settings. It also copies the difficulty into fileop.Difficulty so later code sees it
        /// without reloading.
        /// </summary>
        private void SaveSettings()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "SaveSettings");

            int Difficulty = 0;
            int SFX = 0;

            switch (cboDifficulty.Text)
            {
                case " Easy":
                    Difficulty = 0;
                    break;
                case " Normal":
                    Difficulty = 1;
                    break;
                case " Hard":
                    Difficulty = 2;
                    break;
                case " Insane":
                    Difficulty = 3;
                    break;
            }

            if (chkSFX.Checked == true)
                SFX = 1;

            Program.fileop.SaveSettings(SFX, sldVolume.Value, Difficulty);
            Program.fileop.Difficulty = Difficulty;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "SaveSettings");
        }

        /// <summary>
        /// Handles the shared Close/Cancel button. During a download it cancels, starts a fresh
        /// update check and waits until the completion handler clears Downloading. Otherwise it
        /// restarts the music and saves settings for the settings screen, stops the credits scroll,
        /// and hides every sub-screen control. Both paths slide the menu back and restore the
        /// update icon if an update is still known.
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "cmdClose_Click");

            if (pnlDownload.Visible == true)
            {
                // The timer is stopped first so it cannot start its own cancel or retry while this
                // cancel is running.
                tmrDownload.Enabled = false;

                pnlDownload.Visible = false;
                cmdClose.Text = "Close";
                cmdClose.Visible = false;
                StartTitleMusic();

                client.CancelAsync();

                CheckForUpdate();

                // This waits for client_DownloadFileCompleted to report the cancel. Only then can
                // the menu slide back and the client be reused.
                while(Downloading == true)
                {
                    Application.DoEvents();
                }
            }
            else
            {
                // The settings screen faded the music out when it opened, so it is restarted only
                // when that screen closes.
                if (pnlSettings.Visible == true)
                    StartTitleMusic();

                if (sbox.Visible == true)
                    sbox.Stop();

                if (pnlSettings.Visible == true)
                    SaveSettings();

                cmdRegister.Visible = false;
                cmdClose.Visible = false;
                cmdWordEdit.Visible = false;
                lblWebsite.Visible = false;
                lblAbout.Visible = false;
                imgLogo.Visible = false;
                lblLogo.Visible = false;
                pnlSettings.Visible = false;
                lblSettings.Visible = false;
                sbox.Visible = false;
            }
            
            MoveMenu(-1);

            if (UpdateAvailable == true)
                imgUpdate.Visible = true;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "cmdClose_Click");
        }

        /// <summary>
        /// Opens the choice whose index is in the clicked label's Tag. New and resumed games share
        /// one path that differs only by Program.ContinueGame. The sub-screens slide the menu away
        /// before showing, and Quit closes the form.
        /// </summary>
        private void Menu_Click(object sender, EventArgs e)
        {
            Label lbl = sender as Label;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "Menu_Click", lbl.Tag.ToString(), true);

            int index = Convert.ToInt32(lbl.Tag);

            // Credits (index 5) skips the select sound.
            if (index != 5)
                Program.audio.PlaySFX("select.wav");

            switch (index)
            {
                case 0:     // New Game
                case 1:     // Resume Game
                    StopTitleMusic();
                    this.Visible = false;
                    if (index == 1)
                    {
                        Program.ContinueGame = true;
                    }
                    else
                    {
                        Program.ContinueGame = false;
                    }

                    // This is modal. The menu stays hidden until the game dialog returns, and is
                    // then re-shown and its music restarted.
                    game.ShowDialog();
                    // Mono leaves the menu disabled when the game hides itself instead of closing
                    this.Enabled = true;
                    this.Visible = true;

                    StartTitleMusic();
                    break;
                case 2:     // Options
                    MoveMenu(1);
                    FadeOutTitleMusic();
                    ShowSettings();
                    break;
                case 3:     // High Scores
                    HighScores hs = new HighScores(-1);
                    StopTitleMusic();
                    hs.ShowDialog();
                    hs.Dispose();
                    StartTitleMusic();
                    break;
                case 4:     // How to Play
                    HowToPlay htp = new HowToPlay();
                    htp.ShowDialog();
                    htp.Dispose();
                    break;
                case 5:     // Credits
                    MoveMenu(1);
                    ShowCredits();
                    break;
                case 6:     // About
                    MoveMenu(1);
                    ShowAbout();
                    break;
                case 7:     // Quit
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Disables the music timer before stopping the track, so a tick cannot restart the music
        /// afterwards.
        /// </summary>
        private void StopTitleMusic()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "StopTitleMusic");

            tmrMusic.Enabled = false;
            Program.audio.StopBackgroundMusic();

            if (Debug.Enabled)
                Debug.Update("MainMenu", "StopTitleMusic");
        }

        /// <summary>
        /// Starts the title track and enables the one-second timer that calls
        /// RestartBackgroundMusic while the title music is on.
        /// </summary>
        private void StartTitleMusic()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "StartTitleMusic");

            tmrMusic.Enabled = true;
            Program.audio.StartBackgroundMusic("title.ogg");

            if (Debug.Enabled)
                Debug.Update("MainMenu", "StartTitleMusic");
        }

        /// <summary>
        /// Like StopTitleMusic, but it lets the audio object fade the track out instead of stopping
        /// it.
        /// </summary>
        private void FadeOutTitleMusic()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "FadeOutTitleMusic");

            tmrMusic.Enabled = false;
            Program.audio.FadeOutMusic();

            if (Debug.Enabled)
                Debug.Update("MainMenu", "FadeOutTitleMusic");
        }

        /// <summary>
        /// Starts or restarts the download of the installer into Program.general.SavePath. It turns
        /// the Close button into Cancel, starts the stall watchdog and shows the panel with the bar
        /// at 0. Retries call this again, which reuses the same client and its handlers.
        /// </summary>
        private void DownloadUpdate()
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "DownloadUpdate");

            cmdClose.Text = "Cancel";
            cmdClose.Top = this.Height - (cmdClose.Height + 35);
            cmdClose.Left = this.Width / 2 - cmdClose.Width / 2 + 15;
            cmdClose.Visible = true;

            tmrDownload.Enabled = true;

            ShowDownloadPanel();

            pbDownload.Value = 0;

            client.DownloadFileAsync(new Uri("http://www.frostylantern.example/apps/icy_words/setup.exe"), (Path.Combine(Program.general.SavePath, "Setup.exe")));

            if (Debug.Enabled)
                Debug.Update("MainMenu", "DownloadUpdate");
        }

        /// <summary>
        /// Runs when the download ends. A cancel clears Downloading so waiting loops can go on. An
        /// error leads to a retry while retryCount is at most maxRetry, or else to the failure
        /// message. A success runs the downloaded installer and closes the menu.
        /// </summary>
        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "client_DownloadFileCompleted", true);

            tmrDownload.Enabled = false;
            cmdClose.Visible = false;
            cmdClose.Text = "Close";

            if (e.Cancelled == true)
            {
                Downloading = false;
            }
            else
            {
                if (e.Error != null)
                {
                    // With maxRetry at 10 and no progress in between, retries run at counts 0
                    // through 10. At 11 the download fails.
                    if (retryCount <= maxRetry)
                        ShowRetryMessage();
                    else
                        ShowFailMessage();
                    
                    // Downloading stays true here because a retry continues the same download
                    // session.
                    return;
                }
                else
                {
                    Downloading = false;

                    Process myProcess = new Process();
                    ProcessStartInfo myProcessStartInfo = new ProcessStartInfo(Path.Combine(Program.general.SavePath, "Setup.exe"));
                    myProcess.StartInfo = myProcessStartInfo;
                    myProcess.Start();

                    // Downloading is already false and Close is hidden, so FormClosing neither
                    // waits nor cancels the close.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Shows the retry text and counts the attempt. It waits 2.5 seconds on the UI thread, then
        /// resets the stall time so the watchdog does not fire at once, and restarts the download.
        /// </summary>
        private void ShowRetryMessage()
        {
            lblDownload.Text = "Lost connection, retrying...";
            Application.DoEvents();

            retryCount++;
            System.Threading.Thread.Sleep(2500);

            LastPBUpdate = System.DateTime.Now;

            DownloadUpdate();
        }

        /// <summary>
        /// Ends the download session: it clears Downloading, shows the failure text and a message
        /// box, hides the panel and slides the menu back.
        /// </summary>
        private void ShowFailMessage()
        {
            Downloading = false;

            lblDownload.Text = "Update failed, please try again later.";
            Application.DoEvents();
            MessageBox.Show("The update could not be downloaded at this time.\r\nPlease try again later.", "Alert", MessageBoxButtons.OK, MessageBoxIcon.Hand);

            pnlDownload.Visible = false;
            MoveMenu(-1);
        }

        /// <summary>
        /// Any progress event resets the retry count and the stall time before the same-percentage
        /// check. A download that is advancing under one percent per event is therefore never
        /// treated as stalled.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            retryCount = 0;
            LastPBUpdate = System.DateTime.Now;

            if (e.ProgressPercentage == pct)
                return;

            pct = e.ProgressPercentage;

            if (Debug.Enabled)
                Debug.Update("MainMenu", "client_DownloadProgressChanged", pct.ToString());

            pbDownload.Value = pct;

            // The percentage is drawn over the bar after its value changes, using the same
            // position as in ShowDownloadPanel.
            using (Graphics pbGraphics = pbDownload.CreateGraphics())
            using (Font pbFont = new Font("Arial", 8.25f, FontStyle.Regular))
                pbGraphics.DrawString(""+pct+"%", pbFont, System.Drawing.Brushes.White, new PointF(pbDownload.Width / 2 - 10, pbDownload.Height / 2 - 7));
            
            if (Debug.Enabled)
                Debug.Update("MainMenu", "client_DownloadProgressChanged", pct.ToString());
        }

        /// <summary>
        /// Fires every 1000 ms while the title music is on and asks the audio object to restart the
        /// background music.
        /// </summary>
        private void tmrMusic_Tick(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "tmrMusic_Tick", "", true);

            Program.audio.RestartBackgroundMusic();
        }

        /// <summary>
        /// Before the form closes, a running download is cancelled and awaited. Then the client is
        /// disposed and the game form is closed, with CloseGame set first so the game side can tell
        /// this close apart from an in-game return.
        /// </summary>
        private void MainMenu_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MainMenu_FormClosing", "", true);

            if (cmdClose.Visible == true)
            {
                // The close only closes the screen shown; the program stays
                cmdClose.PerformClick();
                e.Cancel = true;
                return;
            }

            // The completion handler clears the flag once the cancel reports. Until then the
            // client is still in use and is not disposed.
            if (Downloading == true)
            {
                client.CancelAsync();

                while (Downloading == true)
                {
                    Application.DoEvents();
                }
            }

            client.Dispose();
            Program.CloseGame = true;
            game.Close();
        }

        /// <summary>
        /// Fires when the form is shown or hidden, including after a game dialog, so "Resume Game"
        /// follows whether a save file exists now.
        /// </summary>
        private void MainMenu_VisibleChanged(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "MainMenu_VisibleChanged", "", true);

            CheckForSavedGame();
        }

        /// <summary>
        /// Checks once a second how long the download has gone without progress. With maxRetry at
        /// 10, more than 25 seconds or reaching 10 retries cancels and fails. Otherwise more than 4
        /// seconds cancels and retries, so 5 stalled seconds starts a retry. Each branch waits for
        /// the cancel to be reported before it goes on.
        /// </summary>
        private void tmrDownload_Tick(object sender, EventArgs e)
        {
            if (Debug.Enabled)
                Debug.Update("MainMenu", "tmrDownload_Tick");

            TimeSpan secs = System.DateTime.Now - LastPBUpdate;

            if (secs.Seconds > (maxRetry * 2.5) | retryCount == maxRetry)
            {
                tmrDownload.Enabled = false;

                client.CancelAsync();

                // The cancel's completion handler clears Downloading, and only after that may
                // ShowFailMessage run and reuse the state.
                while (Downloading == true)
                {
                    Application.DoEvents();
                }

                ShowFailMessage();
            }
            else if (secs.Seconds > 4)
            {
                client.CancelAsync();

                while (Downloading == true)
                {
                    Application.DoEvents();
                }

                ShowRetryMessage();
            }

            if (Debug.Enabled)
                Debug.Update("MainMenu", "tmrDownload_Tick", secs.Seconds.ToString());
        }

        /// <summary>
        /// The components container owns the two timers, so disposing it stops and frees them with
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the music and download timers at one-second intervals and wires Load,
        /// FormClosing and VisibleChanged. The starting size and title set here are replaced by
        /// InitializeMenu on load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tmrMusic = new System.Windows.Forms.Timer(this.components);
            this.tmrDownload = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrMusic
            // 
            this.tmrMusic.Interval = 1000;
            this.tmrMusic.Tick += new EventHandler(this.tmrMusic_Tick);
            // 
            // tmrDownload
            // 
            this.tmrDownload.Interval = 1000;
            this.tmrDownload.Tick += new EventHandler(this.tmrDownload_Tick);
            // 
            // MainMenu
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(652, 442);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainMenu";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Icy Words 0.5";
            this.FormClosing += new FormClosingEventHandler(this.MainMenu_FormClosing);
            this.Load += new EventHandler(this.MainMenu_Load);
            this.VisibleChanged += new EventHandler(this.MainMenu_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
