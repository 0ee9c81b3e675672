/*
 * Tests of the word editor, which reach its private handlers and its length tables (ThreeLetter to
 * SixLetter, each with a Words column holding upper-case words) through Priv. Each test shows a
 * fresh editor over the shipped word list that GameTest loads. Add, remove and modify are first
 * called directly, then through the InputBox, the cancel warning and an import file chosen in the
 * Open dialog. Dialogs handlers answer every form the editor opens and record message boxes as
 * "caption: text", so the asserts can compare the exact report texts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Icy_Words.Tests
{
    /// <summary>
    /// The Word Editor's actions on the word tables and its import files
    /// </summary>
    public class WordEditorTests : GameTest
    {
        static WordEditor Editor()
        {
            // Show raises the form's Load, which the tests need before they read its tables and
            // list box.
            WordEditor editor = new WordEditor();
            editor.Show();
            return editor;
        }

        static bool Has(WordEditor editor, string table, string word)
        {
            DataTable words = Priv.Get<DataTable>(editor, table);
            // The comparison is exact and case-sensitive, so callers pass words in upper case as
            // the tables store them.
            return words.Rows.Cast<DataRow>().Any(row => (string)row["Words"] == word);
        }

        static bool Add(WordEditor editor, string word)
        {
            return (bool)Priv.Call(editor, "AddRecord", word, true);
        }

        static bool Remove(WordEditor editor, string word)
        {
            return (bool)Priv.Call(editor, "RemoveRecord", word);
        }

        static int Modify(WordEditor editor, string oldWord, string newWord)
        {
            // The returned code is only checked against the values the test expects: 1, 2 and 0
            // below.
            return (int)Priv.Call(editor, "ModifyRecord", oldWord, newWord, false);
        }

        [Fact]
        public void AddRemoveAndModifyRefuseDuplicatesAndCountThePendingChanges()
        {
            WordEditor editor = Editor();

            // CAT is already in the shipped list, so adding cat is refused.
            Assert.False(Add(editor, "cat"));
            Assert.True(Add(editor, "zqx"));
            // The new word is stored and selected in upper case.
            Assert.Equal("ZQX", Priv.Get<ListBox>(editor, "lstWords").Text);
            Assert.True(Remove(editor, "ZQX"));
            // A second removal fails because the word is already gone.
            Assert.False(Remove(editor, "ZQX"));

            Assert.Equal(1, Modify(editor, "CAT", "dog"));
            Assert.Equal(2, Modify(editor, "QQQQ", "ZQXW"));
            // The five-letter target moves the word out of FourLetter into FiveLetter, as the next
            // two asserts check.
            Assert.Equal(0, Modify(editor, "ZQXW", "ZQXWV"));
            Assert.True(Has(editor, "FiveLetter", "ZQXWV"));
            Assert.False(Has(editor, "FourLetter", "ZQXW"));
            // The successful add and remove plus the three modify calls make five pending changes,
            // while the refused add of cat adds none.
            Assert.Equal(5, Priv.Get<int>(editor, "ChangeCount"));
        }

        [Fact]
        public void AddAndModifyAskWithTheInputBoxAndCancelOffersToSaveThePendingChanges()
        {
            WordEditor editor = Editor();
            string[] typed = { null, "a1b2", "z9qx", "zqxa" };
            int next = 0;
            string prefilled = null;
            Dialogs dialogs = new Dialogs(form =>
            {
                // The pending-changes warning from Cancel is answered No, which is why the asserts
                // find the editor hidden and no wordlist.dat written.
                if (form.Text == "Warning!")
                    return Dialogs.Press(form, "No");
                // Message boxes such as Invalid Word are acknowledged with OK so the editor can go
                // on.
                if (form.Text != "Add Word" && form.Text != "Modify Word")
                    return Dialogs.Press(form, "OK");
                if (form.Text == "Modify Word")
                    prefilled = Dialogs.All(form).OfType<TextBox>().Single().Text;
                // Input boxes take the typed entries in order: three adds (cancel, a1b2, z9qx) and
                // then the modify (zqxa).
                string text = typed[next++];
                // a1b2 and z9qx contain digits, and the asserts expect an Invalid Word message and
                // ZQX stored in ThreeLetter.
                return text == null ? Dialogs.Press(form, "Cancel") : Dialogs.Type(form, text);
            });
            using (dialogs)
            {
                for (int i = 0; i < 3; i++)
                    Priv.Call(editor, "cmdAdd_Click", editor, EventArgs.Empty);
                // The list box is switched to the first length tab and CAT is selected, so the
                // double-click opens Modify Word with CAT filled in.
                Priv.Get<TabControl>(editor, "tabLetters").SelectedIndex = 0;
                Priv.Get<ListBox>(editor, "lstWords").Text = "CAT";
                Priv.Call(editor, "lstWords_DoubleClick", editor, EventArgs.Empty);
                Assert.Equal(3, Priv.Get<int>(editor, "ChangeCount"));
                Priv.Call(editor, "cmdCancel_Click", editor, EventArgs.Empty);
            }

            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Invalid Word: Please enter a word between 3 and 6 letters long."));
            Assert.True(Has(editor, "ThreeLetter", "ZQX"));
            Assert.Equal("CAT", prefilled);
            Assert.False(Has(editor, "ThreeLetter", "CAT"));
            Assert.True(Has(editor, "FourLetter", "ZQXA"));
            Assert.Contains(dialogs.Seen, seen => seen.StartsWith("Warning!: There are 3 pending changes that have not been saved."));
            Assert.False(editor.Visible);
            Assert.False(File.Exists(SaveFile("wordlist.dat")));
        }

        /// <summary>
        /// Imports a file through the Import button, choosing it in the file dialog
        /// </summary>
        static Dialogs Import(WordEditor editor, params string[] lines)
        {
            string file = SaveFile("import.txt");
            File.WriteAllLines(file, lines);
            Dialogs dialogs = new Dialogs(form =>
            {
                // Forms other than the Open dialog are the import's message boxes, and each is
                // acknowledged with OK.
                if (form.Text != "Open")
                    return Dialogs.Press(form, "OK");
                // The exact type check and DropDown style pick the dialog's plain file-name box,
                // which gets the full path of the written file.
                Dialogs.All(form).OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                return Dialogs.Press(form, "Open");
            });
            using (dialogs)
            {
                Priv.Call(editor, "cmdImport_Click", editor, EventArgs.Empty);
            }
            return dialogs;
        }

        [Fact]
        public void ImportAppliesEachActionAndReportsTheLinesItCouldNotUse()
        {
            WordEditor editor = Editor();

            Dialogs dialogs = Import(editor, "[IMPORT]", "1.0.0", "[ADD]", "zqx", "ab", "[REMOVE]", "CAT", "[MODIFY]", "DOG,ZQXW", "nocomma", "[BOGUS]");

            Assert.True(Has(editor, "ThreeLetter", "ZQX"));
            Assert.False(Has(editor, "ThreeLetter", "CAT"));
            Assert.False(Has(editor, "ThreeLetter", "DOG"));
            Assert.True(Has(editor, "FourLetter", "ZQXW"));
            // Seen keeps the order the boxes appeared in, so the issues report must come before
            // the summary.
            Assert.Equal(new[]
            {
                "Import Issues: [Line #5] The word length must be between 3 and 6 letters.\r\n"
                    + "[Line #10] The import file has detected an invalid modify line 'nocomma'.\r\n"
                    + "[Line #11] Unknown line '[BOGUS]' detected in import file.\r\n",
                "Import Complete: 1 Word(s) Added\r\n1 Word(s) Modifieid\r\n1 Word(s) Deleted\r\n2 Word(s) Skipped"
            }, dialogs.Seen);
        }

        [Fact]
        public void ImportWithoutAVersionStopsAndRemoveStarEmptiesTheList()
        {
            WordEditor editor = Editor();

            // Without the [IMPORT] header and version line, the file is rejected before any action
            // runs, so ZQX is not added.
            Dialogs dialogs = Import(editor, "[ADD]", "zqx", "zqj");
            Assert.Contains("Import Issues: The import file is in a format that is not recognized.\r\n", dialogs.Seen);
            Assert.False(Has(editor, "ThreeLetter", "ZQX"));

            // The words in all four tables are summed before the import, because removing "*" must
            // report that total as deleted.
            int words = new[] { "ThreeLetter", "FourLetter", "FiveLetter", "SixLetter" }.Sum(table => Priv.Get<DataTable>(editor, table).Rows.Count);
            dialogs = Import(editor, "[IMPORT]", "1.0.0", "[REMOVE]", "*");
            Assert.Contains("Import Complete: 0 Word(s) Added\r\n0 Word(s) Modifieid\r\n" + words + " Word(s) Deleted\r\n0 Word(s) Skipped", dialogs.Seen);
            Assert.Equal(0, Priv.Get<DataTable>(editor, "SixLetter").Rows.Count);

            // the length tabs of the empty list
            Priv.Get<TabControl>(editor, "tabLetterCount").SelectedIndex = 1;
            // The list box holds nothing for the second length tab either once the list is empty.
            Assert.Empty(Priv.Get<ListBox>(editor, "lstWords").Items);
        }
    }
}
