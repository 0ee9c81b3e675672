/*
 * Plays whole games from the main menu. StartMenu builds the menu, Play picks a menu choice and
 * runs the given action against the Game form, and an optional second delegate answers each form
 * that opens. Values are copied out of the game into locals inside the action and asserted only
 * after Play returns. Cells are addressed as (column, row) through Put, Drop and At. Row 3 is
 * where these tests place words, and the loops here use nine columns and ten rows.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// Jobs 2 to 7: a game played from the main menu
    /// </summary>
    public class GameJobTests : GameTest
    {
        [Fact]
        public void NewGameDropsBlocksAndScoresAWordMadeWithTheKeys()
        {
            MainMenu menu = StartMenu();
            int fallen = 0, fastDrop = 0, score = 0, levelBar = 0;
            string listed = null;
            string row = null;

            Play(menu, "New Game", game =>
            {
                PictureBox master = Priv.Get<PictureBox>(game, "picMasterBlock");
                int top = master.Top;
                // About 1.2 seconds of message pumping lets the drop timer move the master block
                // down, so fallen must be positive.
                Pump(1200);
                fallen = master.Top - top;
                // Down speeds the drop: the assertions expect the drop timer's interval to be 1
                // afterwards.
                Key(game, Keys.Down);
                fastDrop = Priv.Get<Timer>(game, "tmrDropBlock").Interval;

                Put(game, 0, 3, 'C');
                Put(game, 1, 3, 'A');
                // C and A already sit in columns 0 and 1 of row 3, so dropping T into column 2
                // completes CAT across that row. It scores 75, counts one word on the level bar
                // and clears all nine cells of the row.
                Drop(game, 'T', 2);

                score = Priv.Get<int>(game, "GameScore");
                listed = Priv.Get<string[,]>(game, "WordsFound")[0, 0];
                levelBar = Priv.Get<ProgressBar>(game, "pbLevel").Value;
                row = new string(Enumerable.Range(0, 9).Select(x => At(game, x, 3)).ToArray());
            });

            Assert.True(fallen > 0);
            Assert.Equal(1, fastDrop);
            Assert.Equal("CAT", listed);
            Assert.Equal(75, score);
            Assert.Equal(1, levelBar);
            Assert.Equal(new string(' ', 9), row);
        }

        [Fact]
        public void PauseHidesTheLettersAndPausesTheMusicUntilPressedAgain()
        {
            MainMenu menu = StartMenu();
            bool musicBefore = false, musicPaused = true, musicAfter = false, runningPaused = true, dropPaused = false;
            int droppedTo = 0;
            string labelPaused = null;
            System.Drawing.Image letterImage = null, pausedImage = null;
            System.Drawing.Color iceBefore = System.Drawing.Color.Empty, iceAfter = System.Drawing.Color.Empty;

            Play(menu, "New Game", game =>
            {
                // A known letter is placed on row 9 so its image can be compared before, during
                // and after the pause; pixel (1,1) samples the ice behind the letter.
                Put(game, 4, 9, 'Q');
                PictureBox cell = Priv.Get<PictureBox[,]>(game, "Letter")[4, 9];
                letterImage = cell.Image;
                iceBefore = ((System.Drawing.Bitmap)cell.Image).GetPixel(1, 1);
                musicBefore = Program.audio.isMusicPlaying();

                // The first Pause stops the drop timer, shows "Paused", swaps the cell's image so
                // the letter is hidden, and stops the music. The second Pause must restore all of
                // these.
                Key(game, Keys.Pause);
                runningPaused = Priv.Get<Timer>(game, "tmrDropBlock").Enabled;
                labelPaused = Priv.Get<Label>(game, "lblCurLevel").Text;
                pausedImage = cell.Image;
                musicPaused = Program.audio.isMusicPlaying();

                Key(game, Keys.Pause);
                musicAfter = Program.audio.isMusicPlaying() && Priv.Get<Timer>(game, "tmrDropBlock").Enabled;
                iceAfter = ((System.Drawing.Bitmap)cell.Image).GetPixel(1, 1);

                // Pause pressed while Space drops the block; a drop that runs on past the glass is
                // ended by the watchdog
                PictureBox master = Priv.Get<PictureBox>(game, "picMasterBlock");
                // BeginInvoke queues the Pause key so that it is handled while the Space drop
                // below is still running inside Key. The watchdog checks every 100 ms and clears
                // blockMoving only if the block has run past 1000 pixels.
                game.BeginInvoke(new MethodInvoker(() => Key(game, Keys.Pause)));
                using (Timer watchdog = new Timer { Interval = 100, Enabled = true })
                {
                    watchdog.Tick += (sender, e) => { if (master.Top > 1000) Priv.Set(game, "blockMoving", false); };
                    Key(game, Keys.Space);
                }
                droppedTo = master.Top;
                dropPaused = !Priv.Get<Timer>(game, "tmrDropBlock").Enabled;
                // Releases the pause before the action ends.
                Key(game, Keys.Pause);
            });

            Assert.True(musicBefore);
            Assert.False(runningPaused);
            Assert.Equal("Paused", labelPaused);
            Assert.NotSame(letterImage, pausedImage);
            Assert.False(musicPaused);
            Assert.True(musicAfter);
            // the letter comes back on the ice of its row in the drink
            Assert.Equal(iceBefore, iceAfter);
            // the drop stops where the pause found it
            Assert.True(dropPaused);
            // A Top between -64 and 660 shows the block stopped inside the glass rather than
            // running past it.
            Assert.InRange(droppedTo, -64, 660);
        }

        [Fact]
        public void EscapeSavesTheGameAndReturnsToTheMenuWithResumeEnabled()
        {
            MainMenu menu = StartMenu();
            Assert.False(Choice(menu, "Resume Game").Enabled);

            // The empty action leaves the game at once; the assertions show that leaving writes
            // game.sav, hides the game, and brings the menu back with Resume Game enabled.
            Play(menu, "New Game", game => { });

            Assert.True(File.Exists(SaveFile("game.sav")));
            Assert.False(menu.game.Visible);
            Assert.True(menu.Visible);
            Assert.True(menu.Enabled);
            Assert.True(Choice(menu, "Resume Game").Enabled);
        }

        [Fact]
        public void ResumeGameBringsBackTheSavedGame()
        {
            MainMenu menu = StartMenu();
            string saved = null;
            // The game is started on Normal (skill 1) and saved with CAT scored and a Q left on
            // the board.
            Settings(1, 100, 1);
            Play(menu, "New Game", game =>
            {
                Put(game, 0, 3, 'C');
                Put(game, 1, 3, 'A');
                Drop(game, 'T', 2);
                Put(game, 5, 3, 'Q');
                saved = Snapshot(game);
            });

            // the game was saved on Normal and the setting is Easy again
            Settings(1, 100, 0);
            string resumed = null;
            int quota = 0, speed = 0;
            // Because the setting is Easy again when the game resumes, the Normal quota and speed
            // below can only have come from the save.
            Play(menu, "Resume Game", game =>
            {
                resumed = Snapshot(game);
                quota = Priv.Get<ProgressBar>(game, "pbLevel").Maximum;
                speed = Priv.Get<int>(game, "timervalue");
            });

            Assert.Contains("CAT", saved);
            Assert.Equal(saved, resumed);
            // level 1 on Normal
            Assert.Equal(20, quota);
            Assert.Equal(480, speed);
        }

        /// <summary>
        /// Flattens the board, level, score, found words, last and next letters and bonus word into
        /// one string so a saved and a resumed game compare in a single Assert.Equal. Cast
        /// enumerates the two-dimensional arrays in row-major order, so the cell order is fixed.
        /// </summary>
        static string Snapshot(Game game)
        {
            return string.Join("|", Priv.Get<char[,]>(game, "LetterArray").Cast<char>())
                + "|" + Priv.Get<int>(game, "curLevel") + "|" + Priv.Get<int>(game, "GameScore")
                + "|" + string.Join(",", Priv.Get<string[,]>(game, "WordsFound").Cast<string>())
                + "|" + Priv.Get<char>(game, "LastLetter") + Priv.Get<char>(game, "NextLetter")
                + "|" + Priv.Get<string>(game, "BonusWord");
        }

        [Fact]
        public void ABlockLandingInTheTopRowEndsTheGameAndEntersTheHighScore()
        {
            MainMenu menu = StartMenu();
            int shownSkill = -1;
            bool gameOver = false;

            Play(menu, "New Game", game =>
            {
                // The score of 5000 is set high enough to top the made-up Easy table, whose rows
                // all hold 105.
                Priv.Set(game, "GameScore", 5000);
                // Fills column 4 from row 0 to row 9, so a block reaches the top row and the game
                // ends.
                for (int y = 0; y < 10; y++)
                    Put(game, 4, y, "QXZJV"[y % 5]);
                WaitFor(() => !game.Visible);
                gameOver = Priv.Get<bool>(game, "GameOver");
            }, form =>
            {
                // The high-score window records which skill's table it opened on and is closed.
                // Every other form is the name prompt, which gets "Tester".
                if (form is HighScores)
                {
                    shownSkill = Priv.Get<int>(form, "Skill");
                    return Dialogs.Press(form, "Close");
                }
                return Dialogs.Type(form, "Tester");
            });

            Assert.True(gameOver);
            Assert.Equal(0, shownSkill);
            // Game over removes the saved game, so Resume Game would have nothing to load.
            Assert.False(File.Exists(SaveFile("game.sav")));
            string[] users = new string[10], words = new string[10];
            int[] scores = new int[10], wordScores = new int[10];
            Program.fileop.LoadHighScores(ref users, ref scores, ref words, ref wordScores, 0);
            Assert.Equal("Tester", users[0]);
            Assert.Equal(5000, scores[0]);
        }

        [Fact]
        public void MeetingTheQuotaScoresTheLeftoverLettersAndEndsTheUnregisteredGame()
        {
            MainMenu menu = StartMenu();
            int score = 0;

            Dialogs dialogs = Play(menu, "New Game", game =>
            {
                // Sets the level's word count to one below levels[0,0], so the single word CAT
                // completes the quota.
                Priv.Set(game, "LevelWordCount", Priv.Get<int[,]>(game, "levels")[0, 0] - 1);
                Put(game, 0, 3, 'C');
                Put(game, 1, 3, 'A');
                // Z is placed apart from the word so it is still on the board when the level ends
                // and is scored as a leftover.
                Put(game, 8, 3, 'Z');
                Drop(game, 'T', 2);
                WaitFor(() => !game.Visible);
                score = Priv.Get<int>(game, "GameScore");
            }, form =>
            {
                if (form is HighScores)
                    return Dialogs.Press(form, "Close");
                // The shareware message is answered with OK, and the name prompt for the high
                // score with "Tester".
                if (Dialogs.IsMessage(form, "Shareware Version"))
                    return Dialogs.Press(form, "OK");
                return Dialogs.Type(form, "Tester");
            });

            // CAT scores 75 and the leftover Z half of its 200
            Assert.Equal(175, score);
            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Shareware Version: You have reached the end of the shareware version"));
            // The level stays at 1 because the unregistered game ends instead of moving on.
            Assert.Equal(1, Priv.Get<int>(menu.game, "curLevel"));
            Assert.False(File.Exists(SaveFile("game.sav")));
        }
    }
}
