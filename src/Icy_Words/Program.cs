using System;
using System.Windows.Forms;
using WelnoRix;

namespace Icy_Words
{
    /// <summary>
    /// Starts the game and holds the state the forms share
    /// </summary>
    static class Program
    {
        public static string Name = "Icy Words 0.5";

        public static bool SplashOpen = false;
        public static bool MainMenuReady = false;
        public static bool GameReady = false;
        public static bool ContinueGame = false;
        public static bool CloseGame = false;
        public static bool Finished = false;

        public static string[] ThreeLetter;
        public static string[] FourLetter;
        public static string[] FiveLetter;
        public static string[] SixLetter;

        public static General general = new General();
        public static Security security = new Security();
        public static FileOperations fileop = new FileOperations();
        public static Audio audio = new Audio();
        public static Graphic graphic = new Graphic();

        public static string ResourcePath
        {
            get { return general.ResourcePath; }
        }

        public static string SavePath
        {
            get { return general.SavePath; }
        }

        /// <summary>
        /// Reloads the word lists, a user copy in the save folder first
        /// </summary>
        public static void LoadWordList()
        {
            Game.InitializeWordList();
        }

        [STAThread]
        static void Main(string[] args)
        {
            // The /debug switch writes the trace to debug.log in the save folder
            Debug.Enabled = Array.IndexOf(args, "/debug") > -1;

            if (Debug.Enabled)
                Debug.Update("Program", "Main");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashOpen = true;
            Splash splash = new Splash();
            splash.Show();

            MainMenu menu = new MainMenu();

            // The menu's own Load builds the menu and the game first; the splash then fades out
            // before the menu shows
            menu.Load += delegate
            {
                while (!MainMenuReady)
                    Application.DoEvents();

                splash.CloseForm();

                while (SplashOpen)
                    Application.DoEvents();

                splash.Close();
            };

            Application.Run(menu);

            if (Debug.Enabled)
                Debug.Update("Program", "Main");
        }
    }
}
