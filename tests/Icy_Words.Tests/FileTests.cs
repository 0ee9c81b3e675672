/*
 * Checks the files kept through Program.fileop, and the cached update that the main menu reads.
 * Table reads one skill's ten high-score rows and flattens each row into a single string, so a
 * whole table can be compared in one assertion. The tests pin down the made-up starting tables,
 * where a new score is inserted, the settings round trip, the refusal of a product key that does
 * not validate, and the version comparison that decides whether a cached update counts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// The files FileOperations keeps: high scores, settings and registration; and the cached update
    /// </summary>
    public class FileTests : GameTest
    {
        /// <summary>
        /// Fills four ten-slot arrays through LoadHighScores for one skill and joins each slot's
        /// user, score, word and word score with single spaces; an untouched Easy table gives ten
        /// rows of "AAA 105 SMILE 105".
        /// </summary>
        static string[] Table(int skill)
        {
            string[] users = new string[10], words = new string[10];
            int[] scores = new int[10], wordScores = new int[10];
            Program.fileop.LoadHighScores(ref users, ref scores, ref words, ref wordScores, skill);
            return Enumerable.Range(0, 10).Select(i => users[i] + " " + scores[i] + " " + words[i] + " " + wordScores[i]).ToArray();
        }

        [Fact]
        public void EachSkillStartsWithAMadeUpTableOfTenEqualRows()
        {
            // Only the score changes from skill to skill, and the word changes too on skill 3, so
            // each assertion also shows that the four skills keep separate tables.
            Assert.Equal(Enumerable.Repeat("AAA 105 SMILE 105", 10), Table(0));
            Assert.Equal(Enumerable.Repeat("AAA 158 SMILE 158", 10), Table(1));
            Assert.Equal(Enumerable.Repeat("AAA 210 SMILE 210", 10), Table(2));
            Assert.Equal(Enumerable.Repeat("AAA 585 JESTER 585", 10), Table(3));
        }

        [Fact]
        public void AScoreGoesInAboveTheFirstEqualOrLowerRowAndTheLastRowDropsOut()
        {
            // as at a game's end: the bottom score of the game's skill is read first
            Program.fileop.Difficulty = 0;
            Assert.Equal(105, Program.fileop.BottomScore);
            // Trace: Ann's 300 beats row 0's 105 and goes in first. Bob's 105 equals the AAA row
            // now at index 1, so Bob goes in above it. Cy's 50 is below every row and is not
            // entered, which leaves eight AAA rows after the two new ones.
            Program.fileop.SaveHighScores("Ann", 300, "CAT", 75, 0);
            Program.fileop.SaveHighScores("Bob", 105, "DOG", 75, 0);
            Program.fileop.SaveHighScores("Cy", 50, "AXE", 75, 0);

            string[] table = Table(0);
            Assert.Equal("Ann 300 CAT 75", table[0]);
            Assert.Equal("Bob 105 DOG 75", table[1]);
            Assert.Equal(Enumerable.Repeat("AAA 105 SMILE 105", 8), table.Skip(2));
            // Saving on skill 0 leaves the Normal table untouched.
            Assert.Equal(Enumerable.Repeat("AAA 158 SMILE 158", 10), Table(1));
        }

        [Fact]
        public void SettingsAreTheDefaultsUntilSavedAndThenReadBack()
        {
            // The values start at -1 so the assertion proves that LoadSettings overwrote all
            // three.
            int sfx = -1, music = -1, skill = -1;
            Program.fileop.LoadSettings(ref sfx, ref music, ref skill);
            Assert.Equal(new[] { 1, 100, 0 }, new[] { sfx, music, skill });

            Program.fileop.SaveSettings(0, 35, 2);
            Program.fileop.LoadSettings(ref sfx, ref music, ref skill);
            Assert.Equal(new[] { 0, 35, 2 }, new[] { sfx, music, skill });
        }

        [Fact]
        public void AKeyThatDoesNotValidateIsRefusedWithAMessageAndNotSaved()
        {
            Dialogs dialogs = new Dialogs(form => Dialogs.Press(form, "OK"));
            using (dialogs)
            {
                // The dialog scope presses OK on the refusal message, so the call can return false
                // without blocking on the modal box.
                Assert.False(Program.fileop.SaveRegistration("Jane Player", "jane@example.com", "ABCD-EFGH-IJKL"));
            }

            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Registration: The software could not be registered"));
            Assert.False(File.Exists(SaveFile("reg.dat")));
            // A null key for the same name and address does not validate either.
            Assert.False(Program.security.ValidateProductKey("Jane Player", "jane@example.com", null));

            // Setting the details directly with the same refused key still leaves the copy
            // unregistered.
            Program.fileop.setreginfo("Jane Player", "jane@example.com", "ABCD-EFGH-IJKL");
            Assert.False(Program.fileop.isRegistered);
        }

        [Fact]
        public void ACachedUpdateCountsOnlyWhenItIsNewerThanThisVersion()
        {
            MainMenu menu = new MainMenu();
            string cache = SaveFile("update.dat");

            File.WriteAllText(cache, Program.security.encrypt("0.5.0.0~Same~"));
            Assert.False((bool)Priv.Call(menu, "IsUpdateValid"));
            Assert.False(File.Exists(cache));

            File.WriteAllText(cache, Program.security.encrypt("0.4.10.0~Older~"));
            Assert.False((bool)Priv.Call(menu, "IsUpdateValid"));

            // Only a newer version validates, and the text between the first and second ~ ends up
            // in updatedetails.
            File.WriteAllText(cache, Program.security.encrypt("0.6.0.0~New words~"));
            Assert.True((bool)Priv.Call(menu, "IsUpdateValid"));
            Assert.Equal("New words", Priv.Get<string>(menu, "updatedetails"));
        }
    }
}
