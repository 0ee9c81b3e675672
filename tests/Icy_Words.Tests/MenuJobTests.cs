/*
 * Exercises the main menu's choices on a menu from StartMenu. Click selects a choice by its label,
 * private handlers are called through Priv.Call, and a Dialogs scope answers every form that opens
 * while it is alive. It records the messages it saw in Seen as "caption: text", which the tests
 * match by prefix. Settings, registration and the word list are checked through Program.fileop,
 * Program.audio and Program.ThreeLetter. The update tests work from a cached update.dat or from
 * the menu's own check, and follow the download path through to the installer or to the failure
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// Jobs 8 to 13, 15 and 16: the main menu's choices and the update
    /// </summary>
    public class MenuJobTests : GameTest
    {
        /// <summary>
        /// Reads the audio object's private mediaVal; the tests only compare it before and after an
        /// action and treat any change as a sound effect having played.
        /// </summary>
        static int EffectsPlayed()
        {
            return Priv.Get<int>(Program.audio, "mediaVal");
        }

        [Fact]
        public void OptionsSetTheVolumeAndEffectsAndCloseSavesThemForTheNextStart()
        {
            MainMenu menu = StartMenu();
            Click(menu, "Options");
            Slider slider = Priv.Get<Slider>(menu, "sldVolume");
            int effects = EffectsPlayed();

            // a click in the middle of the slider
            Priv.Call(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, slider.Width / 2, 5, 0));
            int volume = slider.Value;
            Assert.InRange(volume, 40, 60);
            Assert.Equal(volume, Program.audio.GetVolume());
            Assert.NotEqual(effects, EffectsPlayed());
            Assert.False(Priv.Get<ComboBox>(menu, "cboDifficulty").Enabled);

            // Unchecking the box turns effects off in the audio object at once, before anything is
            // saved.
            Priv.Get<CheckBox>(menu, "chkSFX").Checked = false;
            Assert.False(Program.audio.SFXEnabled);
            // Close saves the settings, so a second menu built after Dispose must read back the
            // same volume and effects setting.
            Priv.Call(menu, "cmdClose_Click", menu, EventArgs.Empty);
            menu.Dispose();

            MainMenu next = StartMenu();
            Assert.Equal(volume, Priv.Get<Slider>(next, "sldVolume").Value);
            Assert.Equal(volume, Program.audio.GetVolume());
            Assert.False(Priv.Get<CheckBox>(next, "chkSFX").Checked);
            Assert.Equal(0, Program.fileop.SFX);
        }

        [Fact]
        public void RegisterRefusesAKeyThatDoesNotValidateAndSavesNothing()
        {
            MainMenu menu = StartMenu();
            Click(menu, "Options");
            Dialogs dialogs = new Dialogs(form =>
            {
                if (form is Register)
                {
                    // The three text boxes are sorted by Top so the name, address and key go into
                    // the fields in screen order. Every form, including the refusal message, then
                    // gets OK.
                    TextBox[] boxes = Dialogs.All(form).OfType<TextBox>().OrderBy(box => box.Top).ToArray();
                    boxes[0].Text = "Jane Player";
                    boxes[1].Text = "jane@example.com";
                    boxes[2].Text = "ABCD-EFGH-IJKL";
                }
                return Dialogs.Press(form, "OK");
            });
            using (dialogs)
            {
                Priv.Call(menu, "cmdRegister_Click", menu, EventArgs.Empty);
            }

            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Registration: The software could not be registered"));
            // The entered user name is still held by fileop, but the key is refused, no reg.dat is
            // written and the copy stays unregistered.
            Assert.Equal("Jane Player", Program.fileop.username);
            Assert.False(File.Exists(SaveFile("reg.dat")));
            Assert.False(Program.fileop.isRegistered);
            Assert.True(menu.Visible);
        }

        [Fact]
        public void WordEditorAddsAWordAndSaveMakesTheGamePlayIt()
        {
            MainMenu menu = StartMenu();
            Click(menu, "Options");
            Assert.DoesNotContain("ZQX", Program.ThreeLetter);
            string selected = null;
            string[] listed = null;

            Dialogs dialogs = new Dialogs(form =>
            {
                WordEditor editor = form as WordEditor;
                if (editor == null)
                    return form.Text == "Add Word" ? Dialogs.Type(form, "z7qx") : Dialogs.Press(form, "OK");
                Priv.Call(editor, "cmdAdd_Click", editor, EventArgs.Empty);
                selected = Priv.Get<ListBox>(editor, "lstWords").Text;
                // Saving writes wordlist.dat and updates Program.ThreeLetter, so a new game can
                // draw ZQX without a restart.
                Priv.Call(editor, "cmdSave_Click", editor, EventArgs.Empty);
                ListBox list = Priv.Get<ListBox>(editor, "lstWords");
                listed = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
                // Cancel leaves the editor after the save has already been written.
                return Dialogs.Press(editor, "Cancel");
            });
            using (dialogs)
            {
                Priv.Call(menu, "cmdWordEdit_Click", menu, EventArgs.Empty);
            }

            Assert.Equal("ZQX", selected);
            // after the save the list still shows the X-Z tab's words
            Assert.Contains("ZQX", listed);
            Assert.All(listed, word => Assert.Contains(word[0], "XYZ"));
            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Status: Saved"));
            Assert.True(File.Exists(SaveFile("wordlist.dat")));
            Assert.Contains("ZQX", Program.ThreeLetter);
        }

        [Fact]
        public void HighScoresShowsTheMadeUpTableOfEachSkillInTurnWithMusic()
        {
            MainMenu menu = StartMenu();
            List<string> shown = new List<string>();
            bool music = false;

            using (new Dialogs(form =>
            {
                // The music state is read while the high-score window is open.
                music = Program.audio.isMusicPlaying();
                // Each tick of the update timer moves the window to the next skill, so four turns
                // read all four tables. Fields 9 to 11 hold the first row's name, score and word.
                for (int turn = 0; turn < 4; turn++)
                {
                    Label[] fields = Priv.Get<Label[]>(form, "lblField");
                    shown.Add(Priv.Get<int>(form, "Skill") + ":" + fields[9].Text + " " + fields[10].Text + " " + fields[11].Text);
                    Priv.Call(form, "tmrUpdate_Tick", form, EventArgs.Empty);
                }
                return Dialogs.Press(form, "Close");
            }))
            {
                Click(menu, "High Scores");
            }

            Assert.True(music);
            Assert.Equal(new[] { "0:AAA 105 SMILE", "1:AAA 158 SMILE", "2:AAA 210 SMILE", "3:AAA 585 JESTER" }, shown);
        }

        [Fact]
        public void HowToPlayShowsTheRulesUntilClosed()
        {
            MainMenu menu = StartMenu();
            string rules = null;

            using (new Dialogs(form =>
            {
                // The window is expected to hold exactly one text box; Single throws if there is
                // none or more than one.
                rules = Dialogs.All(form).OfType<TextBox>().Single().Text;
                return Dialogs.Press(form, "Close");
            }))
            {
                Click(menu, "How To Play");
            }

            Assert.Contains("Space drops it at once", rules);
            Assert.Contains("The shareware version ends at level 2", rules);
        }

        [Fact]
        public void CreditsScrollAndAboutShowsTheGameAndItsVersion()
        {
            MainMenu menu = StartMenu();
            Click(menu, "Credits");
            ScrollingBox credits = Priv.Get<ScrollingBox>(menu, "sbox");
            Label first = Priv.Get<Label[]>(credits, "label")[0];
            int top = first.Top;
            // Half a second of pumping lets the scroll timer move the first credit line up.
            Pump(500);
            Assert.True(credits.Visible);
            Assert.True(first.Top < top);

            // The menu's Close handler also hides the credits.
            Priv.Call(menu, "cmdClose_Click", menu, EventArgs.Empty);
            Assert.False(credits.Visible);

            Click(menu, "About");
            Label about = Priv.Get<Label>(menu, "lblAbout");
            Assert.True(about.Visible);
            // The About text begins with the game's name and its version, each on a line ending in
            // CR LF.
            Assert.StartsWith("Icy Words\r\n0.5.0.0\r\n", about.Text);
            Assert.True(Priv.Get<LinkLabel>(menu, "lblWebsite").Visible);

            // closing the window while About shows closes About only
            menu.Close();
            Assert.False(about.Visible);
            Assert.False(menu.IsDisposed);
            Assert.False(Program.CloseGame);
        }

        [Fact]
        public void TheCreditsStartAgainAfterTheirLastLineAndClearingThemRemovesTheirLines()
        {
            // A standalone box 100 pixels high with one text line and one 'B' entry, so its scroll
            // timer can be driven tick by tick without a menu.
            ScrollingBox credits = new ScrollingBox { Height = 100 };
            credits.AddObject('L', "Frosty Lantern Games");
            credits.AddObject('B');
            Label line = Priv.Get<Label[]>(credits, "label")[0];

            // the line starts below the box and leaves it at the top after some 160 ticks
            for (int tick = 0; tick < 200; tick++)
                Priv.Call(credits, "tmrScroll_Tick", credits, EventArgs.Empty);
            // Two hundred ticks carry the line past the top, so a positive Top means it has
            // started again from below.
            Assert.True(line.Top > 0);

            // Clearing removes every child control and disposes the labels.
            credits.ClearObjects();
            Assert.Empty(credits.Controls);
            Assert.True(line.IsDisposed);
        }

        [Fact]
        public void TheAboutLinkOpensTheWebsiteInTheBrowser()
        {
            // the desktop's browser is a script in the tests' temporary folder (xdg-open splits its
            // path at spaces) that writes down the address it is given
            string folder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string seen = Path.Combine(folder, "browser.txt"), browser = Path.Combine(folder, "browser.sh");
            File.Delete(seen);
            // The script writes its first argument to browser.txt, and chmod makes it executable.
            // Setting BROWSER points the link's browser launch at it.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + seen + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            Environment.SetEnvironmentVariable("BROWSER", browser);
            try
            {
                MainMenu menu = StartMenu();
                Click(menu, "About");
                LinkLabel website = Priv.Get<LinkLabel>(menu, "lblWebsite");
                Priv.Call(website, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(website.Links[0]));

                // The browser runs as a separate process, so the test waits until the file exists
                // and has content before reading it.
                WaitFor(() => File.Exists(seen) && File.ReadAllText(seen).Length > 0);
                Assert.Equal("http://www.frostylantern.example", File.ReadAllText(seen).Trim());
            }
            finally
            {
                // Clears BROWSER even when an assertion fails, so later tests do not launch the
                // script.
                Environment.SetEnvironmentVariable("BROWSER", null);
            }
        }

        [Fact]
        public void ANewerCachedUpdateShowsTheUpdateIconAtStart()
        {
            File.WriteAllText(SaveFile("update.dat"), Program.security.encrypt("0.6.0.0~New words~"));

            MainMenu menu = StartMenu();

            PictureBox icon = Priv.Get<PictureBox>(menu, "imgUpdate");
            Assert.True(icon.Visible);
            Assert.Equal("An update is available.", Priv.Get<ToolTip>(menu, "Tip").GetToolTip(icon));
        }

        [Fact]
        public void TheUpdateIconDownloadsSetupFromTheServerStartsItAndCloses()
        {
            MainMenu menu = StartMenu();
            // the update server stand-in offers 0.6.0.0
            WaitFor(() => Priv.Get<bool>(menu, "UpdateAvailable"));

            // Every form gets Yes, which accepts the update prompt. The wait then ends when the
            // menu is disposed or hidden after starting setup.
            Dialogs dialogs = new Dialogs(form => Dialogs.Press(form, "Yes"));
            using (dialogs)
            {
                Priv.Call(menu, "imgUpdate_Click", menu, EventArgs.Empty);
                WaitFor(() => menu.IsDisposed || !menu.Visible, 60);
            }

            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Update: An updated version (0.6.0.0) of this software has been found."));
            // The installer is downloaded into the save folder before it is started.
            Assert.True(File.Exists(SaveFile("Setup.exe")));
            // the installer stand-in reports that it ran
            WaitFor(() => File.Exists(SaveFile("setup.log")), 30);
        }

        [Fact]
        public void AnUpdateThatCannotBeDownloadedEndsInTheFailureMessageAndTheMenuAfterTheRetries()
        {
            File.WriteAllText(SaveFile("update.dat"), Program.security.encrypt("0.6.0.0~New words~"));
            // a folder where Setup.exe goes makes each attempt fail
            Directory.CreateDirectory(SaveFile("Setup.exe"));
            MainMenu menu = StartMenu();
            Label newGame = Choice(menu, "New Game");
            int top = newGame.Top;

            // a hung download waits for ever: the watchdog ends its wait and the test fails
            bool hung = false;
            // The watchdog fires after 90 seconds, marks the run as hung and clears Downloading so
            // the menu's wait loop can return instead of blocking the test forever.
            Timer watchdog = new Timer { Interval = 90000 };
            watchdog.Tick += (sender, e) => { hung = true; watchdog.Stop(); Priv.Set(menu, "Downloading", false); };
            // The update prompt is answered Yes and every other form, including the failure alert,
            // gets OK.
            Dialogs dialogs = new Dialogs(form => Dialogs.Press(form, Dialogs.IsMessage(form, "Update") ? "Yes" : "OK"));
            try
            {
                using (dialogs)
                {
                    watchdog.Start();
                    Priv.Call(menu, "imgUpdate_Click", menu, EventArgs.Empty);
                    // The wait ends when the download panel is hidden and the New Game label is
                    // back at its first Top, meaning the menu has been restored, or when the
                    // watchdog has fired.
                    WaitFor(() => hung || !Priv.Get<Panel>(menu, "pnlDownload").Visible && newGame.Top == top, 120);
                }
            }
            finally
            {
                // The watchdog is disposed and the directory removed even when the wait throws, so
                // later tests can write Setup.exe.
                watchdog.Dispose();
                Directory.Delete(SaveFile("Setup.exe"));
            }

            Assert.False(hung, "the download hung");
            Assert.Contains("Alert: The update could not be downloaded at this time.\r\nPlease try again later.", dialogs.Seen);
        }
    }
}
