/*
 * Runs a falling-letter word game in one form. A 9 by 10 char grid, LetterArray, holds the board,
 * and a matching grid of picture boxes, Letter, shows it. A master picture box falls on
 * tmrDropBlock. Each move raises its Move event, which queues checkblocks; on landing, the block's
 * code is written into the grid, PushDownBlocks settles the board, and CheckForWords scores words
 * found in the loaded lists. CheckForWords calls AddWord and NewLevel, and checkblocks then calls
 * StartNewBlock for the next letter. The drop timer's Enabled flag is the shared running state:
 * pausing, word checks, explosions and game over all turn it off and decide whether to turn it
 * back on. SaveGame and LoadSavedGame keep the board between runs as a list of encrypted fields.
 */
namespace Icy_Words
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public partial class Game : Form
    {

        /// <summary>
        /// HERE'S WHERE THINGS GET SERIOUS.
        /// </summary>

        private bool PausedUp = true;
        /// <summary>
        /// PausedPct is the brightness percent of the level label while paused, and PausedUp says
        /// whether it is rising. tmrPaused_Tick steps it by 5: from 1 it climbs to 76 and turns,
        /// falls to 21 and turns again, so the label cycles between about 21% and 76% gray.
        /// </summary>
        private int PausedPct = 1;
        /// <summary>
        /// Loading stays true from construction until the end of Game_Load. hideblocks returns at
        /// once while it is set, so a pause toggle during start-up does not redraw the grid.
        /// </summary>
        private bool Loading = true;

        // we have a few values that get used throughout the code,
        // I'm going to give them a default more than once just in
        // case something goes wrong with the reset.
        Random Rnd = new Random();
        /// <summary>
        /// LastLetter is the code of the falling block and NextLetter the code shown in the
        /// preview. A space means none has been drawn yet, and StartNewBlock draws a NextLetter
        /// first whenever it still holds a space.
        /// </summary>
        char LastLetter = ' ';
        char NextLetter = ' ';
        /// <summary>
        /// LetterArray[x, y] is the board model: x is the column 0 to 8, and y is the row 0 to 9
        /// counted from the top. A space is empty, '$' a bomb, '_' ice, '#' a cell caught in an
        /// explosion, and a lowercase letter a wildcard.
        /// </summary>
        char[,] LetterArray = new char[9, 10];
        bool[,] blockColored = new bool[9, 10];
        /// <summary>
        /// levels[n, 0] is the number of words level n + 1 needs, and levels[n, 1] is the drop
        /// timer interval in milliseconds for that level. InitializeLevels fills rows 0 to 8 for
        /// levels 1 to 9.
        /// </summary>
        int[,] levels = new int[9, 2];
        /// <summary>
        /// BonusWord is five letters long, or six when Skill is 3, and pnlPreview_Paint indexes it
        /// letter by letter on that basis. Finding it earns 1000 points on top of the word's own
        /// score.
        /// </summary>
        string BonusWord = "";
        string BestWord = "";
        /// <summary>
        /// MasterTopPos is the top of the falling block in form pixels. -64 is one block height, so
        /// a fresh block sits just above the form with its bottom edge at 0.
        /// </summary>
        int MasterTopPos = -64;
        int curLevel = 1;
        /// <summary>
        /// WordsFound keeps the ten latest words, newest in row 0. Column 0 is the word as found,
        /// with its case, and column 1 is its score as text.
        /// </summary>
        string[,] WordsFound = new string[10, 2];
        /// <summary>
        /// timervalue is the drop interval that checkblocks puts back on the timer, which ends the
        /// 1 ms interval the Down key sets. NewLevel sets it from the level table.
        /// </summary>
        int timervalue = 500;
        /// <summary>
        /// blockspeed is the pixel step per tick. With 500 ms and 8 pixels, a block needs 8 ticks,
        /// 4 seconds, to fall one 64-pixel block height.
        /// </summary>
        int blockspeed = 8;
        /// <summary>
        /// questionblock is true while the falling block is a '?'. While it is set, Game_KeyPress
        /// turns the block into the letter typed, and checkblocks picks a random letter if it lands
        /// unresolved.
        /// </summary>
        bool questionblock = false;
        /// <summary>
        /// LoadSavedGame sets loadingSavedFile so that NewLevel keeps the loaded level, bonus word
        /// and word count, and StartNewBlock keeps the loaded letters. StartNewBlock clears it
        /// after one use.
        /// </summary>
        bool loadingSavedFile = false;
        /// <summary>
        /// blockMoving keeps the Space hard-drop loop going. StartNewBlock clears it on landing and
        /// EndGame clears it at game over.
        /// </summary>
        bool blockMoving = false;
        /// <summary>
        /// isPaused follows PauseGame's state. PauseKey, next, records a pause made with the Pause
        /// key, which Game_Resize then leaves alone.
        /// </summary>
        bool isPaused = false;
        bool PauseKey = false;
        /// <summary>
        /// EndGame sets GameOver. With it set, Game_FormClosing skips the save and CheckForWords
        /// leaves the drop timer off.
        /// </summary>
        bool GameOver = false;
        /// <summary>
        /// ShuttingDown is set on the first pass through Game_FormClosing and changes how a later
        /// close is handled.
        /// </summary>
        bool ShuttingDown = false;
        int LevelWordCount = 0;
        string ResourcePath = "";
        /// <summary>
        /// parentID numbers the nested Explode calls of one chain. Letter_Click sets it to 0 so the
        /// first call gets 1, and only that call finishes the explosion.
        /// </summary>
        int parentID = 0;
        int BestWordScore = 0;
        /// <summary>
        /// Skill is the difficulty, 0 to 3, read from the settings. It picks the level table, the
        /// score bonus, the word lengths checked, the bonus word length, and which special blocks
        /// appear.
        /// </summary>
        int Skill = 0;
        /// <summary>
        /// vowelcount counts the draws in GetNextLetter that follow a non-vowel. It drives the
        /// forced vowel described there.
        /// </summary>
        int vowelcount = 0;
        string[] HSUser = new string[10];
        int[] HSScore = new int[10];
        string[] HSWord = new string[10];
        int[] HSWordScore = new int[10];
        /// <summary>
        /// SFXVol is copied from the settings in InitializeSettings.
        /// </summary>
        int SFXVol = 1;

        /// <summary>
        /// picMasterBlock is the falling block, and its Move event drives the landing checks.
        /// ResetMaster, StartNewBlock and DrawMasterBlock give picMasterTemp the same location or
        /// image.
        /// </summary>
        System.Windows.Forms.PictureBox picMasterBlock = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox picMasterTemp = new System.Windows.Forms.PictureBox();

        // an array of picturebox letters for the blocks
        System.Windows.Forms.PictureBox[,] Letter;
        System.Windows.Forms.PictureBox imgTop = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgBottom = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgGTop = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgGBottom = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgGLeft = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgGRight = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.PictureBox imgPreview = new System.Windows.Forms.PictureBox();
        /// <summary>
        /// Blocks is the whole block sheet. SetBlock cuts 47 by 62 cells from it on a 48 by 63
        /// pitch.
        /// </summary>
        Bitmap Blocks;
        /// <summary>
        /// GrayBlock is the plain block used for rows 0 to 2 and for the falling and preview
        /// blocks. ColoredBlock is the same block tinted for the current level by GetColorBlock,
        /// and it is used for rows 3 and below.
        /// </summary>
        Bitmap GrayBlock;
        Bitmap ColoredBlock;
        /// <summary>
        /// CreateBlock holds the bitmap most recently built by GetLetterFromImage, which is the
        /// same object that method returns.
        /// </summary>
        Bitmap CreateBlock;

        // bitmapped gray images
        Bitmap GrayFireBlock;
        Bitmap GrayBombBlock;
        Bitmap GrayCoinBlock;
        Bitmap GrayQuestionBlock;

        // bitmapped colored images
        Bitmap ColorFireBlock;
        Bitmap ColorBombBlock;
        Bitmap ColorCoinBlock;

        // buffered sound stuff
        byte[] sndDripHit;
        byte[] sndBlockHit;
        byte[] sndDrip;
        byte[] sndWordMatch;
        byte[] sndBonusWord;
        byte[] sndNewLevel;
        byte[] sndBoom;

        /// <summary>
        /// Each icon array is a flat list with five ints per pixel: x, y, red, green and blue.
        /// InitializeBlockIcons builds the lists and AddImageToBlock paints them. A pixel at (3, 5)
        /// colored (200, 0, 0) is stored as 3, 5, 200, 0, 0.
        /// </summary>
        int[] aFireBlock;
        int[] aCoinBlock;
        int[] aBombBlock;
        int[] aQuestionBlock;

        System.Windows.Forms.PictureBox imgPause = new System.Windows.Forms.PictureBox();
        System.Windows.Forms.Panel pnlPreview = new System.Windows.Forms.Panel();
        System.Windows.Forms.Panel pnlScore = new System.Windows.Forms.Panel();
        System.Windows.Forms.Panel pnlFoundWords = new System.Windows.Forms.Panel();
        System.Windows.Forms.Label lblCurLevel = new System.Windows.Forms.Label();

        /// <summary>
        /// GameScore is the running score that pnlScore_Paint shows. WordCount, next, counts every
        /// word found in the game and is shown under the word list.
        /// </summary>
        int GameScore = 0;
        int WordCount = 0;
        /// <summary>
        /// pbLevel shows LevelWordCount against the current level's quota. NewLevel sets its
        /// Maximum and hides it on the bonus level.
        /// </summary>
        System.Windows.Forms.ProgressBar pbLevel = new System.Windows.Forms.ProgressBar();

        public Game()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game");
            }

            // InitializeComponent creates the timers and wires the form events before anything
            // below uses them.
            InitializeComponent();
            
            // sets up graphics, we need these to stick around, and show the completed
            // score screen
            Blocks = Program.graphic.GetGraphic("blocks.png");
            // SetBlock(4, 1) takes the plain block from sheet column 4, row 1. GetColorBlock then
            // tints a clone of it with the color of curLevel, which is 1 here.
            GrayBlock = SetBlock(4, 1);
            ColoredBlock = GetColorBlock();

            this.Text = Program.Name;
            // The 730 by 730 size replaces the client size set in InitializeComponent.
            this.Width = 730;
            this.Height = 730;
            
            // allows us to do all the painting ourselves, I guess this is a way of
            // controlling the artwork?
            this.SetStyle(ControlStyles.UserPaint, true);
            // With UserPaint, AllPaintingInWmPaint and DoubleBuffer set together, the form paints
            // only during WM_PAINT and into an off-screen buffer, which cuts flicker while blocks
            // move.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            // ResourcePath is read here because BufferSounds, below, builds its sound paths from
            // it.
            ResourcePath = Program.ResourcePath;
            
            // Skill is still 0 here, so this fills the easiest table. Game_Load calls
            // InitializeLevels again after InitializeSettings reads the real difficulty.
            InitializeLevels();
            InitializeProgressBar();
            // InitializeWordList fills the static Program word arrays that CheckForWords and every
            // bonus word pick read. A failure here stops the form from being built.
            InitializeWordList();
            InitializePanels();
            InitializeLabels();
            InitializeLetterArray();
            // InitializeBlockIcons reads pixels from Blocks, so it must follow the load above.
            // NewLevel's AddImageToBlock calls depend on the arrays it fills.
            InitializeBlockIcons();
            BufferSounds();

            // draw/layout our playing field
            Letter = new System.Windows.Forms.PictureBox[9, 10];
            // In Windows Forms z-order, controls added later sit behind earlier ones. The grid is
            // added here, before the glass, master and liquid, so it shows in front of them.
            BlockSetup();
            DrawPreviewBlock();
            DrawGlassOutside();
            // DrawMasterBlock attaches the Move handler that links every master move to a landing
            // test.
            DrawMasterBlock();
            DrawGlassInside();

            this.BackColor = Color.FromArgb(232, 232, 232);
            this.Icon = Program.graphic.GetIcon("icon.ico");
            // Program.GameReady is set only once the form is fully built.
            Program.GameReady = true;
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game");
            }
        }

        /// <summary>
        /// Resets all the values used throughout the game to their defaults
        /// </summary>
        private void SetDefaults()
        {
            // SetDefaults resets the counters and flags but not the grid, WordsFound or the
            // bitmaps, which ResetBoard clears. Skill and SFXVol go back to 0 and 1 until
            // InitializeSettings reads them.
            MasterTopPos = -64;
            GameScore = 0;
            curLevel = 1;
            timervalue = 500;
            WordCount = 0;
            blockspeed = 8;
            LevelWordCount = 0;
            parentID = 0;
            PausedPct = 1;
            BestWordScore = 0;
            Skill = 0;
            SFXVol = 1;
            vowelcount = 0;
            BonusWord = "";
            BestWord = "";
            LastLetter = ' ';
            NextLetter = ' ';
            questionblock = false;
            loadingSavedFile = false;
            blockMoving = false;
            isPaused = false;
            PausedUp = true;
            PauseKey = false;
            GameOver = false;
            Loading = true;
            ShuttingDown = false;
        }

        /// <summary>
        /// Reads the special block icons out of the blocks graphic, storing every
        /// pixel that isn't the background as x, y, red, green, blue
        /// </summary>
        private void InitializeBlockIcons()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeBlockIcons");
            }

            // 14570 is 47 × 62 × 5, room for every pixel of one 47 by 62 cell at five ints each,
            // so the buffer cannot overflow.
            int[] iconData = new int[14570];
            Bitmap block;
            Color pixel;
            int count;

            // The loop handles types 1, 2 and 3, then bumps 4 to 5 and handles the question block.
            // The loop's own increment then gives 6 and the loop ends, so four icons are read.
            for (int blocktype = 1; blocktype < 6; blocktype++)
            {
                // the plain ice block has no icon
                if (blocktype == 4)
                {
                    blocktype++;
                }

                // SetBlock(blocktype, 1) cuts row 1 of the sheet. The numbers 1 to 3 and 5 mean
                // the bomb, coin, fire and question cells, the same numbering GetBlock and
                // AddImageToBlock use.
                block = SetBlock(blocktype, 1);
                count = 0;

                for (int x = 0; x < 47; x++)
                {
                    for (int y = 0; y < 62; y++)
                    {
                        pixel = block.GetPixel(x, y);
                        // The color (254, 254, 254) is the icon cell's background. Every other
                        // pixel is kept, so AddImageToBlock later copies only the icon onto a gray
                        // or tinted block.
                        if (pixel.R != 254 || pixel.G != 254 || pixel.B != 254)
                        {
                            iconData[count] = x;
                            iconData[count + 1] = y;
                            iconData[count + 2] = pixel.R;
                            iconData[count + 3] = pixel.G;
                            iconData[count + 4] = pixel.B;
                            count += 5;
                        }
                    }
                }

                // Only count ints are copied, so each array is exactly five times the number of
                // icon pixels. Type 5 reaches the default case.
                switch (blocktype)
                {
                    case 1:
                        aBombBlock = new int[count];
                        Array.Copy(iconData, aBombBlock, count);
                        break;
                    case 2:
                        aCoinBlock = new int[count];
                        Array.Copy(iconData, aCoinBlock, count);
                        break;
                    case 3:
                        aFireBlock = new int[count];
                        Array.Copy(iconData, aFireBlock, count);
                        break;
                    default:
                        aQuestionBlock = new int[count];
                        Array.Copy(iconData, aQuestionBlock, count);
                        break;
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeBlockIcons");
            }
        }

        private void InitializeSettings()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeSettings");
            }

            // These come from the settings held by Program.fileop. Game_Load calls this before
            // InitializeLevels so that the level table matches the difficulty.
            Skill = Program.fileop.Difficulty;
            SFXVol = Program.fileop.SFX;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeSettings", "[" + Skill.ToString() + "," + SFXVol.ToString() + "]");
            }
        }

        private void InitializeProgressBar()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeProgressBar");
            }

            // The bar sits under the right-hand panels at (522, 680) and is 142 by 10.
            pbLevel.Top = 680;
            pbLevel.Left = 522;
            pbLevel.Width = 142;
            pbLevel.Height = 10;
            pbLevel.ForeColor = Color.Green;
            pbLevel.Style = ProgressBarStyle.Continuous;
            this.Controls.Add(pbLevel);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeProgressBar");
            }
        }

        private void InitializePanels()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializePanels");
            }

            // pnlScore and pnlFoundWords both start at (469, 119). pnlScore is added first, so it
            // sits in front and covers the top 35 pixels of the found-words panel, above where
            // pnlFoundWords_Paint starts drawing at y 40.
            pnlPreview.Location = new Point(469, 0);
            pnlPreview.Size = new Size(250, 120);
            pnlPreview.TabIndex = 0;
            pnlPreview.Paint += new PaintEventHandler(pnlPreview_Paint);
            this.Controls.Add(pnlPreview);

            pnlScore.Location = new Point(469, 119);
            pnlScore.Size = new Size(250, 35);
            pnlScore.TabIndex = 0;
            pnlScore.Paint += new PaintEventHandler(pnlScore_Paint);
            this.Controls.Add(pnlScore);

            pnlFoundWords.Location = new Point(469, 119);
            pnlFoundWords.Size = new Size(250, 509);
            pnlFoundWords.TabIndex = 1;
            pnlFoundWords.Paint += new PaintEventHandler(pnlFoundWords_Paint);
            this.Controls.Add(pnlFoundWords);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializePanels");
            }
        }

        /// <summary>
        /// The words required, and the timer value for each level, by difficulty
        /// </summary>
        private void InitializeLevels()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLevels");
            }

            // Each case fills the nine level rows for one difficulty. The bonus level 10 has no
            // row, and NewLevel derives its speed from levels[8, 1]. A Skill outside 0 to 3 leaves
            // whatever the array held. For example, Skill 2 level 4 needs 12 words and drops a
            // step every 150 ms.
            switch (Skill)
            {
                case 0:
                    levels[0, 0] = 16; levels[0, 1] = 500;
                    levels[1, 0] = 16; levels[1, 1] = 400;
                    levels[2, 0] = 16; levels[2, 1] = 300;
                    levels[3, 0] = 14; levels[3, 1] = 200;
                    levels[4, 0] = 14; levels[4, 1] = 150;
                    levels[5, 0] = 14; levels[5, 1] = 130;
                    levels[6, 0] = 12; levels[6, 1] = 100;
                    levels[7, 0] = 12; levels[7, 1] = 70;
                    levels[8, 0] = 12; levels[8, 1] = 50;
                    break;
                case 1:
                    levels[0, 0] = 20; levels[0, 1] = 480;
                    levels[1, 0] = 20; levels[1, 1] = 380;
                    levels[2, 0] = 20; levels[2, 1] = 280;
                    levels[3, 0] = 18; levels[3, 1] = 180;
                    levels[4, 0] = 18; levels[4, 1] = 150;
                    levels[5, 0] = 18; levels[5, 1] = 130;
                    levels[6, 0] = 16; levels[6, 1] = 100;
                    levels[7, 0] = 16; levels[7, 1] = 80;
                    levels[8, 0] = 16; levels[8, 1] = 50;
                    break;
                case 2:
                    levels[0, 0] = 14; levels[0, 1] = 450;
                    levels[1, 0] = 14; levels[1, 1] = 350;
                    levels[2, 0] = 14; levels[2, 1] = 250;
                    levels[3, 0] = 12; levels[3, 1] = 150;
                    levels[4, 0] = 12; levels[4, 1] = 130;
                    levels[5, 0] = 12; levels[5, 1] = 100;
                    levels[6, 0] = 10; levels[6, 1] = 80;
                    levels[7, 0] = 10; levels[7, 1] = 50;
                    levels[8, 0] = 10; levels[8, 1] = 40;
                    break;
                case 3:
                    levels[0, 0] = 9; levels[0, 1] = 400;
                    levels[1, 0] = 9; levels[1, 1] = 300;
                    levels[2, 0] = 9; levels[2, 1] = 200;
                    levels[3, 0] = 7; levels[3, 1] = 100;
                    levels[4, 0] = 7; levels[4, 1] = 80;
                    levels[5, 0] = 7; levels[5, 1] = 70;
                    levels[6, 0] = 5; levels[6, 1] = 60;
                    levels[7, 0] = 5; levels[7, 1] = 50;
                    levels[8, 0] = 5; levels[8, 1] = 40;
                    break;
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLevels");
            }
        }

        /// <summary>
        /// Loads the encrypted word lists, a user copy in the save folder
        /// takes precedence over the one in the resources
        /// </summary>
        internal static void InitializeWordList()
        {
            // Being static, this touches only Program fields, so it runs before the rest of the
            // form is set up.
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeWordList");
            }

            string readstr;
            // The file holds four encrypted sections, each ended by char 255: the three-, four-,
            // five- and six-letter lists, each decrypting to a comma-separated list. StartPos
            // starts at -1 so the first section starts at index 0, and each later section starts
            // just past the previous separator.
            int StartPos = -1;
            int CurPos = 0;

            // A wordlist.dat in the save folder is used in place of the one under the resources
            // Words folder.
            string FullPath = Path.Combine(Program.general.SavePath, "wordlist.dat");
            if (!File.Exists(FullPath))
            {
                FullPath = Path.Combine(Path.Combine(Program.ResourcePath, "Words"), "wordlist.dat");
            }

            using (StreamReader sr = new StreamReader(FullPath))
            {
                readstr = sr.ReadToEnd();
                for (int i = 0; i < 4; i++)
                {
                    CurPos = StartPos + 1;
                    // If a separator is missing, IndexOf returns -1 and the Substring below throws
                    // ArgumentOutOfRangeException, so the load fails instead of reading a partial
                    // list.
                    StartPos = readstr.IndexOf(Convert.ToChar(255), CurPos);

                    switch (i)
                    {
                        case 0: Program.ThreeLetter = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)).Split(','); break;
                        case 1: Program.FourLetter = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)).Split(','); break;
                        case 2: Program.FiveLetter = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)).Split(','); break;
                        case 3: Program.SixLetter = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)).Split(','); break;
                    }
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeWordList");
            }
        }

        private void InitializeLabels()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLabels");
            }

            // lblCurLevel shows the level name, "Paused" or "Bonus Level", and tmrPaused_Tick
            // fades its color while the game is paused.
            lblCurLevel.BorderStyle = BorderStyle.Fixed3D;
            lblCurLevel.Font = new Font("Blocky Basic", 24F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblCurLevel.Location = new Point(469, 610);
            lblCurLevel.Size = new Size(250, 99);
            lblCurLevel.Text = "Level 1";
            lblCurLevel.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(lblCurLevel);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLabels");
            }
        }

        /// <summary>
        /// Lays out the grid of letter blocks on the playing field
        /// </summary>
        private void BlockSetup()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BlockSetup");
            }

            // Cells are placed from (15, 11) on a 49-pixel column pitch and a 65-pixel row pitch,
            // each 47 by 64, so Letter[x, y] sits at left 15 + 49x and top 11 + 65y. Letter[2, 1]
            // is at (113, 76), and row 3 starts at top 206, just under the liquid image at 205.
            int BlockLeft = 15;
            int BlockTop = 11;
            int Column = 1;

            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    Letter[x, y] = new System.Windows.Forms.PictureBox();
                    Letter[x, y].Left = BlockLeft;
                    Letter[x, y].Top = BlockTop;
                    Letter[x, y].Width = 47;
                    Letter[x, y].Height = 64;
                    Letter[x, y].SizeMode = PictureBoxSizeMode.StretchImage;
                    Letter[x, y].BringToFront();
                    Letter[x, y].Click += new EventHandler(Letter_Click);
                    // Letter_Click parses the "x:y" tag back, one digit for each part.
                    Letter[x, y].Tag = x.ToString() + ":" + y.ToString();
                    this.Controls.Add(Letter[x, y]);

                    BlockLeft += 49;
                    Column++;
                    // Column wraps after nine cells, which is exactly one pass of the x loop, so
                    // each y gets its own row.
                    if (Column > 9)
                    {
                        Column = 1;
                        BlockTop += 65;
                        BlockLeft = 15;
                    }
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BlockSetup");
            }
        }

        private void InitializeLetterArray()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLetterArray");
            }

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // Every cell starts as a space, the empty marker tested throughout.
                    LetterArray[x, y] = ' ';
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "InitializeLetterArray");
            }
        }

        /// <summary>
        /// Clears the board and the found words, and starts the first block
        /// </summary>
        private void ResetBoard()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ResetBoard");
            }

            // All 90 cells are hidden and emptied.
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    Letter[x, y].Visible = false;
                    LetterArray[x, y] = ' ';
                }
            }

            for (int i = 0; i < 10; i++)
            {
                // WordsFound rows start as a single space, so pnlFoundWords_Paint and SaveGame
                // always get a string.
                WordsFound[i, 0] = " ";
                WordsFound[i, 1] = " ";
            }

            if (Skill == 3)
            {
                // A six-letter word is picked only at Skill 3, which matches the width
                // pnlPreview_Paint draws. NewLevel below picks again.
                BonusWord = Program.SixLetter[Rnd.Next(Program.SixLetter.Count())];
            }
            else
            {
                BonusWord = Program.FiveLetter[Rnd.Next(Program.FiveLetter.Count())];
            }

            GameScore = 0;
            // With curLevel 1 and LevelWordCount 0, NewLevel takes its set-up branch without
            // advancing. It sets the progress bar, picks a bonus word, colors the liquid, builds
            // the special blocks and starts the music.
            NewLevel();
            lblCurLevel.Text = "Level " + curLevel.ToString();
            // StartNewBlock draws the first two letters and puts the first block at the top.
            StartNewBlock();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ResetBoard");
            }
        }

        /// <summary>
        /// The meat of the banana, it's how we start off all the graphical images
        /// </summary>
        private void Game_Load(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_Load");
            }

            // Settings must be read before InitializeLevels and ResetBoard, because both depend on
            // Skill.
            SetDefaults();
            InitializeSettings();
            InitializeLevels();
            ResetBoard();

            if (Program.ContinueGame)
            {
                // LoadSavedGame runs after ResetBoard and overwrites the board, score and letters
                // with the saved ones.
                LoadSavedGame();
            }

            // The drop timer starts only once the board is ready. Clearing Loading lets hideblocks
            // act on later pauses.
            tmrDropBlock.Enabled = true;
            Loading = false;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_Load");
            }
        }

        private void tmrDropBlock_Tick(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "tmrDropBlock_Tick");
            }

            // adjust master position by the block speed
            MasterTopPos = MasterTopPos + blockspeed;
            // moveMaster raises the master's Move event, which queues checkblocks to test for a
            // landing.
            moveMaster(picMasterBlock.Left, MasterTopPos);
            Program.audio.RestartBackgroundMusic();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "tmrDropBlock_Tick");
            }
        }

        /// <summary>
        /// Checks for a landing whenever the master block moves.
        /// </summary>
        private void picMasterBlock_Move(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "picMasterBlock_Move");
            }

            // The test is queued only while the drop timer runs. CheckForWords and Explode turn
            // the timer off before they call ResetMaster or move blocks, so those moves queue no
            // landing test.
            if (tmrDropBlock.Enabled)
            {
                // Run from the message queue rather than inside the Move event: under Mono a block
                // moved from within its own Move event jumps back there afterwards, and lands twice
                BeginInvoke(new MethodInvoker(checkblocks));
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "picMasterBlock_Move");
            }
        }

        private void Game_Resize(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_Resize");
            }

            // PauseGame toggles. A resize pauses a running game, and the next resize, such as
            // restoring from a minimise, resumes it. After a Pause-key pause, resizing leaves the
            // game paused.
            if (!PauseKey)
            {
                PauseGame();
            }
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_Resize");
            }
        }
        
        private void tmrPaused_Tick(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "tmrPaused_Tick");
            }

            int curColor = 255;

            // fading label
            if (PausedUp)
            {
                // Going up, PausedPct runs 1, 6 … 71, 76 and then turns. Going down, it runs 71 …
                // 26, 21 and turns again.
                PausedPct += 5;
                PausedUp = PausedPct < 75;
            }
            else
            {
                PausedPct -= 5;
                PausedUp = PausedPct <= 25;
            }

            // At 76 the gray level is 255 × 0.76 = 193, and at 21 it is 53.
            curColor = (int)(255 * (PausedPct * 0.01));
            lblCurLevel.ForeColor = Color.FromArgb(curColor, curColor, curColor);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "tmrPaused_Tick");
            }
        }

        private void Letter_Click(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Letter_Click");
            }

            PictureBox pb = sender as PictureBox;
            // Tags are "x:y" with single digits, so characters 0 and 2 are the column and the row:
            // "4:7" gives x 4, y 7.
            int x = Convert.ToInt32(pb.Tag.ToString().Substring(0, 1));
            int y = Convert.ToInt32(pb.Tag.ToString().Substring(2, 1));

            // this should only work on a boom block.
            if (LetterArray[x, y] == '$')
            {
                // Resetting parentID makes this Explode call the outermost one, numbered 1, which
                // does the clearing and settling.
                parentID = 0;
                Explode(x, y);

                // move master to follow the event.
                MasterTopPos += blockspeed;
                moveMaster(picMasterBlock.Left, MasterTopPos);
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Letter_Click", "[" + x.ToString() + "," + y.ToString() + "]");
            }
        }

        private void Game_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A repeat close while ShuttingDown is set and Program.CloseGame is false returns here
            // without cancelling, so that close goes ahead with no save or cleanup.
            if (ShuttingDown && !Program.CloseGame)
            {
                return;
            }

            ShuttingDown = true;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_FormClosing");
            }

            // A game that ended has already deleted its save file, so nothing is written.
            if (!GameOver)
            {
                SaveGame();
            }
            tmrDropBlock.Enabled = false;
            tmrPaused.Enabled = false;

            Program.audio.StopAllSound();
            Program.audio.StopBackgroundMusic();

            // Unless the whole program is closing, the form is hidden and the close cancelled, so
            // the same instance, with its board, stays alive.
            if (!Program.CloseGame)
            {
                // if our game got interupted (not actually closed, hide the window)
                this.Visible = false;
                e.Cancel = true;

                if (WelnoRix.Debug.Enabled)
                {
                    WelnoRix.Debug.Update("Game", "Game_FormClosing", "Partial Shutdown");
                }

                return;
            }

            // game actually closed.
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    Letter[x, y].Dispose();
                }

                imgBottom.Dispose();
                imgTop.Dispose();
                imgPreview.Dispose();
                imgGBottom.Dispose();
                imgGTop.Dispose();
                imgGLeft.Dispose();
                imgGRight.Dispose();
                picMasterBlock.Dispose();
                picMasterTemp.Dispose();
                Blocks.Dispose();

                Program.Finished = true;
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_FormClosing", "Full Shutdown");
            }
        }

        private void Game_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_KeyPress");
            }

            // KeyPress delivers the typed character, unlike KeyDown. It is upper-cased, so letters
            // fall in 65 to 90.
            char cLetter = char.ToUpper(e.KeyChar);
            int LetterValue = Convert.ToInt32(cLetter);

            // Only a falling question block takes a letter, and only A to Z.
            if (questionblock & (LetterValue > 64 & LetterValue < 91))
            {
                UpdateQuestionBlock(char.ToUpper(e.KeyChar));
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_KeyPress", "[" + cLetter + "]");
            }
        }

        /// <summary>
        /// Move our master block right or left
        /// </summary>
        private void Game_KeyDown(object sender, KeyEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_KeyDown", "[" + e.KeyCode + "]");
            }
            
            // Keys act only while the drop timer runs, so they are ignored while paused or during
            // a word check. Pause is let through so it can resume the game.
            if (tmrDropBlock.Enabled || e.KeyCode == Keys.Pause)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                        MoveMasterBlock(-1);
                        break;
                    case Keys.Right:
                        MoveMasterBlock(1);
                        break;
                    case Keys.Down:
                        // The 1 ms interval lasts until checkblocks next finds the master's bottom
                        // inside a cell of its column and puts timervalue back.
                        tmrDropBlock.Interval = 1;
                        break;
                    case Keys.Escape:
                        // Close goes through Game_FormClosing, which saves the game unless it is
                        // over.
                        this.Close();
                        break;
                    case Keys.Space:
                        e.Handled = true;
                        // Hard drop: the master steps by blockspeed until checkblocks lands it and
                        // StartNewBlock clears blockMoving. moveMaster calls DoEvents on each
                        // step, so the form keeps painting. A pause, a minimise or Escape inside
                        // those DoEvents turns the timer off, which stops checkblocks: the drop
                        // ends there, and the block falls on with the timer once the game resumes.
                        blockMoving = true;
                        while (blockMoving && tmrDropBlock.Enabled)
                        {
                            MasterTopPos = MasterTopPos + blockspeed;
                            moveMaster(picMasterBlock.Left, MasterTopPos);
                        }
                        break;
                    case Keys.Pause:
                        if (tmrDropBlock.Enabled)
                        {
                            // PauseKey marks a pause taken with the key so that Game_Resize will
                            // not undo it. The else branch clears it on resume.
                            PauseKey = true;
                            Program.audio.PlaySFX("pause.wav");
                        }
                        else
                        {
                            PauseKey = false;
                            Program.audio.PlaySFX("unpause.wav");
                        }
                        // PauseGame does the actual toggling, decided by isPaused.
                        PauseGame();
                        break;
                }
               
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Game_KeyDown", "[" + e.KeyCode + "]");
            }
        }

        // - End of Events -

        #region OldSubs

        /// <summary>
        /// Ugh, this function needs a lot of work, It's not quite as pixel-light
        /// as it should be and I'd like to include anti-aliasing, and maybe some
        /// other effects to see what it can look like
        /// </summary>
        private Bitmap blurimage(Bitmap BMP, int blurLevel)
        {
            // Samples every blurLevel-th row of BMP, column by column, into a bitmap blurLevel
            // times shorter, and swaps some dark and gray-blue pixels for random gray-blue ones. A
            // 62-row image with blurLevel 2 gives ceil(62 / 2) = 31 rows.
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BlurImage", "(" + BMP.ToString() + "," + blurLevel.ToString() + ")");
            }

            int x = 0;
            int y = 0;
            float Height;
            int Width;
            int BlurredHeight;
            Color pixel;
            Bitmap bBMP;

            Graphics g = this.CreateGraphics();
            Width = BMP.Width;
            Height = BMP.Height;
            // Height is a float, so the division keeps its fraction until Math.Ceiling: 62 / 4
            // gives 15.5, rounded up to 16 rows.
            BlurredHeight = (int)Math.Ceiling(Height / blurLevel);
            bBMP = new System.Drawing.Bitmap(Width, BlurredHeight, g);

            for (int i = 0; i < BMP.Width; i++)
            {
                for (int j = 0; j < BMP.Height; j = j + blurLevel)
                {
                    // In the test below, & binds tighter than |. A pixel is replaced when its red
                    // and blue are both below 65, whatever its green, or when its red, green and
                    // blue lie strictly between 96 and 156, 103 and 181, and 106 and 197.
                    pixel = BMP.GetPixel(i, j);

                    // this is just supposed to remove all the black from the image.
                    if ((pixel.R < 65 & (pixel.G < 65 & pixel.B < 65)) |
                        (pixel.R < 65 & (pixel.G <= 255 & pixel.B < 65)) |
                        (pixel.R > 96 & (pixel.G > 103 & pixel.B > 106)) & ((pixel.R < 156) & (pixel.G < 181) & (pixel.B < 197)))   // change black... 
                    {
                        // Random.Next excludes its upper bound, so the replacement channels lie in
                        // 124–143, 141–160 and 153–171.
                        pixel = Color.FromArgb(Rnd.Next(124, 144), Rnd.Next(141, 161), Rnd.Next(153, 172));
                    }

                    // An error from SetPixel is swallowed, and that pixel keeps its earlier value.
                    try
                    {
                        bBMP.SetPixel(x, y, pixel);
                    }
                    catch
                    { }

                    y++;
                    // y is kept inside the new bitmap's rows, so a sample past the last row
                    // overwrites the bottom row.
                    if (y >= bBMP.Height)
                    {
                        y--;
                    }
                }

                y = 0;   // start a new column
                x++;
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BlurImage", "(" + BMP.ToString() + "," + blurLevel.ToString() + ")");
            }
            return bBMP;
        }

        /// <summary>
        /// When our master block hits a stack, we move the bitmapped
        /// image to that location on the board.  I might have to create a
        /// temporary holding tank for the bitmaps of the master block
        /// if I implement the "MasterBlock is a Wildcard Block" option
        /// </summary>
        private void MoveImageToBoard(int x, int y, char NewLetter)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveImageToBoard", "(" + x.ToString() + "," + y.ToString() + "," + NewLetter + ")");
            }

            // Lowercase marks a wildcard, drawn in green. GetPoints multiplies the score of any
            // word that contains one. The cell's own earlier image is freed.
            Image OldImage = Letter[x, y].Image;
            // The row y picks the base: GetBlock draws rows 0 to 2 gray and rows 3 and below
            // tinted, so a block that moves into the liquid changes shade.
            if (char.IsLower(NewLetter))
            {
                // this means it's a wild card block.
                Letter[x, y].Image = GetLetterFromImage(x, y, NewLetter, Brushes.Green);
            }
            else
            {
                Letter[x, y].Image = GetLetterFromImage(x, y, NewLetter, Brushes.Black);
            }
            if (OldImage != null)
                OldImage.Dispose();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveImageToBoard", "(" + x.ToString() + "," + y.ToString() + "," + NewLetter + ")");
            }
        }

        /// <summary>
        /// This is an alteration of the… get letter block, i think it's the
        /// same as the master block function (needs testing), and this one
        /// passes a letter out so we can make a special case wild-card block.
        /// </summary>
        private void CreateLetterBlock(int x, int y, char NewLetter, Brush NewBrush, ref System.Windows.Forms.PictureBox block)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CreateLetterBlock", "(" + x.ToString() + "," + y.ToString() + ")");
            }

            // Replaces block's image with a plain block for row y and writes the letter on it,
            // upper-cased, at (2, 1) in a 50-point font. x appears only in the debug trace.
            Font LetterFont = new Font("Blocky Basic", 50);
            block.Image = GetBlock(4, y);
            // Drawing goes straight onto the new clone, so the cached GrayBlock and ColoredBlock
            // stay unmarked.
            Graphics g = Graphics.FromImage(block.Image);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawString(NewLetter.ToString().ToUpper(), LetterFont, NewBrush, 2, 1);
            g.Dispose();
            LetterFont.Dispose();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CreateLetterBlock", "(" + x.ToString() + "," + y.ToString() + ")");
            }
        }

        /// <summary>
        /// This is almost identical to the Create block function, but
        /// all we're doing is forming the block into a bitmap, and writing our
        /// letters on it. The idea is that ice blocks are a special block,
        /// and that special blocks shouldn't be directly accessible through
        /// the create block function, but they should maintain the ability to
        /// write letters on themselves.
        /// </summary>
        private Bitmap GetLetterFromImage(char newletter, Brush NewBrush)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetLetterFromImage", "(" + newletter + ")");
            }

            // This version always uses the gray row-0 block, which suits the falling and preview
            // blocks above the liquid. The result is kept in CreateBlock as well as returned.
            CreateBlock = GetBlock(4, 0);
            Font LetterFont = new Font("Blocky Basic", 50);
            Graphics g = Graphics.FromImage(CreateBlock);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The letter is upper-cased for drawing, so a wildcard differs from a normal letter
            // only by the brush the caller passes: green rather than black.
            g.DrawString(newletter.ToString().ToUpper(), LetterFont, NewBrush, 2, 1);
            g.Dispose();
            LetterFont.Dispose();
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetLetterFromImage", "(" + newletter + ")");
            }

            return CreateBlock;
        }

        private Bitmap GetLetterFromImage(int x, int y, char NewLetter, Brush NewBrush)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetLetterFromImage", "(" + x.ToString() + "," + y.ToString() + ")");
            }

            // Bombs keep their icon and ice stays blank. Every other code, upper or lower case, is
            // written on a plain block for its row.
            if (NewLetter == '$')
            {
                CreateBlock = GetBlock(1, y);
            }
            else if (NewLetter == '_')
            {
                CreateBlock = GetBlock(4, y);
            }
            else
            {
                CreateBlock = GetBlock(4, y);
                Font LetterFont = new Font("Blocky Basic", 50);
                Graphics g = Graphics.FromImage(CreateBlock);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                g.DrawString(NewLetter.ToString().ToUpper(), LetterFont, NewBrush, 2, 1);
                g.Dispose();
                LetterFont.Dispose();
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetLetterFromImage", "(" + x.ToString() + "," + y.ToString() + ")");
            }

            return CreateBlock;
        }

        /// <summary>
        /// We just take the bitmapped image of the Blocks Graphic, and
        /// fragment off the block we wish to use.  The blocks will either
        /// be used for the master, dropping block, the preview block, the
        /// stacked blocks, or the special blocks.
        /// </summary>
        private Bitmap SetBlock(int x, int y)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "SetBlock", "(" + x.ToString() + "," + y.ToString() + ")", true);
            }

            // Sheet columns x and rows y count from 1, and each cell starts one pixel in from a 48
            // by 63 grid. SetBlock(4, 1) cuts (145, 1, 47, 62), and SetBlock(1, 1) cuts (1, 1, 47,
            // 62).
            return Blocks.Clone(new Rectangle((48 * (x - 1)) + 1, (63 * (y - 1)) + 1, 47, 62), Blocks.PixelFormat);
        }

        /// <summary>
        /// This function sets up a bitmapped image containing a new bitmap
        /// that's "colored" so the colorlist is more "interactive", as well
        /// as to include the graphic onto the block properly
        /// </summary>
        private Bitmap AddImageToBlock(int blocktype, bool colored)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddImageToBlock", "(" + blocktype.ToString() + "," + colored.ToString() + ")");
            }

            int x = 0;
            int y = 0;
            int r = 0;
            int g = 0;
            int b = 0;
            int[] iTemp;
            Bitmap newBlock;
            Color newColor;
            
            // this is just that stupid grey color highlight
            if (colored)
            {
                // The base is cloned so that painting the icon leaves the cached GrayBlock or
                // ColoredBlock untouched. ColoredBlock must already be built for the current
                // level, as NewLevel does just before.
                newBlock = (Bitmap)ColoredBlock.Clone();
            }
            else
            {
                newBlock = (Bitmap)GrayBlock.Clone();
            }

            // after reading this, I realized this function could use a lot of
            // cleaning up, I should set this up as an array of some sort for
            // a more sane reason.
            int colortype = 0;
            // 1 is the bomb, 2 the coin and 3 the fire; any other number takes the question-mark
            // icon.
            switch (blocktype)
            {
                case 1: 
                    {
                        iTemp = aBombBlock;
                        break;
                    }
                case 2: 
                    {
                        iTemp = aCoinBlock;
                        break;
                    }
                case 3: 
                    {
                        iTemp = aFireBlock;
                        break;
                    }
                default: 
                    {
                        iTemp = aQuestionBlock;
                        break;
                    }
            }
            
            // colortype counts 0 to 4 through each five-int group, and the pixel is painted when
            // the fifth value, blue, is read.
            foreach (int i in iTemp)
            {
                switch (colortype)
                {
                    case 0: x = i; break;
                    case 1: y = i; break;
                    case 2: r = i; break;
                    case 3: g = i; break;
                    case 4: b = i; break;
                }
                colortype++;

                if (colortype == 5)
                {
                    // FromArgb(r, g, b) is fully opaque, so icon pixels cover the partly
                    // transparent tinted block instead of blending with it.
                    newColor = Color.FromArgb(r, g, b);
                    newBlock.SetPixel(x, y, newColor);
                    colortype = 0;
                }
            }
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddImageToBlock", "(" + blocktype.ToString() + "," + colored.ToString() + ")");
            }

            return newBlock;
        }

        /// <summary>
        /// Bitmap of special nonletter blocks
        /// </summary>
        private Bitmap GetBlock(int blocktype, int vpos)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetBlock", "(" + blocktype.ToString() + "," + vpos.ToString() + ")");
            }

            Bitmap newBlock;
            // Rows 0 to 2 (vpos up to 2) get the gray versions and rows 3 and below the tinted
            // ones; the question block has only a gray version. Each result is a fresh clone the
            // caller may draw on. Types 1 to 3 and 5 rely on bitmaps NewLevel builds, so after the
            // constructor's first lines only type 4 is ready.
            switch (blocktype)
            {
                case 1: // Bomb
                    if (vpos > 2)
                    {
                        newBlock = (Bitmap)ColorBombBlock.Clone();
                    }
                    else
                    {
                        newBlock = (Bitmap)GrayBombBlock.Clone();
                    }
                    break;
                case 2: // Coin Block
                    if (vpos > 2)
                    {
                        newBlock = (Bitmap)ColorCoinBlock.Clone();
                    }
                    else
                    {
                        newBlock = (Bitmap)GrayCoinBlock.Clone();
                    }
                    break;
                case 3: // Fire Block
                    if (vpos > 2)
                    {
                        newBlock = (Bitmap)ColorFireBlock.Clone();
                    }
                    else
                    {
                        newBlock = (Bitmap)GrayFireBlock.Clone();
                    }
                    break;
                case 4: // Ice
                    if (vpos > 2)
                    {
                        newBlock = (Bitmap)ColoredBlock.Clone();
                    }
                    else
                    {
                        newBlock = (Bitmap)GrayBlock.Clone();
                    }
                    break;
                default: // Question Mark
                    newBlock = (Bitmap)GrayQuestionBlock.Clone();
                    break;
            }
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetBlock", "(" + blocktype.ToString() + "," + vpos.ToString() + ")");
            }

            return newBlock;
        }

        /// <summary>
        /// Light hue of liquid
        /// </summary>
        private void ColorLiquid(int red, int green, int blue)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ColorLiquid", "(" + red.ToString() + "," + green.ToString() + "," + blue.ToString() + ")");
            }

            // Scaling the level color to 0–1 lets it sit in the matrix's last row, which
            // ColorMatrix adds to the output red, green and blue.
            float r1 = red / 255.0f;
            float g1 = green / 255.0f;
            float b1 = blue / 255.0f;

            // this is the matrix formula for the color of the liquid
            float[][] ptsArray = {
                                     new float[] {0.1f, 0.25f, 0.2f, 0, 0},        // red r channel (0.3)
                                     new float[] {0, -0.1f, 0.05f, -0.01f, 0},        // green g channel (0.59)
                                     new float[] {0,  0.01f,  0.1f,  0.01f, 0}, // blue b channel (0.11)
                                     new float[] {  0,   0, 0, -0.1f,  0},        // alpha opacity of the channel
                                     new float[] { r1, g1, b1,  1.5f,  0}         // skewing values for the matrix
                                };
            // Each output channel j is the sum of each input channel i times row i, column j, plus
            // row 4. For an opaque white pixel and level 1's (100, 0, 0), red comes out 0.1 + 0.39
            // ≈ 0.49, green 0.25 − 0.1 + 0.01 = 0.16 and blue 0.2 + 0.05 + 0.1 = 0.35. Alpha is
            // 1.5 − 0.1 = 1.4 and clamps to 1.
            ColorMatrix ImageColorMatrix = new ColorMatrix(ptsArray);
            // liquid.png is loaded fresh and drawn, recolored, over imgBottom's own bitmap after
            // clearing it to the form color. The image is changed in place, and NewLevel then
            // invalidates imgBottom.
            Bitmap BlurredImage = Program.graphic.GetGraphic("liquid.png");
            Graphics g = Graphics.FromImage(imgBottom.Image);

            g.Clear(this.BackColor);

            // put it on the left pane, and set it to color
            ImageAttributes imgAttributes = new ImageAttributes();
            imgAttributes.SetColorMatrix(ImageColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Default);
            g.DrawImage(BlurredImage, new Rectangle(0, 0, imgBottom.Width, imgBottom.Height), 0, 0, imgBottom.Width, imgBottom.Height, GraphicsUnit.Pixel, imgAttributes);
            imgAttributes.Dispose();

            BlurredImage.Dispose();

            g.Dispose();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ColorLiquid", "(" + red.ToString() + "," + green.ToString() + "," + blue.ToString() + ")");
            }
        }

        /// <summary>
        /// Turns the falling question block into the given letter.
        /// </summary>
        private void UpdateQuestionBlock(char GetLetter)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdateQuestionBlock");
            }

            // Clearing the flag first means only the first letter typed counts. LastLetter takes
            // the letter, so checkblocks writes it into the grid on landing.
            questionblock = false;
            picMasterBlock.Image = GetLetterFromImage(GetLetter, Brushes.Black);
            picMasterTemp.Image = picMasterTemp.Image;
            LastLetter = GetLetter;
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdateQuestionBlock");
            }
        }

        private void ResetMaster()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ResetMaster");
            }

            // 211 is 15 + 49 × 4, the left edge of column 4, so every block starts in the middle
            // column, one block height above the form.
            MasterTopPos = -64;
            picMasterBlock.Location = new Point(211, MasterTopPos);
            picMasterTemp.Location = picMasterBlock.Location;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ResetMaster");
            }
        }

        /// <summary>
        /// Here we start a new block, using the preview block, and we set the preview
        /// block to a new block. We could manipulate this code a bit to pass premade
        /// boom blocks or wildcard blocks during the execution of the game
        /// </summary>
        private void StartNewBlock()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "StartNewBlock");
            }

            // Clearing blockMoving ends a Space hard drop at the landing.
            blockMoving = false;

            ResetMaster();

            // After a load, LastLetter and NextLetter come from the file, so the draw is skipped
            // once and the flag is cleared.
            if (!loadingSavedFile)
            {
                if (NextLetter == ' ')
                {
                    NextLetter = GetNextLetter();
                }

                LastLetter = NextLetter;
                // The preview letter becomes the falling one, and a fresh letter is drawn for the
                // preview. GetNextLetter reads LastLetter, so this order matters.
                NextLetter = GetNextLetter();
            }
            else
            {
                loadingSavedFile = false;
            }
            // UpdatePreview shows the new NextLetter, except at Skill 3.
            UpdatePreview();

            if (LastLetter == '?')
            {
                questionblock = true;
            }
            else
            {
                questionblock = false;
            }

            // The falling block is always drawn on the gray row-0 base. Its code decides between
            // bomb, question mark, plain ice, a green wildcard or a black letter.
            if (LastLetter == '$')
            {
                picMasterBlock.Image = GetBlock(1, 0);
            }
            else if (LastLetter == '?')
            {
                picMasterBlock.Image = GetBlock(5, 0);
            }
            else if (LastLetter == '_')
            {
                picMasterBlock.Image = GetBlock(4, 0);
            }
            else if (char.IsLower(LastLetter))
            {
                picMasterBlock.Image = GetLetterFromImage(LastLetter, Brushes.Green);
            }
            else
            {
                picMasterBlock.Image = GetLetterFromImage(LastLetter, Brushes.Black);
            }

            // picMasterTemp shares the same bitmap object as the master.
            picMasterTemp.Image = picMasterBlock.Image;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "StartNewBlock");
            }
        }

        /// <summary>
        /// Initialize an empty bitmap, that will
        /// be used to temporarily hold our master block
        /// </summary>
        private void DrawMasterBlock()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawMasterBlock");
            }

            // A plain gray block fills the master until StartNewBlock sets the first letter.
            picMasterBlock.Image = GetBlock(4, 0);
            picMasterBlock.Size = new System.Drawing.Size(47, 64);
            picMasterTemp.Image = picMasterBlock.Image;
            picMasterTemp.Size = new System.Drawing.Size(47, 64);
            ResetMaster();
            this.Controls.Add(picMasterBlock);
            this.Controls.Add(picMasterTemp);

            picMasterBlock.Move += new System.EventHandler(picMasterBlock_Move);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawMasterBlock");
            }
        }

        private void DrawGlassOutside()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawGlassOutside");
            }

            // These are the four glass frame strips: the top one is 468 by 10, the sides 13 by 656
            // at x 0 and 454, and the bottom 467 by 42 at y 660. The grid runs from x 15 to x 454,
            // where the right strip begins.
            imgGTop.Image = Program.graphic.GetGraphic("gt.png");
            imgGTop.BorderStyle = BorderStyle.None;
            imgGTop.Size = new Size(468, 10);
            imgGTop.Location = new Point(-1, 0);
            imgGTop.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Controls.Add(imgGTop);

            imgGLeft.Image = Program.graphic.GetGraphic("gl.png");
            imgGLeft.Size = new Size(13, 656);
            imgGLeft.BorderStyle = BorderStyle.None;
            imgGLeft.Location = new Point(0, 4);
            imgGLeft.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Controls.Add(imgGLeft);

            imgGRight.Image = Program.graphic.GetGraphic("gr.png");
            imgGRight.BorderStyle = BorderStyle.None;
            imgGRight.Size = new Size(13, 656);
            imgGRight.Location = new Point(454, 4);
            imgGRight.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Controls.Add(imgGRight);

            imgGBottom.Image = Program.graphic.GetGraphic("gb.png");
            imgGBottom.BorderStyle = BorderStyle.None;
            imgGBottom.Size = new Size(467, 42);
            imgGBottom.Location = new Point(0, 660);
            imgGBottom.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Controls.Add(imgGBottom);
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawGlassOutside");
            }
        }

        private void DrawGlassInside()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawGlassInside");
            }

            // imgBottom is the liquid, 441 by 461 from y 205, and ColorLiquid recolors it for each
            // level. imgTop is the full 441 by 656 inner glass. It is added after imgBottom, so it
            // sits behind it.
            imgBottom.Image = Program.graphic.GetGraphic("liquid.png");
            imgBottom.BorderStyle = BorderStyle.None;
            imgBottom.SizeMode = PictureBoxSizeMode.StretchImage;
            imgBottom.Size = new Size(441, 461);
            imgBottom.Location = new Point(13, 205);
            this.Controls.Add(imgBottom);
            
            imgTop.Image = Program.graphic.GetGraphic("gi.png");
            imgTop.SizeMode = PictureBoxSizeMode.StretchImage;
            imgTop.BorderStyle = BorderStyle.None;
            imgTop.Size = new Size(441, 656);
            imgTop.Location = new Point(13, 10);
            this.Controls.Add(imgTop);
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawGlassInside");
            }
        }

        /// <summary>
        /// Sets up the Preview Block, to the default, but the actual
        /// setting of the block is handled by the UpdatePreview Function
        /// </summary>
        private void DrawPreviewBlock()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawPreviewBlock");
            }

            // The preview sits at (196, 3) in pnlPreview's own coordinates.
            imgPreview.Image = GetBlock(4, 0);
            imgPreview.Size = new System.Drawing.Size(47, 64);
            imgPreview.Location = new System.Drawing.Point(196, 3);
            pnlPreview.Controls.Add(imgPreview);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "DrawPreviewBlock");
            }
        }

        /// <summary>
        /// Updates the preview block, unless the difficulty hides it.
        /// </summary>
        private void UpdatePreview()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdatePreview");
            }

            // At Skill 3 the preview is never updated, and pnlPreview_Paint also hides it.
            if (Skill > 2) { return; }
            
            // The mapping is the same as the one StartNewBlock uses for the falling block, applied
            // to the preview letter.
            if (NextLetter == '$')
            {
                imgPreview.Image = GetBlock(1, 0);
            }
            else if (NextLetter == '_')
            {
                imgPreview.Image = GetBlock(4, 0);
            }
            else if (NextLetter == '?')
            {
                imgPreview.Image = GetBlock(5, 0);
            }
            else if (char.IsLower(NextLetter))
            {
                imgPreview.Image = GetLetterFromImage(NextLetter, Brushes.Green);
            }
            else
            {
                imgPreview.Image = GetLetterFromImage(NextLetter, Brushes.Black);
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdatePreview");
            }
        }

        /// <summary>
        /// Allows for one or two ice walls on the side of the board, the walls will also be
        /// picture-filled boxes, we can also create holes in the wall.
        /// </summary>
        private void AddIceWalls(int walls)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddIceWalls", "(" + walls.ToString() + ")");
            }
            
            // Every row of columns 0 and 8 becomes ice '_', and with walls set to 2, columns 1 and
            // 7 as well. MoveMasterBlock treats those cells as filled, so the falling block cannot
            // move into them.
            for (int c = 0; c < 10; c++)
            {
                Letter[0, c].Image = GetBlock(4, c);
                Letter[8, c].Image = GetBlock(4, c);
                Letter[0, c].Visible = true;
                Letter[8, c].Visible = true;
                LetterArray[0, c] = '_';
                LetterArray[8, c] = '_';
                if (walls == 2)
                {
                    Letter[1, c].Image = GetBlock(4, c);
                    Letter[7, c].Image = GetBlock(4, c);
                    Letter[1, c].Visible = true;
                    Letter[7, c].Visible = true;
                    LetterArray[1, c] = '_';
                    LetterArray[7, c] = '_';
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddIceWalls", "(" + walls.ToString() + ")");
            }
        }

        private void AddIceFloor()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddIceFloor");
            }

            // Row 5 is filled across all nine columns with ice.
            for (int x = 0; x < 9; x++)
            {
                Letter[x, 5].Image = GetBlock(4, 5);
                Letter[x, 5].Visible = true;
                LetterArray[x, 5] = '_';
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddIceFloor");
            }
        }

        private void BufferSounds()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BufferSounds");
            }

            // Each sound file is read once into a byte buffer that is later passed to PlaySFX2.
            string SoundPath = Path.Combine(this.ResourcePath, "SFX");
            Program.audio.BufferSound(Path.Combine(SoundPath, "Drip.wav"), ref sndDrip);
            Program.audio.BufferSound(Path.Combine(SoundPath, "BlockHit.wav"), ref sndBlockHit);
            Program.audio.BufferSound(Path.Combine(SoundPath, "DripHit.wav"), ref sndDripHit);
            Program.audio.BufferSound(Path.Combine(SoundPath, "WordMatch.wav"), ref sndWordMatch);
            Program.audio.BufferSound(Path.Combine(SoundPath, "BonusWord.wav"), ref sndBonusWord);
            Program.audio.BufferSound(Path.Combine(SoundPath, "NewLevel.wav"), ref sndNewLevel);
            Program.audio.BufferSound(Path.Combine(SoundPath, "Boom.wav"), ref sndBoom);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "BufferSounds");
            }
        }

        private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlPreview_Paint");
            }
          
            string LetterText;
            Graphics g = e.Graphics;
            Rectangle pnl = pnlPreview.ClientRectangle;
            // The whole panel gets a raised border, and the strip from y 70 that holds the bonus
            // word gets an etched one.
            ControlPaint.DrawBorder3D(e.Graphics, pnl, Border3DStyle.Raised);
            ControlPaint.DrawBorder3D(g, 5, 70, 240, 45, Border3DStyle.Etched);

            if (Skill == 3)
            {
                // The bonus word is spaced out letter by letter. It needs at least six characters
                // at Skill 3 and five otherwise, or the indexing throws IndexOutOfRangeException,
                // which this handler does not catch.
                LetterText = this.BonusWord[0] + " " + this.BonusWord[1] + " " + this.BonusWord[2] + " " + this.BonusWord[3] + " " + this.BonusWord[4] + " " + this.BonusWord[5];
            }
            else
            {
                LetterText = this.BonusWord[0] + " " + this.BonusWord[1] + " " + this.BonusWord[2] + " " + this.BonusWord[3] + " " + this.BonusWord[4];
            }
            
            // At Skill 3 the heading changes and the preview block is hidden; lower skills show it
            // again.
            if (Skill >= 3)
            {
                using (Font LFont = new Font("Dunkin", 26))
                {
                    e.Graphics.DrawString("Good Luck", LFont, Brushes.Black, 6, 10);
                }
                
                if (imgPreview.Visible)
                {
                    imgPreview.Visible = false;
                }
            }
            else
            {
                using (Font LFont = new Font("Dunkin", 20))
                {
                    e.Graphics.DrawString("Next Block:", LFont, Brushes.Black, 5, 16);
                }
                
                if (!imgPreview.Visible)
                {
                    imgPreview.Visible = true;
                }
            }

            using (Font LetterFont = new Font("Blocky Basic", 24))
            {
                // The six-letter word starts further left, at x 22 instead of 40, so it fits in
                // the strip.
                if (Skill == 3)
                {
                    e.Graphics.DrawString(LetterText, LetterFont, Brushes.Green, 22, 72);
                }
                else
                {
                    e.Graphics.DrawString(LetterText, LetterFont, Brushes.Green, 40, 72);
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlPreview_Paint");
            }
        }

        private void pnlFoundWords_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlFoundWords_Paint");
            }

            // The ten rows are 40 pixels apart from y 45, so the last row is at 405 and the word
            // count at 455. Letters are 20 pixels apart from x 5, and the score is drawn at x 165.
            int y = 45;
            try
            {
                // The Graphics belongs to the paint event, which disposes it
                {
                    Graphics g = e.Graphics;
                    Rectangle pnl = pnlFoundWords.ClientRectangle;

                    ControlPaint.DrawBorder3D(e.Graphics, pnl, Border3DStyle.Raised);
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j = 0; j < this.WordsFound[i, 0].Length; j++)
                        {
                            using (Font LFont = new Font("Blocky Basic", 24))
                            {
                                // Wildcard letters are stored lowercase and shown upper-case in
                                // green.
                                if (char.IsLower(this.WordsFound[i, 0][j]))
                                {
                                    g.DrawString(this.WordsFound[i, 0][j].ToString().ToUpper(), LFont, Brushes.Green, (j * 20) + 5, y);
                                }
                                else
                                {
                                    g.DrawString(this.WordsFound[i, 0][j].ToString().ToUpper(), LFont, Brushes.Black, (j * 20) + 5, y);
                                }
                            }
                        }

                        using (Font LScore = new Font("Dunkin", 21))
                        {
                            g.DrawString(this.WordsFound[i, 1], LScore, Brushes.Black, 165, y - 5);
                            y += 40;
                        }
                    }

                    using (Font LWordCount = new Font("Dunkin", 15))
                    {
                        g.DrawString("# Of Words: " + this.WordCount.ToString(), LWordCount, Brushes.Black, 10, 455);
                        ControlPaint.DrawBorder3D(g, 5, 40, 240, 450, Border3DStyle.Sunken);
                    }
                }
            }
            catch
            {
                // Any failure during the paint shows a message box instead of propagating.
                System.Windows.Forms.MessageBox.Show("Error In pnlFoundWords Paint");
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlFoundWords_Paint");
            }
        }

        private void pnlScore_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlScore_Paint");
            }

            try
            {
                // The Graphics belongs to the paint event, which disposes it
                {
                    Graphics g = e.Graphics;
                    Rectangle pnl = pnlScore.ClientRectangle;

                    ControlPaint.DrawBorder3D(e.Graphics, pnl, Border3DStyle.Raised);

                    using (Font LScore = new Font("Dunkin", 16))
                    {
                        // The score is read from GameScore on each paint, so callers change
                        // GameScore and then invalidate pnlScore.
                        e.Graphics.DrawString("Score: " + GameScore.ToString(), LScore, Brushes.Black, 5, 2);
                    }
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Error In pnlFoundWords Paint");
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "pnlScore_Paint");
            }
        }

        /// <summary>
        /// Also referenced in the CheckForWords function, the points per letter, or per
        /// word are determined by the table below, we should write this stuff into a function
        /// so that we can change these values at a single location within the code.
        /// </summary>
        private int GetPoints(string NewWord)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetPoints", "(" + NewWord + ")");
            }

            char cCheck;
            int NewScore = 0;
            int Multi = 0;
            int SubScore = 0;
            float SkillBonus = 0;

            // SkillBonus adds 0, 50, 100 or 200 percent per letter for Skill 0 to 3.
            if (Skill == 1)
            {
                SkillBonus = 0.5f;
            }
            else if (Skill == 2)
            {
                SkillBonus = 1;
            }
            else if (Skill == 3)
            {
                SkillBonus = 2;
            }

            // each letter has a value associated to it, 
            // this distribution is the same as scrabble
            for (int i = 1; i <= NewWord.Length; i++)
            {
                SubScore = 0;
                cCheck = NewWord[i - 1];
                // Each lowercase wildcard adds one multiplier step.
                if (char.IsLower(cCheck))
                {
                    Multi++;
                }
                // Codes with no entry, such as '_', '$' or a space, score 0.
                switch (char.ToUpper(cCheck))
                {
                    case 'A':
                    case 'E':
                    case 'I':
                    case 'L':
                    case 'N':
                    case 'O':
                    case 'R':
                    case 'S':
                    case 'T':
                    case 'U':
                        SubScore = 15;
                        break;
                    case 'D':
                    case 'G':
                        SubScore = 30;
                        break;
                    case 'B':
                    case 'C':
                    case 'M':
                    case 'P':
                        SubScore = 45;
                        break;
                    case 'F':
                    case 'H':
                    case 'V':
                    case 'W':
                    case 'Y':
                        SubScore = 60;
                        break;
                    case 'K':
                        SubScore = 75;
                        break;
                    case 'J':
                    case 'X':
                        SubScore = 120;
                        break;
                    case 'Q':
                    case 'Z':
                        SubScore = 200;
                        break;
                }

                // The bonus is rounded up per letter: a 45-point letter at Skill 1 gives 45 +
                // ceil(22.5) = 68.
                NewScore += SubScore + (int)Math.Ceiling(SubScore * SkillBonus);
            }

            if (Multi > 0)
            {
                // With Multi wildcards, the total is multiplied by Multi + 1. For example, "CaT"
                // at Skill 1 scores 68 + 23 + 23 = 114, and its one wildcard doubles that to 228.
                NewScore = NewScore + (NewScore * Multi);
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetPoints", "(" + NewScore.ToString() + ")");
            }

            return NewScore;
        }

        /// <summary>
        /// Triggers when someone finds a word, we add it to the array, store it
        /// potentially as the current high score, and then invalidate
        /// the window so we can repaint it.
        /// </summary>
        private void AddWord(string NewWord, int NewScore)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddWord", "(" + NewWord + "," + NewScore.ToString() + ")");
            }

            // adjusts the array - this is called from the CheckForWords function
            // so my listing order is correct, the first will always be added
            // to the top of the word list.
            for (int i = 8; i >= 0; i--)
            {
                // Rows shift down one, the old row 9 entry is lost, and the new word goes on top.
                this.WordsFound[i + 1, 0] = this.WordsFound[i, 0];
                this.WordsFound[i + 1, 1] = this.WordsFound[i, 1];
            }
            this.WordsFound[0, 0] = NewWord;
            this.WordsFound[0, 1] = NewScore.ToString();

            // Only a strictly higher score replaces the best word, so the first of equal scores is
            // kept.
            if (NewScore > BestWordScore)
            {
                BestWordScore = NewScore;
                BestWord = NewWord;
            }
            WordCount++;
            LevelWordCount++;
            // ProgressBar.Value must not exceed Maximum, so the bar is capped while LevelWordCount
            // keeps counting past the quota.
            if (LevelWordCount > pbLevel.Maximum)
            {
                pbLevel.Value = pbLevel.Maximum;
            }
            else
            {
                pbLevel.Value = LevelWordCount;
            }
            pnlFoundWords.Invalidate();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "AddWord", "(" + NewWord + "," + NewScore.ToString() + ")");
            }
        }

        /// <summary>
        /// This is used to scan the letter array for words, as written, 
        /// we can't actually pull it out, but we shouldn't be able to
        /// with this code still... we can possibly return a string
        /// so that it can verify the word, instead of a boolean value
        /// </summary>
        private void CheckForWords()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CheckForWords");
            }

            int xCount = 0;
            int yCount = 0;
            int Points = 0;
            bool Match = false;
            // CheckArray marks with '*' each cell used by any word in this scan. Cells stay in
            // LetterArray until the scan ends, so one letter can count in a long word, in a
            // shorter word inside it and in a crossing word.
            char[,] CheckArray = new char[9, 10]; // this is used to clear and color found lettes to prevent duplicates
            string[] arrayToCheck = Program.ThreeLetter;
            bool WasRunning = false;    // used to restore the running state
            int iCurrentLevel = 0;
            StringBuilder tempHoriz = new StringBuilder();
            StringBuilder tempVert = new StringBuilder();

            // loop through the sizes of the main words, we do this
            // by the amount of words in our wordlist that is the least
            // amount of letters being matched.  I should do this
            // by reference to the level of the game so we can take some
            // of the matching off at the beginning, and by reference
            // to the difficulty of the game.
            if (tmrDropBlock.Enabled)
            {
                // The timer is off during the scan, so the DoEvents calls and sleeps below do not
                // let the block fall, and WasRunning lets the end restore it. A nested call from
                // PushDownBlocks finds the timer already off and leaves the restart to the outer
                // call.
                tmrDropBlock.Enabled = false;
                WasRunning = true;
            }

            // this is the length of the word, from 6 down to 3
            for (int j = 6; j > 2; j--)
            {
                // we can skip the 3 letter words on "Over Easy"
                if (j == 3 && Skill > 1) { continue; }
                // At Skill 2 only words of four to six letters count, and at Skill 3 only five and
                // six.
                if (j == 4 && Skill > 2) { continue; }
                // xCount and yCount are the last start column and row for a run of j cells. For j
                // = 5 they are 4 and 5, so runs end at column 8 and row 9.
                xCount = 9 - j;
                yCount = 10 - j;

                for (int x = 0; x < 9; x++)
                {
                    for (int y = 0; y < 10; y++)
                    {
                        // append the letter combos to a horizontal and vertical stringbuilder
                        for (int i = 0; i < j; i++)
                        {
                            // tempHoriz takes j cells going right along row y, and tempVert takes
                            // j cells going down column x. A start past xCount or yCount leaves
                            // that builder empty, and the length test then skips it.
                            if (x <= xCount)
                            {
                                tempHoriz.Append(this.LetterArray[x + i, y]);
                            }

                            if (y <= yCount)
                            {
                                tempVert.Append(this.LetterArray[x, y + i]);
                            }

                            // The list follows the length j. The switch sits inside the i loop and
                            // sets the same array on each pass.
                            switch (j)
                            {
                                case 3: { arrayToCheck = Program.ThreeLetter; break; }
                                case 4: { arrayToCheck = Program.FourLetter; break; }
                                case 5: { arrayToCheck = Program.FiveLetter; break; }
                                case 6: { arrayToCheck = Program.SixLetter; break; }
                            }
                        }

                        // check our words to see if they match.
                        if (tempHoriz.ToString().Trim().Length >= j)
                        {
                            // Trim drops runs with a blank at either end, but a blank inside a run
                            // still reaches the lookup. ToUpper lets runs with wildcards match the
                            // list.
                            if (arrayToCheck.Contains(tempHoriz.ToString().ToUpper()))
                            {
                                Match = true;
                                ResetMaster();

                                // The bonus test compares the run as stored, without ToUpper, so a
                                // run that holds a lowercase wildcard matches only when BonusWord
                                // has the same case.
                                if (tempHoriz.ToString() == this.BonusWord)
                                {
                                    Program.audio.PlaySFX2(sndBonusWord);
                                    // The bonus adds 1000 before the word's own points are added
                                    // below.
                                    GameScore += 1000;

                                    // if we found the bonus word, select a new one
                                    if (Skill == 3)
                                    {
                                        BonusWord = Program.SixLetter[Rnd.Next(Program.SixLetter.Count())];
                                    }
                                    else
                                    {
                                        BonusWord = Program.FiveLetter[Rnd.Next(Program.FiveLetter.Count())];
                                    }

                                    for (int i = 0; i < j; i++)
                                    {
                                        ColorMatchedBlock(x + i, y, Brushes.Yellow);
                                        CheckArray[x + i, y] = '*';
                                    }

                                    pnlScore.Invalidate();
                                    // DoEvents paints the yellow highlight and the new score
                                    // before the half-second pause.
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(500);
                                }
                                else
                                {
                                    for (int i = 0; i < j; i++)
                                    {
                                        // toggle black letters to blue if match was found
                                        ColorMatchedBlock(x + i, y, Brushes.Blue);
                                        CheckArray[x + i, y] = '*';
                                    }
                                }

                                Match = true;
                                ResetMaster();

                                // Points come from the run as stored, so wildcards in it multiply
                                // the score.
                                Points = GetPoints(tempHoriz.ToString());
                                GameScore = GameScore + Points;
                                pnlPreview.Invalidate();
                                pnlScore.Invalidate();

                                Application.DoEvents();
                                Program.audio.PlaySFX("wordmatch.wav");
                                System.Threading.Thread.Sleep(62);
                                // If the level number differs after AddWord, the scan stops here,
                                // leaving the marked cells in place and the timer off.
                                iCurrentLevel = curLevel;

                                AddWord(tempHoriz.ToString(), Points);

                                if (iCurrentLevel != curLevel) { return; }
                            }
                        }

                        // same as above, but for the vertical
                        if (tempVert.ToString().Trim().Length >= j)
                        {
                            // The vertical run goes through the same lookup, bonus test, coloring
                            // and scoring as the horizontal one.
                            if (arrayToCheck.Contains(tempVert.ToString().ToUpper()))
                            {
                                Match = true;
                                ResetMaster();

                                if (tempVert.ToString() == this.BonusWord)
                                {
                                    Program.audio.PlaySFX2(sndBonusWord);
                                    GameScore += 1000;

                                    if (Skill == 3)
                                    {
                                        BonusWord = Program.SixLetter[Rnd.Next(Program.SixLetter.Count())];
                                    }
                                    else
                                    {
                                        BonusWord = Program.FiveLetter[Rnd.Next(Program.FiveLetter.Count())];
                                    }

                                    for (int i = 0; i < j; i++)
                                    {
                                        ColorMatchedBlock(x, y + i, Brushes.Yellow);
                                        CheckArray[x, y + i] = '*';
                                    }
                                    pnlScore.Invalidate();
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(500);
                                }
                                else
                                {
                                    for (int i = 0; i < j; i++)
                                    {
                                        ColorMatchedBlock(x, y + i, Brushes.Blue);
                                        CheckArray[x, y + i] = '*';
                                    }
                                }

                                Match = true;
                                ResetMaster();

                                Points = GetPoints(tempVert.ToString());
                                GameScore = GameScore + Points;
                                pnlPreview.Invalidate();
                                pnlScore.Invalidate();
                                
                                Application.DoEvents();
                                Program.audio.PlaySFX("wordmatch.wav");
                                System.Threading.Thread.Sleep(62);
                                iCurrentLevel = curLevel;

                                AddWord(tempVert.ToString(), Points);

                                if (iCurrentLevel != curLevel) { return; }
                            }
                        }

                        // clear the vertical temp and horizontal temp
                        tempHoriz.Clear();
                        tempVert.Clear();
                    }
                }
            }

            if (Match)
            {
                // After a match, the found words stay on show for a second before their cells are
                // emptied.
                pnlFoundWords.Invalidate();
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);

                // clear letters
                for (int x = 0; x < 9; x++)
                {
                    for (int y = 0; y < 10; y++)
                    {
                        if (CheckArray[x, y] == '*')
                        {
                            LetterArray[x, y] = ' ';
                            Letter[x, y].Visible = false;
                        }
                    }
                }

                // NewLevel, next, checks the quota with the new count. PushDownBlocks then settles
                // the holes and calls CheckForWords again, so words formed by the settling are
                // scored in turn.
                pnlFoundWords.Invalidate();

                // push everything down
                NewLevel();
                PushDownBlocks(true);
            }

            // restart running state
            if (WasRunning && !GameOver)
            {
                // GameOver keeps the timer off after EndGame.
                tmrDropBlock.Enabled = true;
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CheckForWords");
            }
        }

        /// <summary>
        /// If we have a game in progress, we will save it, so that the
        /// stacked blocks can be restored instead of drawing random blocks
        /// </summary>
        private void SaveGame()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "SaveGame");
            }

            // The grid is written column by column, x outer and y inner, as 90 characters, so
            // LetterArray[2, 3] is character 23. LoadSavedGame reads it back in the same order.
            StringBuilder strLetters = new StringBuilder();
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    strLetters.Append(LetterArray[x, y]);
                }
            }

            string FullPath = Path.Combine(Program.SavePath, "game.sav");

            using (StreamWriter sw = new StreamWriter(FullPath))
            {
                // 33 fields are written back to back, each encrypted, in the order LoadSavedGame's
                // switch expects as cases 0 to 32; the trailing numbers count from 1. The master
                // position and Skill come last.
                sw.Write(Program.security.encrypt(this.curLevel.ToString()));    // 1
                sw.Write(Program.security.encrypt(this.GameScore.ToString()));   // 2 
                sw.Write(Program.security.encrypt(this.BonusWord));              // 3
                sw.Write(Program.security.encrypt(this.BestWord));               // 4
                sw.Write(Program.security.encrypt(this.BestWordScore.ToString())); // 5
                sw.Write(Program.security.encrypt(LastLetter.ToString()));       // 6
                sw.Write(Program.security.encrypt(NextLetter.ToString()));       // 7
                sw.Write(Program.security.encrypt(this.WordCount.ToString()));   // 8

                for (int i = 0; i < 10; i++)  // 9 - 28
                {
                    sw.Write(Program.security.encrypt(this.WordsFound[i, 0]));
                    sw.Write(Program.security.encrypt(this.WordsFound[i, 1]));
                }

                sw.Write(Program.security.encrypt(strLetters.ToString())); // 29
                sw.Write(Program.security.encrypt(LevelWordCount.ToString())); // 30
                sw.Write(Program.security.encrypt(picMasterBlock.Left.ToString())); // 31
                sw.Write(Program.security.encrypt(picMasterBlock.Top.ToString())); // 32
                sw.Write(Program.security.encrypt(Skill.ToString())); //33
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "SaveGame");
            }
        }

        /// <summary>
        /// Loads the saved game from the save file.
        /// </summary>
        private void LoadSavedGame()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "LoadSavedGame");
            }

            string readstr;
            int StartPos = -1;
            int CurPos = 0;
            int lpos = 0;

            string tempLetters = "";
            int letterPos = 0;
            int ix = 0;
            int iy = 0;
            int tempLeft = 0;
            int tempTop = 0;
            
            // The flag is set before anything is read, so the NewLevel and StartNewBlock calls
            // below keep the loaded values.
            loadingSavedFile = true;

            string FullPath = Path.Combine(Program.SavePath, "game.sav");

            using (StreamReader sr = new StreamReader(FullPath))
            {
                readstr = sr.ReadToEnd();
                // Fields are found by char 255 separators, as in the word list. A missing
                // separator makes Substring throw.
                for (int i = 0; i < 33; i++)
                {
                    CurPos = StartPos + 1;
                    StartPos = readstr.IndexOf(Convert.ToChar(255), CurPos);

                    switch (i)
                    {
                        case 0:
                            curLevel = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)));

                            // When Program.fileop.isRegistered is false, a save past level 1 is
                            // not restored: the level goes back to 1, the rest of the file is
                            // ignored, and the ResetBoard state stays.
                            if (curLevel > 1 && !Program.fileop.isRegistered)
                            {
                                curLevel = 1;

                                if (WelnoRix.Debug.Enabled)
                                {
                                    WelnoRix.Debug.Update("Game", "LoadSavedGame");
                                }

                                return;
                            }
                            // GetColorBlock reads curLevel, so the tinted block is rebuilt for the
                            // loaded level.
                            ColoredBlock = GetColorBlock();
                            break;

                        case 1: GameScore = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 2: BonusWord = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)); break;
                        case 3: BestWord = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)); break;
                        case 4: BestWordScore = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 5: LastLetter = Convert.ToChar(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 6: NextLetter = Convert.ToChar(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 7: this.WordCount = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        // Fields 8 to 27 alternate word and score for WordsFound rows 0 to 9. lpos
                        // moves on after each score, so field 12 is WordsFound[2, 0] and field 13
                        // is WordsFound[2, 1].
                        case 8:
                        case 10:
                        case 12:
                        case 14:
                        case 16:
                        case 18:
                        case 20:
                        case 22:
                        case 24:
                        case 26:
                            WordsFound[lpos, 0] = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos)); break;

                        case 9:
                        case 11:
                        case 13:
                        case 15:
                        case 17:
                        case 19:
                        case 21:
                        case 23:
                        case 25:
                        case 27:
                            WordsFound[lpos, 1] = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos));
                            lpos++;
                            break;

                        case 28:
                            tempLetters = Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos));

                            // letterPos runs as ix × 10 + iy, the order SaveGame wrote, and the
                            // string must hold 90 characters.
                            for (ix = 0; ix < 9; ix++)
                            {
                                for (iy = 0; iy < 10; iy++)
                                {
                                    Letter[ix, iy].Visible = false;
                                    LetterArray[ix, iy] = tempLetters[letterPos];

                                    if (LetterArray[ix, iy] != ' ')
                                    {
                                        // MoveImageToBoard draws a lowercase wildcard in green, as when it landed
                                        MoveImageToBoard(ix, iy, LetterArray[ix, iy]);
                                        Letter[ix, iy].Visible = true;
                                    }
                                    letterPos++;
                                }
                            }
                            break;

                        case 29: LevelWordCount = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 30: tempLeft = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 31: tempTop = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); break;
                        case 32: Skill = Convert.ToInt32(Program.security.decrypt(readstr.Substring(CurPos, StartPos - CurPos))); 
                            // The saved difficulty replaces the current setting and is written
                            // back to the settings. The quotas and speeds are those of the saved
                            // difficulty.
                            Program.fileop.Difficulty = Skill;
                            InitializeLevels();
                            break;
                    }

                }
            }

            // With loadingSavedFile set, NewLevel neither advances nor checks the quota. It keeps
            // the loaded bonus word and count, recolors for the loaded level and restarts its
            // music.
            NewLevel();

            // The bar is used only below level 10.
            if (curLevel < 10)
            {
                if (LevelWordCount > pbLevel.Maximum)
                {
                    pbLevel.Value = pbLevel.Maximum;
                }
                else
                {
                    pbLevel.Value = LevelWordCount;
                }
            }

            pnlFoundWords.Invalidate();
            // StartNewBlock uses the loaded letters and puts the master back at the top, so the
            // saved position is applied after it.
            StartNewBlock();
            MasterTopPos = tempTop;
            picMasterBlock.Left = tempLeft;
            picMasterBlock.Top = MasterTopPos;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "LoadSavedGame");
            }
        }

        /// <summary>
        /// Toggles the game between paused and running.
        /// </summary>
        private void PauseGame()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "PauseGame");
            }

            // isPaused decides the direction, and each branch also checks the timer: a resume only
            // starts a stopped timer, and a pause only stops a running one.
            if (isPaused)
            {
                if (!tmrDropBlock.Enabled)
                {
                    System.Threading.Thread.Sleep(150);
                    lblCurLevel.ForeColor = Color.Black;

                    if (curLevel == 10)
                    {
                        lblCurLevel.Text = "Bonus Level";
                    }
                    else
                    {
                        lblCurLevel.Text = "Level " + curLevel.ToString();
                    }

                    // hideblocks(false) redraws every block from LetterArray. The pause branch
                    // covers them all with plain blocks so the letters cannot be studied while
                    // paused.
                    hideblocks(false);
                    tmrDropBlock.Enabled = true;
                    tmrPaused.Enabled = false;
                    Program.audio.PauseBackgroundMusic(false);
                    isPaused = false;
                }
            }
            else
            {
                if (tmrDropBlock.Enabled)
                {
                    tmrDropBlock.Enabled = false;
                    Program.audio.PauseBackgroundMusic(true);
                    hideblocks(true);
                    lblCurLevel.Text = "Paused";
                    tmrPaused.Enabled = true;
                    isPaused = true;
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "PauseGame");
            }
        }
        
        /// <summary>
        /// Detects an event (click) on a boom block, it will then set
        /// all surrounding blocks to a boomblock, so that they may explode
        /// </summary>
        private void Explode(int x, int y)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Explode", "(" + x.ToString() + "," + y.ToString() + ")");
            }
            
            bool[] MoreBoomBlocks = new bool[9];
            bool blockstopped = false;
            int cnt = 0;

            // Each call takes the next number. Only number 1, the outermost call, stops the timer,
            // clears the cells and settles the board.
            parentID++;
            int iMyID = parentID;

            if (iMyID == 1 && tmrDropBlock.Enabled)
            {
                blockstopped = true;
                tmrDropBlock.Enabled = false;
            }
            // mark the center point as exploded
            this.LetterArray[x, y] = '#';
            this.Letter[x, y].Image = GetBlock(3, y);

            // loop through each point in a 3x3 grid, setting a variable
            // so that we can redraw the bitmap on the main block
            // if there's an explosion attached within the explosion
            // detection area, we need to dynamically call explode
            // on the new location, we won't allow the block to
            // explode outside of the explosion bounds.
            // (I know there's a more elegant way to do this)
            for (int j = x - 1; j < x + 2; j++)
            {
                for (int k = y - 1; k < y + 2; k++)
                {
                    // Cells off the board are skipped: Explode(0, 9) touches only columns 0 and 1,
                    // rows 8 and 9. Every non-bomb cell in range, blank, ice or letter, becomes
                    // '#' and shows fire.
                    if (j >= 0 & j < 9 & k >= 0 & k < 10)
                    {
                        if (this.LetterArray[j, k] == '$')
                        {
                            MoreBoomBlocks[cnt] = true;
                        }
                        else
                        {
                            this.LetterArray[j, k] = '#';
                            this.Letter[j, k].Image = GetBlock(3, k);
                        }
                    }
                    cnt++;
                }
            }

            // Bombs left in range now explode in turn. Each one marks its own center first, so a
            // bomb reached twice explodes once.
            for (int j = x - 1; j < x + 2; j++)
            {
                for (int k = y - 1; k < y + 2; k++)
                {
                    if (j >= 0 & j < 9 & k >= 0 & k < 10)
                    {
                        if (this.LetterArray[j, k] == '$')
                        {
                            Explode(j, k);
                        }
                    }
                    cnt++;
                }
            }

            // Only the outer call plays the sound, shows the fire for 300 ms, empties every '#'
            // cell and settles the board, which also runs a word check.
            if (iMyID == 1)
            {
                Program.audio.PlaySFX2(sndBoom);
                pnlFoundWords.Invalidate();
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);
                for (int j = 0; j < 9; j++)
                {
                    for (int k = 0; k < 10; k++)
                    {
                        if (LetterArray[j, k] == '#')
                        {
                            LetterArray[j, k] = ' ';
                            Letter[j, k].Visible = false;
                        }
                    }
                }

                pnlFoundWords.Invalidate();
                Application.DoEvents();
                System.Threading.Thread.Sleep(150);
                PushDownBlocks(true);

                // The timer comes back only if this chain stopped it.
                if (blockstopped)
                {
                    tmrDropBlock.Enabled = true;
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "Explode", "(" + x.ToString() + "," + y.ToString() + ")");
            }
        }

        /// <summary>
        /// Calculates the bonus points for the blocks left on the board
        /// when a level is completed, then clears the board.
        /// </summary>
        private void GetBonusPoints()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetBonusPoints");
            }

            Program.audio.StopBackgroundMusic();

            // The board is settled first, which also scores any words formed.
            this.PushDownBlocks(true);
            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    // Each code left that is not blank, '@', a bomb or ice turns into a coin and
                    // earns half its GetPoints value, with integer division. 'Q' at Skill 0 gives
                    // 200 / 2 = 100, and a wildcard 'q' gives 400 / 2 = 200.
                    if (!(LetterArray[x, y] == ' ') & !(LetterArray[x, y] == '@') & !(LetterArray[x, y] == '$') & !(LetterArray[x, y] == '_'))
                    {
                        Program.audio.PlaySFX("Bonus.wav");
                        Letter[x, y].Image = GetBlock(2, y);
                        GameScore += GetPoints(LetterArray[x, y].ToString()) / 2;
                        pnlScore.Invalidate();
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            System.Threading.Thread.Sleep(500);

            // The board is then emptied for the next level.
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    LetterArray[x, y] = ' ';
                    Letter[x, y].Visible = false;
                }
            }

            Application.DoEvents();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetBonusPoints");
            }
        }

        #endregion

        #region CommonSubs

        /// <summary>
        /// Checks whether the level quota has been reached, and sets up
        /// the colors, blocks, music and speed of the current level
        /// </summary>
        private void NewLevel()
        {
            // WordsRequired stays at 100 only while loading, where the quota test is bypassed
            // anyway.
            int WordsRequired = 100;
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "NewLevel");
            }

            string soundtrack = "";
            bool RestoreRunningState = false;

            // On the bonus level, outside a load, each call only speeds the drop by 3 ms, down to
            // a floor of 20 ms, and returns. At Skill 0 it starts at 44 ms and goes 41, 38 and so
            // on.
            if (curLevel == 10 && !loadingSavedFile)
            {
                lblCurLevel.Top = 617;
                pbLevel.Visible = false;
                this.timervalue -= 3;
                if (timervalue < 20)
                {
                    timervalue = 20;
                }
                return;
            }

            if (!loadingSavedFile)
            {
                WordsRequired = levels[curLevel - 1, 0];
            }

            // The set-up runs when the quota is met, at the very start of level 1 with no words
            // found, or during a load.
            if ((LevelWordCount >= WordsRequired | (curLevel == 1 & LevelWordCount == 0)) || loadingSavedFile)
            {
                if (tmrDropBlock.Enabled)
                {
                    RestoreRunningState = true;
                    tmrDropBlock.Enabled = false;
                }

                // Only a met quota outside a load advances the level. The leftover blocks are then
                // scored and the board cleared.
                if (!loadingSavedFile && LevelWordCount >= levels[curLevel - 1, 0])
                {
                    Program.audio.PlaySFX("NewLevel.wav");
                    curLevel++;
                    GetBonusPoints();
                }

                pbLevel.Minimum = 0;
                pbLevel.Value = 0;
                // The bar takes the new level's quota. Level 10 has none, so the bar is hidden.
                if (curLevel < 10)
                {
                    pbLevel.Maximum = levels[curLevel - 1, 0];
                }
                else
                {
                    pbLevel.Visible = false;
                }

                if (!loadingSavedFile)
                {
                    // A fresh bonus word and a zero count start each level outside a load.
                    if (Skill == 3)
                    {
                        BonusWord = Program.SixLetter[Rnd.Next(Program.SixLetter.Count())];
                    }
                    else
                    {
                        BonusWord = Program.FiveLetter[Rnd.Next(Program.FiveLetter.Count())];
                    }
                    
                    LevelWordCount = 0;
                    // The game is saved at the start of every level after the first.
                    if (curLevel > 1)
                    {
                        SaveGame();
                    }
                }
                
                
                
                pnlPreview.Invalidate();
                // Each level from 1 to 9 has its own liquid color, and any higher level uses (175,
                // 0, 0).
                if (curLevel == 1)
                {
                    ColorLiquid(100, 0, 0);
                }
                else if (curLevel == 2)
                {
                    ColorLiquid(0, 50, 75);
                }
                else if (curLevel == 3)
                {
                    ColorLiquid(75, 25, 25);
                }
                else if (curLevel == 4)
                {
                    ColorLiquid(125, 25, 0);
                }
                else if (curLevel == 5)
                {
                    ColorLiquid(150, 100, 100);
                }
                else if (curLevel == 6)
                {
                    ColorLiquid(60, 110, 10);
                }
                else if (curLevel == 7)
                {
                    ColorLiquid(150, 75, 75);
                }
                else if (curLevel == 8)
                {
                    ColorLiquid(50, 50, 75);
                }
                else if (curLevel == 9)
                {
                    ColorLiquid(50, 175, 50);
                }
                else
                {
                    ColorLiquid(175, 0, 0);
                }
                
                    // ColoredBlock is rebuilt first because the tinted special blocks are cloned
                    // from it. The gray ones come from GrayBlock.
                    ColoredBlock = GetColorBlock();
                    GrayBombBlock = AddImageToBlock(1, false);
                    GrayCoinBlock = AddImageToBlock(2, false);
                    GrayFireBlock = AddImageToBlock(3, false);
                    GrayQuestionBlock = AddImageToBlock(5, false);
                    ColorBombBlock = AddImageToBlock(1, true);
                    ColorCoinBlock = AddImageToBlock(2, true);
                    ColorFireBlock = AddImageToBlock(3, true);

                    // Levels 6 to 9 at Skill 1 or 2 get ice walls in columns 0 and 8.
                    if (curLevel > 5 && curLevel != 10)
                    {
                        if (Skill == 1 || Skill == 2)
                        {
                            AddIceWalls(1);
                        }
                    }
                    imgBottom.Invalidate();
                    lblCurLevel.Text = "Level " + curLevel.ToString();
                    soundtrack = "level" + curLevel.ToString() + ".ogg";

                    Program.audio.StopBackgroundMusic();
                    // Music starts, and a timer stopped above restarts, only when the game is
                    // registered or on level 1.
                    if (Program.fileop.isRegistered || curLevel == 1)
                    {
                        Program.audio.StartBackgroundMusic(soundtrack);
                        if (RestoreRunningState)
                        {
                            tmrDropBlock.Enabled = true;
                        }
                    }
            }
            // The bonus level runs 6 ms faster than level 9: at Skill 0, 50 − 6 = 44 ms.
            if (curLevel < 10)
            {
                this.timervalue = levels[curLevel - 1, 1];
            }
            else
            {
                lblCurLevel.Text = "Bonus Level";
                this.timervalue = levels[8, 1] - 6;
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "NewLevel");
            }

            // Without registration, reaching level 2 puts curLevel back to 1, shows the message
            // and ends the game.
            if (curLevel == 2 && !Program.fileop.isRegistered)
            {
                curLevel = 1;
                UnRegisteredMessage();
                EndGame();
            }
        }

        /// <summary>
        /// Information message to tell them to buy the full version.
        /// </summary>
        private void UnRegisteredMessage()
        {
            // The message box is modal, so EndGame runs only after it is closed.
            MessageBox.Show("You have reached the end of the shareware version of this game.  If you liked it, please visit http://www.puzzlegames.example to purchase the full version.  \r\n\r\nThe full version contains:\r\n\r\n* Eight additional levels that increase in speed and difficulty.  \r\n* An additional bonus level that will make your mind and fingers race.  \r\n* New music for the additional levels.\r\n* Additional ice block types \r\n* Unlocked difficulty settings\r\n\r\nThank you for playing!", "Shareware Version");
        }

        /// <summary>
        /// Renders a new location for the master block
        /// </summary>
        private void moveMaster(int x, int y)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveMaster", x.ToString() + "," + y.ToString());
            }

            // Setting Location raises Move, which queues checkblocks. DoEvents then runs queued
            // work and paints before returning, which is how the Space loop sees blockMoving
            // cleared after a landing.
            picMasterBlock.Location = new Point(x, y);
            Application.DoEvents();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveMaster", x.ToString() + "," + y.ToString());
            }
        }

        /// <summary>
        /// We keep checking to see if the block we're moving meets the requirements
        /// that we need to be able to move, we then
        /// move the actual Master block.
        /// </summary>
        private void MoveMasterBlock(int direction)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveMasterBlock", "(" + direction.ToString() + ")");
            }
            
            int PicTop;
            int PicBottom;
            int PicMasterBottom;
            int Move;

            // The master can move only when a cell in its column spans the master's bottom edge,
            // which needs that edge at y 11 or lower on screen. Above the grid no cell matches and
            // the key does nothing.
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    PicTop = Letter[x, y].Top;
                    PicBottom = Letter[x, y].Top + Letter[x, y].Height;
                    PicMasterBottom = picMasterBlock.Top + picMasterBlock.Height;
                    if (picMasterBlock.Left == Letter[x, y].Left & (PicMasterBottom >= PicTop & PicMasterBottom <= PicBottom))
                    {
                        // 49 is the column pitch. The move is made only into an empty neighbour on
                        // the same row within columns 0 to 8, and the method returns after the
                        // first matching cell.
                        Move = 49 * direction;
                        if (direction == -1)
                        {
                            if (x > 0 && LetterArray[x - 1, y] == ' ')
                            {
                                moveMaster(picMasterBlock.Left + Move, MasterTopPos);
                            }
                        }
                        else
                        {
                            if (x < 8 && LetterArray[x + 1, y] == ' ')
                            {
                                moveMaster(picMasterBlock.Left + Move, MasterTopPos);
                            }
                        }
                        return;
                    }
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "MoveMasterBlock", "(" + direction.ToString() + ")");
            }
        }

        /// <summary>
        /// Pass x coordinates, y coordinates, and a color to paint a letter with.
        /// </summary>
        private void ColorMatchedBlock(int x, int y, Brush ColorName)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ColorMatchedBlock", "(" + x.ToString() + "," + y.ToString() + "," + ColorName.ToString() + ")");
            }

            if (LetterArray[x, y] == '$')
            {
                imgPreview.Image = GetBlock(1, 0);
            }
            else if (LetterArray[x, y] == '_')
            {
                imgPreview.Image = GetBlock(4, 0);
            }
            else
            {
                // The cell is redrawn with the given brush, on the gray or tinted base for its
                // row.
                Letter[x, y].Image = GetLetterFromImage(x, y, LetterArray[x, y], ColorName);
            }
            
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "ColorMatchedBlock", "(" + x.ToString() + "," + y.ToString() + "," + ColorName.ToString() + ")");
            }
        }

        /// <summary>
        /// Pass a Boolean, will first determine which blocks
        /// can be pushed down, then will push those blocks
        /// down 1 square, then will redetermine to
        /// see if there are any words in the set, can update
        /// the bitmap, and trigger a repaint of the
        /// control.
        /// </summary>
        private void PushDownBlocks(bool Cleanup)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "PushDownBlocks", "(" + Cleanup.ToString() + ")");
            }
            
            bool changed = false;

            if (Cleanup)
            {
                // we get random floating blocks if we don't run this, we're looking for empty spaces
                // between two valid spaces
                do
                {
                    // The first pass moves a block in rows 0 to 2 that has a blank below it down
                    // one row, and repeats until nothing moves, so blocks above the liquid come
                    // down to row 3.
                    changed = false;
                    for (int y = 0; y < 3; y++)
                    {
                        for (int x = 0; x < 9; x++)
                        {
                            if (LetterArray[x, y] != ' ' && LetterArray[x, y + 1] == ' ')
                            {
                                LetterArray[x, y + 1] = LetterArray[x, y];
                                LetterArray[x, y] = ' ';

                                MoveImageToBoard(x, y + 1, LetterArray[x, y + 1]);

                                Letter[x, y + 1].Visible = true;
                                Letter[x, y].Visible = false;
                                Letter[x, y].Refresh();
                                changed = true;
                            }
                        }
                    }
                } while (changed);

                // this fixes cases where we have blocks that are attached, but have a gap
                // between them and the bottom - we're looking for blocks higher up in the
                // tuple that need to move down
                do
                {
                    // The second pass fills a blank in rows 3 to 8 with the block from the row
                    // below. Blocks in rows 4 to 9 therefore rise one row at a time until they
                    // meet the block above or reach row 3.
                    changed = false;
                    for (int y = 8; y > 2; y--)
                    {
                        for (int x = 0; x < 9; x++)
                        {
                            if (LetterArray[x, y] == ' ' && LetterArray[x, y + 1] != ' ')
                            {
                                LetterArray[x, y] = LetterArray[x, y + 1];
                                LetterArray[x, y + 1] = ' ';

                                MoveImageToBoard(x, y, LetterArray[x, y]);

                                Letter[x, y].Visible = true;
                                Letter[x, y + 1].Visible = false;
                                Letter[x, y + 1].Refresh();
                                changed = true;
                            }
                        }
                    }
                } while (changed);
            }

            // this is the standard "Push everything down" function
            // looking for an empty space one riser above
            // a filled block, and then pushing the filled 
            // block into it's spot.
            for (int x = 0; x < 9; x++)
            {
                // A column whose stack reaches row 2 while row 9 is empty is shifted down one row
                // at a time, all its filled cells in rows 0 to 8 at once, until row 9 fills or row
                // 2 empties. Walking y from 8 upward means no block is overwritten before it has
                // moved.
                while (LetterArray[x, 9] == ' ' & !(LetterArray[x, 2] == ' '))
                {
                    for (int y = 8; y >= 0; y--)
                    {
                        if (LetterArray[x, y] != ' ')
                        {
                            LetterArray[x, y + 1] = LetterArray[x, y];
                            MoveImageToBoard(x, y + 1, LetterArray[x, y + 1]);

                            Letter[x, y + 1].Visible = true;
                            LetterArray[x, y] = ' ';
                        }
                        if (Letter[x, y].Visible)
                        {
                            Letter[x, y].Visible = false;
                            Letter[x, y].Refresh();
                        }
                    }
                }
            }

            // Every call ends with a word scan, which can clear cells and call PushDownBlocks
            // again.
            CheckForWords();

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "PushDownBlocks", "(" + Cleanup.ToString() + ")");
            }
        }

        /// <summary>
        /// Decides the letter for the preview window, as well
        /// as the master block. The random block generator
        /// mimics natural frequencies of letters
        /// in the English language.
        /// </summary>
        private char GetNextLetter()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetNextLetter");
            }

            char NextLetter = ' ';
            int randno;
            int MaxRand;
            // tLetter is the falling letter, the one drawn just before, so the vowel rule looks
            // back one letter.
            string tLetter = LastLetter.ToString().ToUpper();

            // MaxRand 109 opens slots 100 to 108 for bombs and ice: from level 6 at Skill 0 or 1,
            // and from level 4 at Skill 2 or 3, but never on the bonus level.
            if (curLevel == 10)
            {
                MaxRand = 100;
            }
            else if ((Skill == 0 && curLevel >= 6) ||
                        (Skill == 1 && curLevel >= 6) ||
                        (Skill == 2 && curLevel >= 4) ||
                        (Skill == 3 && curLevel >= 4) ||
                        (Skill == 1 && curLevel >= 8) ||
                        (Skill == 2 && curLevel >= 7) ||
                        (Skill == 3 && curLevel >= 6))
            {
                MaxRand = 109;
            }
            else
            {
                MaxRand = 100;
            }

            // we dial back the amount of vowels if the preceeding letter was a vowel
            do
            {
                // Random.Next excludes its upper bound, so randno runs 1 to 99 with MaxRand 100 and
                // 1 to 108 with 109.
                // After a vowel, the draw repeats until it is 41 or more, which excludes every
                // vowel slot (1 to 40).
                randno = Rnd.Next(1, MaxRand);
            } while ((tLetter == "A" | tLetter == "E" | tLetter == "I" | tLetter == "O" | tLetter == "U" | tLetter == "Y") & randno < 41);

            // Y counts as a vowel here. vowelcount is reset only when it passes 10, so the
            // eleventh draw after a non-vowel since the last reset is forced into 1 to 39, which
            // is a vowel or Y slot.
            if (!(tLetter == "A" | tLetter == "E" | tLetter == "I" | tLetter == "O" | tLetter == "U" | tLetter == "Y"))
            {
                vowelcount++;
                // after a long run of consonants, force a vowel
                if (vowelcount > 10)
                {
                    vowelcount = 0;
                    randno = Rnd.Next(1, 40);
                }
            }

            // and now the dreaded select case... ugh!
            if (randno >= 1 & randno <= 7)
            {
                // With MaxRand 100, the 99 slots give A, E, I, O and U 7 each and Y 5, and the
                // question block 3. S, T, R, N, D, M, L, G, H, F and C get 4 each, B, P and J 2
                // each, and W, V, K, Q, X and Z 1 each.
                NextLetter = 'A';
            }
            else if (randno >= 8 & randno <= 14)
            {
                NextLetter = 'E';
            }
            else if (randno >= 15 & randno <= 21)
            {
                NextLetter = 'I';
            }
            else if (randno >= 22 & randno <= 28)
            {
                NextLetter = 'O';
            }
            else if (randno >= 29 & randno <= 35)
            {
                NextLetter = 'U';
            }
            else if (randno >= 36 & randno <= 40)
            {
                NextLetter = 'Y';
            }
            else if (randno >= 41 & randno <= 43)
            {
                //Question Block     
                if ((Skill < 2) && timervalue >= 25)
                {
                    NextLetter = '?';
                }
                else
                {
                    NextLetter = GetNextLetter();
                }
            }
            else if (randno >= 44 & randno <= 47)
            {
                NextLetter = 'S';
            }
            else if (randno >= 48 & randno <= 51)
            {
                NextLetter = 'T';
            }
            else if (randno >= 52 & randno <= 55)
            {
                NextLetter = 'R';
            }
            else if (randno >= 56 & randno <= 59)
            {
                NextLetter = 'N';
            }
            else if (randno >= 60 & randno <= 63)
            {
                NextLetter = 'D';
            }
            else if (randno >= 64 & randno <= 67)
            {
                NextLetter = 'M';
            }
            else if (randno >= 68 & randno <= 71)
            {
                NextLetter = 'L';
            }
            else if (randno >= 72 & randno <= 75)
            {
                NextLetter = 'G';
            }
            else if (randno >= 76 & randno <= 79)
            {
                NextLetter = 'H';
            }
            else if (randno >= 80 & randno <= 83)
            {
                NextLetter = 'F';
            }
            else if (randno >= 84 & randno <= 87)
            {
                NextLetter = 'C';
            }
            else if (randno >= 88 & randno <= 89)
            {
                NextLetter = 'B';
            }
            else if (randno >= 90 & randno <= 91)
            {
                NextLetter = 'P';
            }
            else if (randno >= 92 & randno <= 93)
            {
                NextLetter = 'J';
            }
            else if (randno == 94)
            {
                NextLetter = 'W';
            }
            else if (randno == 95)
            {
                NextLetter = 'V';
            }
            else if (randno == 96)
            {
                NextLetter = 'K';
            }
            else if (randno == 97)
            {
                NextLetter = 'Q';
            }
            else if (randno == 98)
            {
                NextLetter = 'X';
            }
            else if (randno == 99)
            {
                NextLetter = 'Z';
            }
            else if (randno >= 100 && randno <= 109)
            {
                // Slots 100 to 104 are bombs and 105 to 108 are ice. Each is drawn again when its
                // level condition fails, and at Skill 0 the ice slots are always drawn again.
                if (randno < 105)
                {
                    //Bomb Block
                    if ((Skill == 0 && curLevel >= 6) ||
                        (Skill == 1 && curLevel >= 6) ||
                        (Skill == 2 && curLevel >= 4) ||
                        (Skill == 3 && curLevel >= 4))
                    {
                        NextLetter = '$';
                    }
                    else
                    {
                        NextLetter = GetNextLetter();
                    }
                }
                else
                {
                    //Ice block
                    if ((Skill == 1 && curLevel >= 8) ||
                        (Skill == 2 && curLevel >= 7) ||
                        (Skill == 3 && curLevel >= 6))
                    {
                        NextLetter = '_';
                    }
                    else
                    {
                        NextLetter = GetNextLetter();
                    }
                }
            }

            // A code equal to the falling one, ignoring case, is drawn again, so the same code
            // never follows itself.
            if (char.ToUpper(NextLetter) == char.ToUpper(LastLetter))
            {
                NextLetter = GetNextLetter();
            }

            // this makes the letter randomly lowercase, though it doesn't always do this when it happens twice in a row
            if (Rnd.Next(1, 100) < 9)
            {
                NextLetter = Convert.ToChar(NextLetter.ToString().ToLower());
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetNextLetter");
            }

            return NextLetter;
        }

        /// <summary>
        /// Ends the game, and saves high score, if it's there
        /// </summary>
        /// <param name="skip">Skip the last game finished check</param>
        private void EndGame(bool skip)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "EndGame", skip.ToString());
            }

            // With skip false, the high-score EndGame runs first. This method then stops the
            // timer, deletes the save and closes; File.Delete does not throw when the file is
            // already gone.
            if (!skip)
            {
                EndGame();
            }
            tmrDropBlock.Enabled = false;
            GameOver = true;
            string FullPath = Path.Combine(Program.SavePath, "game.sav");
            File.Delete(FullPath);

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "EndGame", skip.ToString());
            }

            this.Visible = false;
            Close();
        }

        /// <summary>
        /// Stops the game, pops up a message allowing the user
        /// to name a highscore
        /// </summary>
        private void EndGame()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "EndGame");
            }

            // This stops the timer and any hard drop and sets GameOver before the close, so
            // Game_FormClosing does not write a new save.
            tmrDropBlock.Enabled = false;
            this.blockMoving = false;
            GameOver = true;
            string FullPath = Path.Combine(Program.SavePath, "game.sav");
            File.Delete(FullPath);
            DialogResult result;

            // A score that reaches Program.fileop.BottomScore asks for a name and saves it only on
            // OK. Lower scores just get a message.
            if (GameScore >= Program.fileop.BottomScore)
            {
                string name = "";
                result = Program.general.InputBox("You Scored " + GameScore.ToString() + "!", "Congratulations!!  Please enter your name:", ref name);
                if (result == DialogResult.OK)
                {
                    Program.fileop.SaveHighScores(name, GameScore, BestWord, BestWordScore, Skill);
                }
            }
            else
            {
                MessageBox.Show("You Scored " + GameScore.ToString() + "!", "Congratulations!!");
            }
            
            this.Visible = false;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "EndGame");
            }

            // The high score dialog is modal. The Close afterwards goes through Game_FormClosing
            // with GameOver set.
            HighScores Scores = new HighScores(Skill);
            Scores.ShowDialog();
            this.Close();
        }

        /// <summary>
        /// CheckBlocks should only run when both the master, and the block it
        /// hit are visible, since the master block has moved to touch
        /// it, this only happens upon movement
        /// </summary>
        private void checkblocks()
        {
            int PicTop = 0;
            int PicBottom = 0;
            int PicMasterBottom = 0;

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CheckBlocks");
            }

            // The scan looks only at cells in the master's column and acts on the one whose span
            // holds the master's bottom edge. It also puts timervalue back, which ends a Down fast
            // drop.
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    if (Letter[x, y].Left == picMasterBlock.Left)
                    {
                        PicTop = Letter[x, y].Top;
                        PicBottom = Letter[x, y].Top + Letter[x, y].Height;
                        PicMasterBottom = picMasterBlock.Top + picMasterBlock.Height;

                        if (PicMasterBottom >= PicTop & PicMasterBottom <= PicBottom)
                        {
                            this.tmrDropBlock.Interval = timervalue;

                            // A filled cell means the block lands in the row above it. In row 0
                            // there is no row above, so the game ends.
                            if (LetterArray[x, y] != ' ')
                            {
                                if (y == 0)
                                {
                                    // you can't place a block above
                                    // the pipe, if you do, then it's game over
                                    EndGame();
                                    return;
                                }

                                // The drip-hit sound plays when the block lands on row 3 while the
                                // column's bottom row is empty; otherwise the block-hit sound
                                // plays.
                                if (y == 3 & LetterArray[x, 9] == ' ')
                                {
                                    Program.audio.PlaySFX2(sndDripHit);
                                }
                                else
                                {
                                    Program.audio.PlaySFX2(sndBlockHit);
                                }

                                if (questionblock)
                                {
                                    // An unresolved question block gets a random letter.
                                    // Random.Next excludes 90, so the letter is 'A' to 'Y'.
                                    UpdateQuestionBlock(Convert.ToChar(Rnd.Next(65, 90)));
                                }

                                // The image, the grid code and the visibility are set before
                                // PushDownBlocks, which settles and scores with the new block in
                                // place.
                                MoveImageToBoard(x, y - 1, LastLetter);
                                LetterArray[x, y - 1] = LastLetter;
                                Letter[x, y - 1].Visible = true;
                                PushDownBlocks(true);

                                StartNewBlock();
                                // break leaves this column. ResetMaster has moved the master above
                                // the grid, so no later cell can match.
                                break;
                            }
                            else
                            {
                                //if the master block can drop below
                                //the 4th row, it should drop through.
                                if (y > 2)
                                {
                                    // An empty cell in row 3 or below takes the block at once,
                                    // dropping it into the liquid, where the settling pass floats
                                    // it up. In rows 0 to 2 the block keeps falling.
                                    Program.audio.PlaySFX2(sndDrip);
                                    
                                    if (questionblock)
                                    {
                                        UpdateQuestionBlock(Convert.ToChar(Rnd.Next(65, 90)));
                                    }

                                    MoveImageToBoard(x, y, LastLetter);
                                    LetterArray[x, y] = LastLetter;
                                    Letter[x, y].Visible = true;
                                    PushDownBlocks(true);

                                    StartNewBlock();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "CheckBlocks");
            }
        }

        /// <summary>
        /// This creates one of the dynamically modified colored highlights
        /// on the block, for obvious results.  The class should probably be
        /// extracted to a separate project.
        /// </summary>
        private Bitmap GetColorBlock()
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetColorBlock");
            }

            Color BrightestRed = Color.Black;
            Color BrightestGreen = Color.Black;
            Color BrightestBlue = Color.Black;
            Color DarkestRed = Color.Black;
            Color DarkestGreen = Color.Black;
            Color DarkestBlue = Color.Black;

            int red, green, blue;
            int maxR, maxG, maxB;
            int minR, minG, minB;
            
            int r = 0;
            int g = 0;
            int b = 0;
            // GetColorBlock clones GrayBlock and finds, for each channel, the pixel where that
            // channel is highest. It then shifts every pixel toward the level color, clamped by
            // the reference pixel, and the result is semi-transparent.
            Bitmap CBitmap = (Bitmap)GrayBlock.Clone();
            int Width = CBitmap.Width;
            int Height = CBitmap.Height;
            
            Color[,] ColorSet = new Color[Width, Height];
            
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    ColorSet[x, y] = CBitmap.GetPixel(x, y);
                    
                    // BrightestRed, BrightestGreen and BrightestBlue keep the pixel with the highest
                    // red, green and blue respectively.
                    if (ColorSet[x, y].R > BrightestRed.R)
                    {
                        BrightestRed = ColorSet[x, y];
                    }
                    if (ColorSet[x, y].G > BrightestGreen.G)
                    {
                        BrightestGreen = ColorSet[x, y];
                    }
                    if (ColorSet[x, y].B > BrightestBlue.B)
                    {
                        BrightestBlue = ColorSet[x, y];
                    }
                    if (ColorSet[x, y].R < DarkestRed.R)
                    {
                        DarkestRed = ColorSet[x, y];
                    }
                    if (ColorSet[x, y].G < DarkestRed.G)
                    {
                        DarkestGreen = ColorSet[x, y];
                    }
                    if (ColorSet[x, y].B < DarkestRed.B)
                    {
                        DarkestBlue = ColorSet[x, y];
                    }
                }
            }
            
            // Levels 1 to 10 each have a target color; any other level leaves it at (0, 0, 0).
            switch (this.curLevel)
            {
                case 1: r = 120; g = 32; b = 70; break;
                case 2: r = 0; g = 112; b = 217; break;
                case 3: r = 95; g = 58; b = 96; break;
                case 4: r = 145; g = 57; b = 69; break;
                case 5: r = 170; g = 132; b = 169; break;
                case 6: r = 80; g = 142; b = 80; break;
                case 7: r = 168; g = 104; b = 138; break;
                case 8: r = 70; g = 81; b = 143; break;
                case 9: r = 69; g = 206; b = 117; break;
                case 10: r = 195; g = 32; b = 70; break;
            }

            // shift toward the level color, bounded by the brightest
            // and darkest pixels of the dominant channel
            if (r >= g && r >= b)
            {
                // The shifts are measured against the reference pixel of the target's strongest
                // channel. For level 1, (120, 32, 70), red leads, so red and green are measured
                // against BrightestRed and blue against BrightestBlue. If both were (240, 240,
                // 240), the shifts would be -120, -208 and -170.
                red = r - BrightestRed.R;
                green = g - BrightestRed.G;
                blue = b - BrightestBlue.B;
                maxR = BrightestRed.R;
                maxG = BrightestRed.G;
                maxB = BrightestRed.B;
                minR = DarkestRed.R;
                minG = DarkestRed.G;
                minB = DarkestRed.B;
            }
            else if (g >= r && g >= b)
            {
                red = r - BrightestGreen.R;
                green = g - BrightestGreen.G;
                blue = b - BrightestGreen.B;
                maxR = BrightestGreen.R;
                maxG = BrightestGreen.G;
                maxB = BrightestGreen.B;
                minR = DarkestGreen.R;
                minG = DarkestGreen.G;
                minB = DarkestGreen.B;
            }
            else
            {
                red = r - BrightestBlue.R;
                green = g - BrightestBlue.G;
                blue = b - BrightestBlue.B;
                maxR = BrightestBlue.R;
                maxG = BrightestBlue.G;
                maxB = BrightestBlue.B;
                minR = DarkestBlue.R;
                minG = DarkestBlue.G;
                minB = DarkestBlue.B;
            }

            for (int y = 0; y < CBitmap.Height; y++)
            {
                for (int x = 0; x < CBitmap.Width; x++)
                {
                    int Aincr, Rincr, Gincr, Bincr;
                    // Each channel is the original plus the shift, capped at the reference maximum
                    // and raised to the minimum. With a shift of −120 and a reference red of 240,
                    // a red of 200 becomes 80 and a red of 250 becomes 130.
                    Rincr = ColorSet[x, y].R + red > maxR ? maxR : ColorSet[x, y].R + red;
                    if (Rincr < minR)
                    {
                        Rincr = minR;
                    }

                    Gincr = ColorSet[x, y].G + green > maxG ? maxG : ColorSet[x, y].G + green;
                    if (Gincr < minG)
                    {
                        Gincr = minG;
                    }

                    Bincr = ColorSet[x, y].B + blue > maxB ? maxB : ColorSet[x, y].B + blue;
                    if (Bincr < minB)
                    {
                        Bincr = minB;
                    }

                    // Alpha 200 of 255 lets the liquid behind the block show through.
                    Aincr = 200;

                    Color newcol = Color.FromArgb(Aincr, Rincr, Gincr, Bincr);
                    CBitmap.SetPixel(x, y, newcol);
                }
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "GetColorBlock");
            }

            return CBitmap;
        }

        /// <summary>
        /// hides the visual representation of the blocks,
        /// without actually changing their inner meaning
        /// </summary>
        private void hideblocks(bool pause)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "HideBlocks", "(" + pause.ToString() + ")");
            }

            if (Loading)
            {
                WelnoRix.Debug.Update("Game", "HideBlocks", "(" + pause.ToString() + ")");
                return;
            }

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    // Only filled cells change. The pause branch swaps in a plain block for the
                    // row, so the letters are hidden while LetterArray keeps them.
                    if (LetterArray[x, y] != ' ')
                    {
                        if (pause)
                        {
                            Letter[x, y].Image = GetBlock(4, y);
                        }
                        else
                        {
                            Letter[x, y].Image = updateblock(LetterArray[x, y], y);
                        }
                    }
                }
            }

            if (pause)
            {
                picMasterBlock.Image = GetBlock(4, 0);
                imgPreview.Image = GetBlock(4, 0);
            }
            else
            {
                // The master and preview are rebuilt from LastLetter and NextLetter on the gray
                // row-0 base.
                picMasterBlock.Image = updateblock(LastLetter, 0);
                imgPreview.Image = updateblock(NextLetter, 0);
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "HideBlocks", "(" + pause.ToString() + ")");
            }
        }

        /// <summary>
        /// Triggers the visual updates back to the block
        /// when the game is unpaused
        /// </summary>
        private Bitmap updateblock(char letter, int y)
        {
            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdateBlock", "(" + letter + "," + y.ToString() + ")");
            }

            Bitmap newBlock;
            // The codes map to images as in StartNewBlock: bomb, question mark, ice, green
            // wildcard or black letter, on the gray or tinted base for row y. The column passed is
            // 0 because only the row matters to GetLetterFromImage.
            if (letter == '$')
            {
                newBlock = GetBlock(1, y);
            }
            else if (letter == '?')
            {
                newBlock = GetBlock(5, y);
            }
            else if (letter == '_')
            {
                newBlock = GetBlock(4, y);
            }
            else if (char.IsLower(letter))
            {
                newBlock = GetLetterFromImage(0, y, letter, Brushes.Green);
            }
            else
            {
                newBlock = GetLetterFromImage(0, y, letter, Brushes.Black);
            }

            if (WelnoRix.Debug.Enabled)
            {
                WelnoRix.Debug.Update("Game", "UpdateBlock", "(" + letter + "," + y.ToString() + ")");
            }

            return newBlock; 
        }

        /// <summary>
        /// InitializeComponent wires this to the Activated event, and it does nothing.
        /// </summary>
        private void Game_Activated(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
