/*
 * Shows a window of up to ten high-score rows for one of four skill levels, with each row's best
 * word drawn as letter tiles. The constructor builds a fixed grid of labels and picture boxes.
 * UpdateScores then loads the chosen level's scores through Program.fileop and writes them into
 * that grid, while OnPaintBackground reads the same Skill field to pick the gradient colour and
 * the large level title. When no level is passed, a six-second timer steps Skill through 0 to 3,
 * repainting and reloading each time. Background music starts on Load, and a one-second timer
 * calls the restart routine until Close is clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    /// <summary>
    /// Form that displays the high scores for each skill level.
    /// </summary>
    public class HighScores : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds both timers, so disposing it in Dispose also disposes them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer tmrUpdate;
		private System.Windows.Forms.Timer tmrMusic;
        /// <summary>
        /// Parallel arrays indexed by entry: name, best word, total score and word score.
        /// LoadHighScores refills them for one skill level.
        /// </summary>
        private string[] HSUser = new string[10];
        private string[] HSWord = new string[10];
        private int[] HSScore = new int[10];
        private int[] HSWordScore = new int[10];
        /// <summary>
        /// Current level, 0 to 3. It selects the background shade, the title and which scores
        /// UpdateScores loads.
        /// </summary>
        int Skill = 0;
        /// <summary>
        /// One word-tile image per data row, ten rows in all.
        /// </summary>
        PictureBox[] picField = new PictureBox[10];
        /// <summary>
        /// Slot 0 is the title, 1 to 4 the column headings, 5 to 8 the dash rules, and 9 to 48 ten
        /// data rows of four slots each: name, score, word, word score.
        /// </summary>
        Label[] lblField = new Label[49];

        /// <summary>
        /// Disposing components frees the two timers, and the base call disposes the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// tmrUpdate starts enabled so the level cycles unless the constructor turns it off, and
        /// tmrMusic stays disabled until HighScores_Load. The size and start position set here are
        /// overridden by InitializeControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
			this.tmrMusic = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Enabled = true;
            this.tmrUpdate.Interval = 6000;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
			// 
			// tmrMusic
			// 
			this.tmrMusic.Interval = 1000;
			this.tmrMusic.Tick += new System.EventHandler(this.tmrMusic_Tick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(104, 21);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HighScores";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HighScores_FormClosing);
            this.Load += new System.EventHandler(this.HighScores_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region Paints Background and Skill Level Title
        /// <summary>
        /// Paints the form background and skill level title.
        /// </summary>
        /// <param name="e">Event parameters.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Tracing runs only when Debug.Enabled is set, and most methods here log on entry and
            // again at their end.
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "OnPaintBackground");

			Font Title = null;

            // Top colour of the gradient for each level; any value outside 0 to 3 falls back to
            // the Easy blue.
            Color Shade1;
            Color Shade2 = Color.AntiqueWhite;

            Rectangle BackRect = new Rectangle(0, 0, ClientSize.Width,
                ClientSize.Height);

			switch (Skill)
			{
				case 0:
					Shade1 = Color.LightBlue;
					break;
				case 1:
					Shade1 = Color.LightGreen;
					break;
				case 2:
					Shade1 = Color.Yellow;
					break;
				case 3:
					Shade1 = Color.Red;
					break;
				default:
					Shade1 = Color.LightBlue;
					break;
			}
            // Angle 90 runs the gradient downward, from the level shade at the top to AntiqueWhite
            // at the bottom.
            System.Drawing.Drawing2D.LinearGradientBrush BackBrush =
					new System.Drawing.Drawing2D.LinearGradientBrush(BackRect,
					Shade1, Shade2, 90);
            try
            {
                e.Graphics.FillRectangle(BackBrush, BackRect);

				Graphics myGraphics = e.Graphics;

				// The title is drawn after the fill so it sits over the gradient, with Normal and
				// Insane starting at negative x. A Skill outside 0 to 3 draws no title and leaves
				// Title null.
				switch (Skill)
				{
					case 0:
						Title = new Font("Blocky Basic", 158f,
										 FontStyle.Regular, GraphicsUnit.Point, 0);
						myGraphics.DrawString("Easy", Title, Brushes.White, 75f,
							125f);
						break;
					case 1:
						Title = new Font("Blocky Basic", 158f,
										 FontStyle.Regular, GraphicsUnit.Point, 0);
						myGraphics.DrawString("Normal", Title, Brushes.White, -20f,
							125f);
						break;
					case 2:
						Title = new Font("Blocky Basic", 158f,
										 FontStyle.Regular, GraphicsUnit.Point, 0);
						myGraphics.DrawString("Hard", Title, Brushes.White, 75f,
							125f);
						break;
					case 3:
						Title = new Font("Blocky Basic", 158f,
										 FontStyle.Regular, GraphicsUnit.Point, 0);
						myGraphics.DrawString("Insane", Title, Brushes.White, -41.25f,
							125f);
						break;
				}

                if (WelnoRix.Debug.Enabled)
                    WelnoRix.Debug.Update("HighScores", "OnPaintBackground");
            }
            finally
            {
                // Both GDI objects are freed even if drawing throws. Title is still null when no
                // case matched.
                BackBrush.Dispose();
                if (Title != null)
                    Title.Dispose();
            }
        }

        #endregion

        #region Initializes The Name, Word, and Score Images
        /// <summary>
        /// Initializes the name, word, and score images.
        /// </summary>
        public HighScores(int GameDifficulty)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "HighScores", GameDifficulty.ToString());
 
            // Order matters: the designer components must exist before the grid is built, and
            // UpdateScores writes into the labels and picture boxes that InitializeControls
            // creates.
            InitializeComponent();
            InitializeControls();

            // A level of 0 or more fixes the display to that level and stops the cycling timer. A
            // value of -1 or lower keeps the timer running and starts at Easy, since Skill stays
            // 0.
            if (GameDifficulty > -1)
            {
                tmrUpdate.Enabled = false;
                Skill = GameDifficulty;
                UpdateScores(Skill);
            }
            else
                UpdateScores(0);

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "HighScores", GameDifficulty.ToString());
        }
        #endregion

        #region Renders the Word to the PictureBox
		/// <summary>
		/// Renders the word to the PictureBox.
		/// </summary>
		/// <param name="Text">The word to render.</param>
		/// <param name="pb">The PictureBox to render it in.</param>
		public void RenderWord(string Text, PictureBox pb)
		{
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "RenderWord", Text);

			// Initializes Image in each PictureBox With Transparent Backcolored Bitmap, and frees the
			// one it replaces
			Image OldImage = pb.Image;
			// The new bitmap is assigned before the old image is disposed, so the PictureBox never
			// holds a disposed image.
			pb.Image = new Bitmap(pb.Width, pb.Height);
			if (OldImage != null)
				OldImage.Dispose();
			using (Graphics FormGraphics = Graphics.FromImage(pb.Image))
			{
				// Creates Solid Transparent Background
				SolidBrush ClearBrush = new SolidBrush(Color.Transparent);

				// Fills Entire Image With Transparent Background
				FormGraphics.FillRectangle(ClearBrush, 0, 0, pb.Image.Width, pb.Image.Height);

				// Creates Default Brush To Fill Tile Text With
				Brush NoHighlightBrush = new SolidBrush(Color.Black);

				// Creates Highlighted Brush To Fill Tile Text With
				Brush HighlightBrush = new SolidBrush(Color.Green);

				// Starting X Coordinate, Offset So Shorter Words Are Centered

                float FloatTextStretch = 0f;

				// Each tile is 18 wide, and a start offset of (6 − length) × 9 centres words of 3
				// to 5 letters against a six-letter word; for example, a three-letter word starts
				// at 27 with tiles at 27, 45 and 63. Other lengths start at 0, so in the 160-wide
				// boxes a ninth letter starts at 144 and any further letter starts past the edge.
				switch (Text.Length)
				{
					case 5:
						FloatTextStretch = FloatTextStretch + 9f;
						break;
					case 4:
						FloatTextStretch = FloatTextStretch + 18f;
						break;
					case 3:
						FloatTextStretch = FloatTextStretch + 27f;
						break;
				}

				// Draws Each Letter As A Tile
				// Lowercase Letters Are Drawn Highlighted In Uppercase

				for (int i = 0; i < Text.Length; i++)
				{
					// Case carries the highlight: a lowercase letter is drawn uppercase in green,
					// and anything else is drawn as it is in black.
					if (char.IsLower(Text[i]))
						FormGraphics.DrawString(Text[i].ToString().ToUpper(), pb.Font, HighlightBrush,
							FloatTextStretch, 0);
					else
						FormGraphics.DrawString(Text[i].ToString(), pb.Font, NoHighlightBrush,
							FloatTextStretch, 0);

					// Adjusts FloatTextStretch To Shift To The Next Tile
					FloatTextStretch = FloatTextStretch + 18f;
				}

				ClearBrush.Dispose();
				NoHighlightBrush.Dispose();
				HighlightBrush.Dispose();
			}	//end using
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "RenderWord", Text);
		}
		#endregion

        #region Handles the Close Click event
        /// <summary>
        /// Handles the Click event of the Close button.
        /// </summary>
        /// <param name="sender">Reference to the object that made the call.</param>
        /// <param name="e">Event parameters.</param>
        private void cmdClose_Click(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "cmdClose_Click", "", true);

			// Only the music timer is stopped here; closing raises FormClosing, which stops
			// tmrUpdate.
			tmrMusic.Enabled = false;

            this.Close();
        }
        #endregion

        #region Updates the Scores
        /// <summary>
        /// Updates the scores.
        /// </summary>
        /// <param name="skill">The skill level.</param>
        private void UpdateScores(int skill)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "UpdateScores", skill.ToString());

            int i = 0;
            // The four arrays are passed by ref and refilled for the given level before any
            // control is touched.
            Program.fileop.LoadHighScores(ref HSUser, ref HSScore, ref HSWord, ref HSWordScore, skill);
            int j = 0;
            i = 0;
            // fld steps through 9, 13, ..., 45, one pass per data row. fld is the name slot, and
            // fld+1 to fld+3 are the score, word and word-score slots. j (entry) and i (picture
            // box) advance only when a row is filled, so from the first entry with a null word
            // onward no further row is written.
            for (int fld = 9; fld < 49; fld += 4)
            {
                if (HSWord[j] != null)
                {
                    // Row j's word tile goes to picField[i], which sits in the same row as slot
                    // fld+2.
                    RenderWord(HSWord[j], picField[i]);
                    i++;

                    lblField[fld].Text = HSUser[j];
                    // A score of zero or less is shown blank; the same applies to the word score
                    // below.
                    if (HSScore[j] > 0)
                        lblField[fld + 1].Text = HSScore[j].ToString();
                    else
                        lblField[fld + 1].Text = "";
                    // Slot fld+2 is the label created at a picture-box position and never added to
                    // the form, so this text is not displayed; the word shows through picField.
                    lblField[fld + 2].Text = HSWord[j];
                    if (HSWordScore[j] > 0)
                        lblField[fld + 3].Text = HSWordScore[j].ToString();
                    else
                        lblField[fld + 3].Text = "";

                    j++;
                }
            }

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "UpdateScores", skill.ToString());
        }
        #endregion

        #region Initializes Controls
        /// <summary>
        /// Initializes the controls.
        /// </summary>
        private void InitializeControls()
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "InitializeControls");

            Button cmdClose = new Button();

			int picbox = 0;
			bool isPictureBox = false;

            // Sets Width Of Form
            Width = 710;
            Height = 460;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            // x_Sep and y_Sep hold the position of the next slot, and z is the column, 1 to 4,
            // within the current row. Columns sit at x 1, 176, 351 and 526.
            int x_Sep = 1;                      // X Coordinate
            int y_Sep = 85;                           // Y Coordinate
            int z = 1;

            // Creates Object To Serve As Close Button

            cmdClose.Text = "Close";
            cmdClose.Top = 425;
            cmdClose.Left = 300;

            // Parents Close Button To The Children Collection Of The Current Form

            Controls.Add(cmdClose);
            cmdClose.Click += new System.EventHandler(this.cmdClose_Click);

            Text = " ";

			lblField[0] = new Label();
			lblField[0].Font = new Font("Blocky Basic", 32f, FontStyle.Regular,
				GraphicsUnit.Point, 0);
			lblField[0].ForeColor = Color.Black;
			lblField[0].Left = 0;
			lblField[0].Top = 5;
			lblField[0].Text = "High Scores";
			lblField[0].AutoSize = false;
			// Uses the 710 width set above, so the title centres across the whole form.
			lblField[0].Width = this.Width;
			lblField[0].Height = 60;                    
			lblField[0].BackColor = Color.Transparent;
			lblField[0].TextAlign = ContentAlignment.MiddleCenter;
			lblField[0].Tag = "0";

			// Adds Label To Form
			this.Controls.Add(lblField[0]);

            // Initializes Remaining Labels On The Form
            for (int b = 1; b < 49; b++)
            {
                lblField[b] = new Label();

                // The slot number decides the font: 1 to 4 are headings and 5 to 8 dash rules.
                // From 9 on, even slots and first-column slots are labels, and the odd slot
                // outside the first column (the third column, b = 11, 15, ..., 47) becomes a
                // picture box, ten in all.
                if (b > 4 && b < 9)
                    lblField[b].Font = new Font("Blocky Basic", 16f, FontStyle.Regular,
                                 GraphicsUnit.Point, 0);
                else if (b < 5)
                    lblField[b].Font = new Font("Dunkin", 14f, FontStyle.Regular,
                        GraphicsUnit.Point, 0);
                else if (!Program.general.IsOdd(b) || b < 9 || x_Sep == 1)
                    lblField[b].Font = new Font("Dunkin", 16f, FontStyle.Regular,
                        GraphicsUnit.Point, 0);
                else
                {
                    // A Label is still created in lblField[b] for this slot, but it gets no font
                    // and is not added to the form.
                    picField[picbox] = new PictureBox();
                    picField[picbox].Font = new Font("Blocky Basic", 18f, FontStyle.Regular,
                        GraphicsUnit.Point, 0);
                    picField[picbox].ForeColor = Color.Black;
                    picField[picbox].AutoSize = false;
                    // The first box uses y_Sep − 7 because y_Sep has not yet been pulled up by 10
                    // at this point. For example, 139 − 7 = 132, three pixels below its row's
                    // labels at 129, like every later box.
                    if (picbox == 0)
                        picField[picbox].Top = y_Sep - 7;
                    else
                        picField[picbox].Top = y_Sep + 3;
                    picField[picbox].Left = x_Sep +20;
                    picField[picbox].Text = "";
                    picField[picbox].Width = 160;
                    picField[picbox].Height = 30;
                    picField[picbox].BackColor = Color.Transparent;
                    picField[picbox].Tag = b.ToString();

                    // Adds PictureBox To Form
                    this.Controls.Add(picField[picbox]);

                    picbox++;
                    isPictureBox = true;
                }

                if (isPictureBox == false)
                {
                    lblField[b].ForeColor = Color.Black;
                    lblField[b].TextAlign = ContentAlignment.MiddleCenter;
                    lblField[b].AutoSize = false;
                    lblField[b].Left = x_Sep;
                    // Rows up to b = 12 are raised by 10. At b = 12, y_Sep itself drops by 10, so
                    // later rows keep that shift with steady 27-pixel spacing: label tops run 75,
                    // 102, 129, then 156, 183 and so on.
                    if (b < 13)
                    {
                        lblField[b].Top = y_Sep - 10;
                        if (b == 12)
                            y_Sep -= 10;
                    }
                    else
                        lblField[b].Top = y_Sep;
                    lblField[b].Text = "";
                    lblField[b].Width = 160;
                    lblField[b].Height = 30;                    
                    lblField[b].BackColor = Color.Transparent;
                    lblField[b].Tag = b.ToString();

                    // Adds Label To Form
                    this.Controls.Add(lblField[b]);


                }

                // Resets Flag For The Next Item
                isPictureBox = false;

                // Prepares X Coordinate For Placement Of Label Horizontally
                x_Sep += 175;

                // Counts Columns In The Current Row
                z++;

                // Determines If The Row Is Full & Moves To The Next Row
                if (z == 5)
                {
                    z = 1;
                    y_Sep += 27;
                    x_Sep = 1;
                }
            }   // end for
            // Heading and rule texts are set after the loop because the loop clears every label's
            // text.
            lblField[1].Text = "Name";
            lblField[2].Text = "Score";
            lblField[3].Text = "Best Word";
            lblField[4].Text = "Word Score";
            lblField[5].Text = "----------";
            lblField[6].Text = "-------";
            lblField[7].Text = "------------";
            lblField[8].Text = "--------------";

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "InitializeControls");
        }
        #endregion

        #region Timer Tick Event
        /// <summary>
        /// Handles the Tick event of the tmrUpdate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"></see> instance containing the event data.</param>
        private void tmrUpdate_Tick(object sender, System.EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "tmrUpdate_Tick");

            // Cycles 0, 1, 2, 3 and back to 0.
            Skill++;
            if (Skill > 3)
                Skill = 0;
            // Refresh repaints the background first so the new level's colour and title appear,
            // and then the rows are reloaded.
            this.Refresh();
            UpdateScores(Skill);

            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "tmrUpdate_Tick");
        }
        #endregion

        #region Form Closing Event
        /// <summary>
        /// Handles the FormClosing event of the HighScores control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"></see> instance containing the event data.</param>
        private void HighScores_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "HighScores_FormClosing", "", true);

            // Stops level cycling so no tick reloads scores while the form closes.
            tmrUpdate.Enabled = false;
        }
        #endregion

        private void tmrMusic_Tick(object sender, EventArgs e)
        {
            if (WelnoRix.Debug.Enabled)
                WelnoRix.Debug.Update("HighScores", "tmrMusic_Tick");

			// Runs every second while tmrMusic is enabled, from Load until Close is clicked.
			Program.audio.RestartBackgroundMusic();
        }

		private void HighScores_Load(object sender, EventArgs e)
		{
			// The music timer is enabled only after the track is started, so restart calls always
			// follow the first start.
			Program.audio.StartBackgroundMusic("HighScore.ogg");
			tmrMusic.Enabled = true;
		}
    }
}
