/*
 * Tests that start the whole program through Program.Main by reflection and drive it with Dialogs
 * handlers, which are timers that answer each new visible form until the handler returns true. The
 * splash is accepted as soon as it shows, and the menu is only acted on once MenuUp sees it loaded
 * with no splash open. Each test clicks Quit so that Main returns. It then checks what the menu
 * showed, that quitting leaves no visible menu and no game.sav, and that /debug writes a trace
 * file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// Jobs 1, 14 and 18: the program run from Program.Main
    /// </summary>
    public class StartTests : GameTest
    {
        static void RunMain(params string[] args)
        {
            // Main takes a string[], so args is wrapped in an object[] to pass the array as one
            // argument rather than spread as params.
            Priv.Call(typeof(Program), "Main", new object[] { args });
        }

        /// <summary>
        /// The menu is up once its Load has ended, which closes the splash
        /// </summary>
        static bool MenuUp(Form form)
        {
            return form is MainMenu && !Application.OpenForms.OfType<Splash>().Any();
        }

        /// <summary>
        /// Runs the program and chooses Quit once the menu is up
        /// </summary>
        static void RunMainAndQuit(params string[] args)
        {
            using (new Dialogs(form =>
            {
                // A splash counts as answered so it is not offered again, while a menu that is
                // still loading returns false and is offered again on a later tick.
                if (!MenuUp(form))
                    return form is Splash;
                // Quit closes the menu from inside the handler, which lets the message loop in
                // Main end and RunMain return.
                Click((MainMenu)form, "Quit");
                return true;
            }))
            {
                RunMain(args);
            }
        }

        [Fact]
        public void StartShowsSplashThenMenuWithEightChoicesThatLightUpWithASound()
        {
            bool splashSeen = false;
            string[] choices = null;
            Color hovered = Color.Empty;
            int effectsBefore = 0, effectsAfter = 0;

            using (new Dialogs(form =>
            {
                if (form is Splash)
                {
                    splashSeen = true;
                    return true;
                }
                if (!MenuUp(form))
                    return false;
                MainMenu menu = (MainMenu)form;
                // Only visible labels are kept, so the expected list below holds the choices the
                // player can see, in array order.
                choices = Priv.Get<Label[]>(menu, "Choices").Where(label => label.Visible).Select(label => label.Text).ToArray();

                // The audio object's mediaVal is read before and after the hover, and the assert
                // below only needs it to change.
                effectsBefore = Priv.Get<int>(Program.audio, "mediaVal");
                Priv.Call(menu, "Menu_MouseEnter", Choice(menu, "Options"), EventArgs.Empty);
                hovered = Choice(menu, "Options").ForeColor;
                effectsAfter = Priv.Get<int>(Program.audio, "mediaVal");

                Click(menu, "Quit");
                return true;
            }))
            {
                RunMain();
            }

            Assert.True(splashSeen);
            Assert.False(Program.SplashOpen);
            Assert.Equal(new[] { "New Game", "Resume Game", "Options", "High Scores", "How To Play", "Credits", "About", "Quit" }, choices);
            Assert.Equal(Color.Red, hovered);
            Assert.NotEqual(effectsBefore, effectsAfter);
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            RunMainAndQuit();

            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is MainMenu && form.Visible);
            // Quitting straight from the menu with no game played must not leave a save file
            // behind.
            Assert.False(File.Exists(SaveFile("game.sav")));
        }

        [Fact]
        public void DebugSwitchWritesTheTraceToTheLogFile()
        {
            RunMainAndQuit("/debug");
            // Tracing is switched off before the log is read so nothing more is written to it.
            WelnoRix.Debug.Enabled = false;

            string[] trace = File.ReadAllLines(SaveFile("debug.log"));
            Assert.Contains(trace, line => line.EndsWith("Program.Main"));
            Assert.Equal(2, trace.Count(line => line.EndsWith("MainMenu.InitializeMenu")));
            // The click is traced with 7, which is Quit's zero-based position among the eight
            // choices checked in the first test.
            Assert.Contains(trace, line => line.Contains("* MainMenu.Menu_Click 7"));
        }
    }
}
