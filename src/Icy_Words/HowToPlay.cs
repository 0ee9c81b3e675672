/*
 * Shows the rules in a read-only, vertically scrolling text box in a fixed tool window that the
 * Close button or Escape dismisses. The constructor traces itself when debugging is on, builds the
 * controls, sets the icon and only then fills the box from Rules, because txtRules is null until
 * InitializeComponent has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    /// <summary>
    /// The rules of the game
    /// </summary>
    public class HowToPlay : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtRules;
        private System.Windows.Forms.Button cmdClose;

        public HowToPlay()
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HowToPlay", "HowToPlay", "", true);

            InitializeComponent();

            // Graphic.GetIcon loads icon.ico from the Graphics folder under ResourcePath on every
            // call, so a missing file throws here and the form never opens.
            this.Icon = Program.graphic.GetIcon("icon.ico");
            txtRules.Text = Rules;
        }

        /// <summary>
        /// Only the constructor reads this private constant, so the scores, word lengths and level
        /// targets in it drive nothing in the game and have to be kept in step by hand. Breaks are
        /// \r\n because a multiline TextBox starts a new line only on CR LF.
        /// </summary>
        private const string Rules =
            "Ice blocks with letters drop one at a time into the glass. Left and Right move the falling block, "
            + "Down makes it fall faster and Space drops it at once.\r\n\r\n"
            + "WORDS\r\n"
            + "Make words that read across from left to right or down from top to bottom. Easy and Normal take words "
            + "of 3 to 6 letters, Hard 4 to 6 and Insane 5 to 6. A word from the word list scores, is listed on the "
            + "right and its blocks melt away.\r\n"
            + "Letters score 15 (A E I L N O R S T U), 30 (D G), 45 (B C M P), 60 (F H V W Y), 75 (K), 120 (J X) or "
            + "200 (Q Z). Normal adds half again, Hard doubles and Insane triples every letter.\r\n"
            + "A green letter doubles the score of its word, two green letters triple it.\r\n"
            + "The bonus word is shown under the next block: spell it for 1000 extra points and a new bonus word.\r\n\r\n"
            + "SPECIAL BLOCKS\r\n"
            + "? block (Easy and Normal): type a letter while it falls to choose it, or it takes a random letter when it lands.\r\n"
            + "$ bomb block: click it to blow up the blocks around it. Bombs in the blast go off too. Bombs come from "
            + "level 6 on Easy and Normal and from level 4 on Hard and Insane.\r\n"
            + "Plain ice blocks hold no letter and come in the late levels. Normal and Hard add ice walls from level 6.\r\n\r\n"
            + "LEVELS\r\n"
            + "Each level needs a number of words, shown by the bar under the level:\r\n"
            + "Easy 16, 16, 16, 14, 14, 14, 12, 12, 12\r\n"
            + "Normal 20, 20, 20, 18, 18, 18, 16, 16, 16\r\n"
            + "Hard 14, 14, 14, 12, 12, 12, 10, 10, 10\r\n"
            + "Insane 9, 9, 9, 7, 7, 7, 5, 5, 5\r\n"
            + "At the end of a level the letters left in the glass score half their value and the next, faster "
            + "level starts. Level 10 is the bonus level: it has no end and gets faster with every word. Insane "
            + "shows no next block.\r\n\r\n"
            + "The game is over when a block lands in the top row.\r\n\r\n"
            + "Pause pauses the game and hides the letters. Escape leaves the game and saves it for Resume Game.\r\n\r\n"
            + "The shareware version ends at level 2. Register under Options to play every level and to choose the difficulty.";

        private void InitializeComponent()
        {
            this.txtRules = new System.Windows.Forms.TextBox();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtRules
            // 
            this.txtRules.BackColor = System.Drawing.Color.AliceBlue;
            this.txtRules.Font = new System.Drawing.Font("Georgia", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRules.Location = new System.Drawing.Point(10, 10);
            this.txtRules.Multiline = true;
            this.txtRules.ReadOnly = true;
            this.txtRules.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRules.Size = new System.Drawing.Size(500, 380);
            this.txtRules.TabStop = false;
            // 
            // cmdClose
            // 
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(222, 400);
            this.cmdClose.Size = new System.Drawing.Size(75, 25);
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // HowToPlay
            // 
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(520, 435);
            this.Controls.Add(this.txtRules);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HowToPlay";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "How To Play";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HowToPlay", "cmdClose_Click", "", true);

            // The Cancel DialogResult alone closes the form only when it was shown with
            // ShowDialog; this call also closes it when it was opened with Show.
            this.Close();
        }
    }
}
