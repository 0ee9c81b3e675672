/*
 * Shows a borderless, centred splash form with splashscreen.png from the resource folder's
 * Graphics directory, sized to that image, and fades it in and out. Every 25 ms the timer raises
 * Opacity by 0.05 until the form is fully shown. CloseForm waits until the fade-in is complete and
 * then makes the step negative, so later ticks fade the form out by 0.03 each. When opacity
 * reaches zero the timer stops and Program.SplashOpen is cleared.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Icy_Words
{
    public partial class Splash : Form
    {
        private const int TimerValue = 25;
        private double OpacityIncrement = .05;
        private double OpacityDecrement = .03;
        /// <summary>
        /// Static copy of Opacity, updated on each tick and polled by CloseForm's wait loop.
        /// </summary>
        private static double OpacityValue;

        public Splash()
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "Splash");

            InitializeComponent();

            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            BackgroundImage = Image.FromFile(Path.Combine(Path.Combine(Program.ResourcePath, "Graphics"), "splashscreen.png"));

            ClientSize = BackgroundImage.Size;

            Opacity = 0;

            tmrFade.Interval = TimerValue;

            tmrFade.Start();

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "Splash");
        }

        private void tmrFade_Tick(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "tmrFade_Tick");

            // The sign of OpacityIncrement selects the phase: positive means fading in, negative
            // means fading out.
            if (OpacityIncrement > 0)
            {
                if (Opacity < 1)
                    Opacity += OpacityIncrement;
            }
            else
            {
                if (Opacity > 0)
                    Opacity += OpacityIncrement;
                else
                {
                    tmrFade.Enabled = false;
                    Program.SplashOpen = false;
                }
            }

            OpacityValue = Opacity;

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "tmrFade_Tick");
        }

        public void CloseForm()
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "CloseForm");

            // Application.DoEvents lets timer ticks run while this loop blocks, so the fade-in,
            // about 20 ticks, can finish.
            while (OpacityValue < 1)
                Application.DoEvents();

            // From here each tick lowers opacity by 0.03, taking about 34 ticks to reach 0.
            OpacityIncrement = -OpacityDecrement;

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("Splash", "CloseForm");
        }
    }
}
