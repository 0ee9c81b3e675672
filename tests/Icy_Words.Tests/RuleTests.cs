/*
 * Pins down the game's rules by calling the Game form's private methods on a game from
 * NewGame(skill), with cells written through Put and read through At. Points wraps GetPoints.
 * Across and Down write a word one cell at a time, and Found lists the non-blank words in the
 * first column of WordsFound. The later tests save a game with SaveGame and rebuild it through
 * Resume, which sets Program.ContinueGame before creating a new Game. The rules covered are
 * scoring, the word scan, settling and bombs, the letter draw, question blocks and saved games.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// The game's rules: scoring, the word scan, settling and bombs, the letter draw, saved games
    /// </summary>
    public class RuleTests : GameTest
    {
        static int Points(Game game, string word)
        {
            return (int)Priv.Call(game, "GetPoints", word);
        }

        static void Across(Game game, int x, int y, string word)
        {
            for (int i = 0; i < word.Length; i++)
                Put(game, x + i, y, word[i]);
        }

        static void Down(Game game, int x, int y, string word)
        {
            for (int i = 0; i < word.Length; i++)
                Put(game, x, y + i, word[i]);
        }

        static string[] Found(Game game)
        {
            string[,] words = Priv.Get<string[,]>(game, "WordsFound");
            // Unused slots of WordsFound hold a single space, which is why they are filtered out.
            return Enumerable.Range(0, 10).Select(i => words[i, 0]).Where(word => word != " ").ToArray();
        }

        [Fact]
        public void PointsAddTheLetterValuesTheSkillBonusAndTheGreenLetterMultiplier()
        {
            Game game = NewGame(0);
            Assert.Equal(75, Points(game, "CAT"));
            // A lower-case letter marks a green letter. Each one adds a multiplier: 75 × 2 = 150
            // with one, 75 × 3 = 225 with two.
            Assert.Equal(150, Points(game, "cAT"));
            Assert.Equal(225, Points(game, "caT"));
            Assert.Equal(655, Points(game, "JQZKDG"));
            // Symbols score nothing at all.
            Assert.Equal(0, Points(game, "_$#"));

            // each letter gains the bonus rounded up: C 45 + 23, A and T 15 + 8
            Priv.Set(game, "Skill", 1);
            Assert.Equal(114, Points(game, "CAT"));
            Priv.Set(game, "Skill", 3);
            // On skill 3 each letter is worth three times its Easy value: 45 × 3 + 2 × 15 × 3 =
            // 225.
            Assert.Equal(225, Points(game, "CAT"));
        }

        [Fact]
        public void TheScanScoresWordsAcrossAndDownAndClearsThem()
        {
            Game game = NewGame(0);
            Across(game, 0, 3, "DOG");
            // DOG lies across row 3 from column 0 and CAT runs down column 8 from row 3, so one
            // scan must find words in both directions.
            Down(game, 8, 3, "CAT");

            Priv.Call(game, "CheckForWords");

            // Sorting by first letter, descending, makes the order of the scan irrelevant. The
            // score of 150 is both words at 75 each.
            Assert.Equal(new[] { "DOG", "CAT" }, Found(game).OrderByDescending(word => word[0]).ToArray());
            Assert.Equal(150, Priv.Get<int>(game, "GameScore"));
            Assert.Equal(2, Priv.Get<int>(game, "LevelWordCount"));
            Assert.Equal(' ', At(game, 0, 3));
            Assert.Equal(' ', At(game, 8, 5));
        }

        [Fact]
        public void HardSkipsThreeLetterWordsAndInsaneFourLetterWords()
        {
            Game hard = NewGame(2);
            Across(hard, 0, 3, "DOG");
            Across(hard, 0, 4, "LAKE");
            Priv.Call(hard, "CheckForWords");
            Assert.Equal(new[] { "LAKE" }, Found(hard));
            // D is still on the board, showing that a skipped word is left in place rather than
            // cleared.
            Assert.Equal('D', At(hard, 0, 3));

            Game insane = NewGame(3);
            Across(insane, 0, 3, "LAKE");
            Across(insane, 0, 4, "HOUSE");
            Priv.Call(insane, "CheckForWords");
            Assert.Equal(new[] { "HOUSE" }, Found(insane));
            Assert.Equal('L', At(insane, 0, 3));
        }

        [Fact]
        public void TheBonusWordAddsAThousandAndANewBonusWordIsDrawn()
        {
            Game game = NewGame(0);
            Priv.Set(game, "BonusWord", "HOUSE");
            Across(game, 2, 3, "HOUSE");

            Priv.Call(game, "CheckForWords");

            // HOUSE and the words inside it score as well
            Assert.Contains("HOUSE", Found(game));
            // The expected score is recomputed from every word found, since the scan also scores
            // shorter words inside HOUSE.
            Assert.Equal(1000 + Found(game).Sum(word => Points(game, word)), Priv.Get<int>(game, "GameScore"));
            Assert.Contains(Priv.Get<string>(game, "BonusWord"), Program.FiveLetter);
        }

        [Fact]
        public void BlocksAboveTheDrinkFallAndBlocksInItRiseToItsTopUntilAColumnSinks()
        {
            Game game = NewGame(0);
            Put(game, 0, 0, 'Q');
            Put(game, 1, 9, 'X');
            Down(game, 2, 2, "ZJ");

            // Rows 0 to 2 lie above the drink and rows 3 onward are in it. Q falls from row 0 and
            // X rises from row 9, and both stop at row 3.
            Priv.Call(game, "PushDownBlocks", true);

            Assert.Equal('Q', At(game, 0, 3));
            Assert.Equal('X', At(game, 1, 3));
            Assert.Equal(' ', At(game, 1, 9));
            // a block left above the drink pushes its column down one row
            Assert.Equal(' ', At(game, 2, 2));
            Assert.Equal('Z', At(game, 2, 3));
            Assert.Equal('J', At(game, 2, 4));
        }

        [Fact]
        public void ClickingABombClearsItsNeighboursAndSetsOffBombsAmongThem()
        {
            Game game = NewGame(0);
            PictureBox[,] cells = Priv.Get<PictureBox[,]>(game, "Letter");
            Across(game, 2, 3, "Q$ ");
            Put(game, 5, 4, '$');
            Put(game, 6, 5, 'X');
            Put(game, 8, 3, 'Z');

            // Clicking a letter that is not a bomb changes nothing.
            Priv.Call(game, "Letter_Click", cells[8, 3], EventArgs.Empty);
            Assert.Equal('Z', At(game, 8, 3));

            // The bomb at (3,3) clears Q beside it and sets off the bomb at (5,4), which clears X
            // at (6,5). Z at (8,3) is out of reach and stays.
            Priv.Call(game, "Letter_Click", cells[3, 3], EventArgs.Empty);

            Assert.Equal(' ', At(game, 2, 3));
            Assert.Equal(' ', At(game, 5, 4));
            Assert.Equal(' ', At(game, 6, 5));
            Assert.Equal('Z', At(game, 8, 3));
            Assert.False(cells[2, 3].Visible);
        }

        [Fact]
        public void TheLetterDrawKeepsItsRules()
        {
            Game game = NewGame(0);
            // Each draw sets LastLetter first, so the vowel rule is tested against a chosen
            // previous letter.
            Func<char, char> draw = last =>
            {
                Priv.Set(game, "LastLetter", last);
                return (char)Priv.Call(game, "GetNextLetter");
            };

            // level 1 on Easy: no vowel after a vowel, never the same letter twice, ? blocks but no bombs or ice
            string afterA = new string(Enumerable.Range(0, 300).Select(i => draw('A')).ToArray());
            Assert.DoesNotContain(afterA.ToUpper(), c => "AEIOUY".Contains(c));
            Assert.Contains('?', afterA);
            Assert.DoesNotContain(afterA, c => c == '$' || c == '_');

            // a long run of consonants forces a vowel
            Priv.Set(game, "vowelcount", 10);
            Assert.Contains(char.ToUpper(draw('T')), "AEIOUY");

            // bombs from level 6 on Easy, no ? blocks on Hard
            Priv.Set(game, "curLevel", 6);
            // Drawing after A keeps vowels out, so the bomb check only depends on level 6 allowing
            // $.
            Assert.Contains('$', Enumerable.Range(0, 300).Select(i => draw('A')));
            Priv.Set(game, "Skill", 2);
            Priv.Set(game, "curLevel", 1);
            Assert.DoesNotContain('?', Enumerable.Range(0, 300).Select(i => draw('A')));
        }

        [Fact]
        public void AQuestionBlockTakesTheLetterTyped()
        {
            Game game = NewGame(0);
            // LastLetter holds the ? block and questionblock says one is waiting for a letter.
            Priv.Set(game, "LastLetter", '?');
            Priv.Set(game, "questionblock", true);

            Priv.Call(game, "Game_KeyPress", game, new KeyPressEventArgs('r'));

            // The typed letter replaces the ? in upper case, and the waiting flag is cleared.
            Assert.Equal('R', Priv.Get<char>(game, "LastLetter"));
            Assert.False(Priv.Get<bool>(game, "questionblock"));
        }

        /// <summary>
        /// Names of the game's private fields that SaveGame is expected to keep; Fields reads each
        /// one by reflection.
        /// </summary>
        static readonly string[] SavedFields = { "curLevel", "GameScore", "BonusWord", "BestWord", "BestWordScore", "LastLetter", "NextLetter", "WordCount", "LevelWordCount", "Skill" };

        /// <summary>
        /// Joins the saved fields, the found words, the board in row-major order and the master
        /// block's location, so a whole game compares as one string.
        /// </summary>
        static string Fields(Game game)
        {
            PictureBox master = Priv.Get<PictureBox>(game, "picMasterBlock");
            return string.Join("|", SavedFields.Select(name => Priv.Get<object>(game, name)))
                + "|" + string.Join(",", Priv.Get<string[,]>(game, "WordsFound").Cast<string>())
                + "|" + new string(Priv.Get<char[,]>(game, "LetterArray").Cast<char>().ToArray())
                + "|" + master.Location;
        }

        static Game Resume()
        {
            Program.ContinueGame = true;
            Game game = new Game();
            game.Show();
            // Stops the drop timer at once so the block does not move between loading and reading
            // the fields.
            Priv.Get<Timer>(game, "tmrDropBlock").Enabled = false;
            return game;
        }

        [Fact]
        public void ASavedGameComesBackFieldByField()
        {
            Game game = NewGame(1);
            Priv.Set(game, "GameScore", 4321);
            Priv.Set(game, "BonusWord", "ZEBRA");
            Priv.Set(game, "BestWord", "hOUSE");
            Priv.Set(game, "BestWordScore", 240);
            Priv.Set(game, "LastLetter", 'q');
            Priv.Set(game, "NextLetter", '$');
            Priv.Set(game, "WordCount", 7);
            Priv.Set(game, "LevelWordCount", 5);
            Priv.Get<string[,]>(game, "WordsFound")[0, 0] = "hOUSE";
            Priv.Get<string[,]>(game, "WordsFound")[0, 1] = "240";
            // Writes a green q, an ordinary X, a _ and a bomb $ across row 3, so the save must
            // keep case and special blocks.
            Across(game, 0, 3, "qX_$");
            Priv.Get<PictureBox>(game, "picMasterBlock").Location = new System.Drawing.Point(113, 150);
            string saved = Fields(game);
            Priv.Call(game, "SaveGame");

            Game resumed = Resume();
            Assert.Equal(saved, Fields(resumed));

            // the green wildcard is drawn green again
            System.Drawing.Bitmap cell = (System.Drawing.Bitmap)Priv.Get<PictureBox[,]>(resumed, "Letter")[0, 3].Image;
            // The resumed cell is compared pixel by pixel with a green q drawn by
            // GetLetterFromImage for the same cell.
            System.Drawing.Bitmap green = (System.Drawing.Bitmap)Priv.Call(resumed, "GetLetterFromImage", 0, 3, 'q', System.Drawing.Brushes.Green);
            Assert.True(Enumerable.Range(0, cell.Width * cell.Height).All(i => cell.GetPixel(i % cell.Width, i / cell.Width) == green.GetPixel(i % cell.Width, i / cell.Width)));
        }

        [Fact]
        public void AnUnregisteredCopyResumesASavedLaterLevelAsANewGame()
        {
            Game game = NewGame(0);
            // Level 3 lies beyond the shareware version, so the unregistered copy must not resume
            // it.
            Priv.Set(game, "curLevel", 3);
            Priv.Set(game, "GameScore", 4321);
            Priv.Call(game, "SaveGame");

            Game resumed = Resume();

            // The resumed game starts at level 1 with a score of 0 instead of the saved level 3
            // and 4321.
            Assert.Equal(1, Priv.Get<int>(resumed, "curLevel"));
            Assert.Equal(0, Priv.Get<int>(resumed, "GameScore"));
        }
    }
}
