/*
 * Lets the player view and edit the game's word lists of three to six letters in a dialog. The
 * constructor copies each of the program's four word arrays into its own single-column DataTable
 * sorted on Words, wraps each table in a BindingSource, and binds the list box to one of them. The
 * length tabs choose which source the list shows, while the letter tabs set one shared filter
 * expression that is pushed to all four sources. Adding, removing, modifying and importing all go
 * through AddRecord and RemoveRecord, which clear the filters before searching the sorted view,
 * reapply the shared filter afterwards and count each change in ChangeCount. Saving writes the
 * four tables to wordlist.dat under the save path as four encrypted comma-joined strings, resets
 * the count and has the program reload its lists, and Cancel offers to save first when the count
 * is above zero.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using WelnoRix;
using System.Globalization;

namespace Icy_Words
{
    /// <summary>
    /// Manager the list of words that the user has available to play
    /// </summary>
    public class WordEditor : System.Windows.Forms.Form
    {
        #region " Windows Form Designer generated code "

        /// <summary>
        /// Builds the controls, fills the tables, then sizes the form before SetupButtons runs,
        /// because the button row is placed from the form's bottom edge and width.
        /// </summary>
        public WordEditor()
            : base()
        {
            // Debug.Update is called at the start of most methods here with the class and method
            // name, and in many again at the end, and only while Debug.Enabled is set.
            if (Debug.Enabled) { Debug.Update("WordEditor", "WordEditor"); }

            //This call is required by the Windows Form Designer.
            InitializeComponent();

            // Set the icon
            this.Icon = Program.graphic.GetIcon("icon.ico");

            // Source3 to Source6 only get their tables inside CreateTable, so this must run before
            // the list box is bound to Source3 below.
            CreateTable();

            // Set the size of the form
            this.Width = 450;
            // These sizes replace the designer's client size, and SetupButtons reads the new Width
            // and Bottom, so both assignments must stay before that call.
            this.Height = 310;

            // Setup the buttons
            SetupButtons();

            // Set the size and postion of the tab control(s)
            tabLetterCount.Left = 0;
            // The letter tabs and the list box are sized from these numbers, so changing them
            // resizes the other two as well.
            tabLetterCount.Top = 0;
            tabLetterCount.Width = 445;
            tabLetterCount.Height = 250;

            // With the length tabs at 445 by 250, the letter tabs become 435 by 215 at offset (5,
            // 25).
            tabLetters.Left = 5;
            tabLetters.Top = 25;
            tabLetters.Width = tabLetterCount.Width - 10;
            tabLetters.Height = tabLetterCount.Height - 35;

            // Setup the items in the list of words
            lstWords.Left = 15;
            // All three controls are children of the form, so these are form coordinates; the list
            // box was added to the form before both tab controls, which puts it in front of them.
            // Its size works out to 415 by 190.
            lstWords.Top = 50;
            lstWords.Width = tabLetters.Width - 20;
            lstWords.Height = tabLetters.Height - 25;

            // Set the default to show 3 letter words
            lstWords.DataSource = Source3;
            // Each row has only the Words column, so the list shows that text, and lstWords.Text
            // later returns the same text for the selected word.
            lstWords.DisplayMember = "Words";

            // Apply the filter to show only the words we want to see
            Filter = "Words LIKE 'A%' or Words LIKE 'B%' OR Words LIKE 'C%'";
            // This is the same expression tabLetters_SelectedIndexChanged uses for index 0, the
            // tab selected at start, so the list and the tabs agree before any tab event fires.
            ApplyFilter();
        }

        //User Or System Dispose
        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit Dispose; the base call must
            // run in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private IContainer components;
        private System.Windows.Forms.TabControl tabLetterCount;

        #endregion

        /// <summary>
        /// The four length tabs, whose SelectedIndex 0 to 3 maps to Source3 through Source6.
        /// </summary>
        private System.Windows.Forms.TabPage tab3Letters;
        private System.Windows.Forms.TabPage tab4Letters;
        private System.Windows.Forms.TabPage tab5Letters;
        private System.Windows.Forms.TabPage tab6Letters;
        /// <summary>
        /// Nine letter-group tabs; SelectedIndex 0 to 8 picks the filter expression in
        /// tabLetters_SelectedIndexChanged and is set back from a word's first letter in AddRecord.
        /// </summary>
        private System.Windows.Forms.TabControl tabLetters;
        private System.Windows.Forms.TabPage tabAC;
        /// <summary>
        /// Shows whichever BindingSource the length tab selected; its Text is the word used by
        /// Remove and by the double-click edit.
        /// </summary>
        private System.Windows.Forms.ListBox lstWords;
        private System.Windows.Forms.TabPage tabDF;
        private System.Windows.Forms.TabPage tabGI;
        private System.Windows.Forms.TabPage tabJL;
        private System.Windows.Forms.TabPage tabMO;
        private System.Windows.Forms.TabPage tabPR;
        private System.Windows.Forms.TabPage tabST;
        private System.Windows.Forms.TabPage tabUW;
        private System.Windows.Forms.TabPage tabXZ;
        private System.Windows.Forms.Button cmdAdd;
        private System.Windows.Forms.Button cmdRemove;
        private System.Windows.Forms.Button cmdImport;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Hidden until DisableControls moves it to the top of the form and shows it while an
        /// import runs.
        /// </summary>
        private System.Windows.Forms.Label lblWait;
        /// <summary>
        /// Number of unsaved edits: a successful add or remove counts one, clearing all tables
        /// counts one and a successful modify counts two. SaveChanges sets it back to zero and
        /// Cancel reads it to decide whether to ask.
        /// </summary>
        private int ChangeCount;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.tabLetterCount = new System.Windows.Forms.TabControl();
            this.tab3Letters = new System.Windows.Forms.TabPage();
            this.tab4Letters = new System.Windows.Forms.TabPage();
            this.tab5Letters = new System.Windows.Forms.TabPage();
            this.tab6Letters = new System.Windows.Forms.TabPage();
            this.tabLetters = new System.Windows.Forms.TabControl();
            this.tabAC = new System.Windows.Forms.TabPage();
            this.tabDF = new System.Windows.Forms.TabPage();
            this.tabGI = new System.Windows.Forms.TabPage();
            this.tabJL = new System.Windows.Forms.TabPage();
            this.tabMO = new System.Windows.Forms.TabPage();
            this.tabPR = new System.Windows.Forms.TabPage();
            this.tabST = new System.Windows.Forms.TabPage();
            this.tabUW = new System.Windows.Forms.TabPage();
            this.tabXZ = new System.Windows.Forms.TabPage();
            this.lstWords = new System.Windows.Forms.ListBox();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.cmdRemove = new System.Windows.Forms.Button();
            this.cmdImport = new System.Windows.Forms.Button();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lblWait = new System.Windows.Forms.Label();
            this.tabLetterCount.SuspendLayout();
            this.tabLetters.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabLetterCount
            // 
            this.tabLetterCount.Controls.Add(this.tab3Letters);
            this.tabLetterCount.Controls.Add(this.tab4Letters);
            this.tabLetterCount.Controls.Add(this.tab5Letters);
            this.tabLetterCount.Controls.Add(this.tab6Letters);
            this.tabLetterCount.Font = new System.Drawing.Font("Georgia", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabLetterCount.Location = new System.Drawing.Point(2, 13);
            this.tabLetterCount.Name = "tabLetterCount";
            this.tabLetterCount.SelectedIndex = 0;
            this.tabLetterCount.Size = new System.Drawing.Size(237, 109);
            this.tabLetterCount.TabIndex = 4;
            this.tabLetterCount.SelectedIndexChanged += new System.EventHandler(this.tabLetterCount_SelectedIndexChanged);
            // 
            // tab3Letters
            // 
            this.tab3Letters.Location = new System.Drawing.Point(4, 25);
            this.tab3Letters.Name = "tab3Letters";
            this.tab3Letters.Padding = new System.Windows.Forms.Padding(3);
            this.tab3Letters.Size = new System.Drawing.Size(229, 80);
            this.tab3Letters.TabIndex = 0;
            this.tab3Letters.Text = "3 Letters";
            this.tab3Letters.UseVisualStyleBackColor = true;
            // 
            // tab4Letters
            // 
            this.tab4Letters.Location = new System.Drawing.Point(4, 25);
            this.tab4Letters.Name = "tab4Letters";
            this.tab4Letters.Padding = new System.Windows.Forms.Padding(3);
            this.tab4Letters.Size = new System.Drawing.Size(229, 80);
            this.tab4Letters.TabIndex = 1;
            this.tab4Letters.Text = "4 Letters";
            this.tab4Letters.UseVisualStyleBackColor = true;
            // 
            // tab5Letters
            // 
            this.tab5Letters.Location = new System.Drawing.Point(4, 25);
            this.tab5Letters.Name = "tab5Letters";
            this.tab5Letters.Size = new System.Drawing.Size(229, 80);
            this.tab5Letters.TabIndex = 3;
            this.tab5Letters.Text = "5 Letters";
            this.tab5Letters.UseVisualStyleBackColor = true;
            // 
            // tab6Letters
            // 
            this.tab6Letters.Location = new System.Drawing.Point(4, 25);
            this.tab6Letters.Name = "tab6Letters";
            this.tab6Letters.Size = new System.Drawing.Size(229, 80);
            this.tab6Letters.TabIndex = 4;
            this.tab6Letters.Text = "6 Letters";
            this.tab6Letters.UseVisualStyleBackColor = true;
            // 
            // tabLetters
            // 
            this.tabLetters.Controls.Add(this.tabAC);
            this.tabLetters.Controls.Add(this.tabDF);
            this.tabLetters.Controls.Add(this.tabGI);
            this.tabLetters.Controls.Add(this.tabJL);
            this.tabLetters.Controls.Add(this.tabMO);
            this.tabLetters.Controls.Add(this.tabPR);
            this.tabLetters.Controls.Add(this.tabST);
            this.tabLetters.Controls.Add(this.tabUW);
            this.tabLetters.Controls.Add(this.tabXZ);
            this.tabLetters.Font = new System.Drawing.Font("Georgia", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabLetters.Location = new System.Drawing.Point(254, 13);
            this.tabLetters.Name = "tabLetters";
            this.tabLetters.SelectedIndex = 0;
            this.tabLetters.Size = new System.Drawing.Size(397, 109);
            this.tabLetters.TabIndex = 19;
            this.tabLetters.SelectedIndexChanged += new System.EventHandler(this.tabLetters_SelectedIndexChanged);
            // 
            // tabAC
            // 
            this.tabAC.Location = new System.Drawing.Point(4, 25);
            this.tabAC.Name = "tabAC";
            this.tabAC.Size = new System.Drawing.Size(389, 80);
            this.tabAC.TabIndex = 9;
            this.tabAC.Text = "A-C";
            this.tabAC.UseVisualStyleBackColor = true;
            // 
            // tabDF
            // 
            this.tabDF.Location = new System.Drawing.Point(4, 25);
            this.tabDF.Name = "tabDF";
            this.tabDF.Size = new System.Drawing.Size(389, 80);
            this.tabDF.TabIndex = 1;
            this.tabDF.Text = "D-F";
            this.tabDF.UseVisualStyleBackColor = true;
            // 
            // tabGI
            // 
            this.tabGI.Location = new System.Drawing.Point(4, 25);
            this.tabGI.Name = "tabGI";
            this.tabGI.Size = new System.Drawing.Size(389, 80);
            this.tabGI.TabIndex = 2;
            this.tabGI.Text = "G-I";
            this.tabGI.UseVisualStyleBackColor = true;
            // 
            // tabJL
            // 
            this.tabJL.Location = new System.Drawing.Point(4, 25);
            this.tabJL.Name = "tabJL";
            this.tabJL.Size = new System.Drawing.Size(389, 80);
            this.tabJL.TabIndex = 3;
            this.tabJL.Text = "J-L";
            this.tabJL.UseVisualStyleBackColor = true;
            // 
            // tabMO
            // 
            this.tabMO.Location = new System.Drawing.Point(4, 25);
            this.tabMO.Name = "tabMO";
            this.tabMO.Size = new System.Drawing.Size(389, 80);
            this.tabMO.TabIndex = 4;
            this.tabMO.Text = "M-O";
            this.tabMO.UseVisualStyleBackColor = true;
            // 
            // tabPR
            // 
            this.tabPR.Location = new System.Drawing.Point(4, 25);
            this.tabPR.Name = "tabPR";
            this.tabPR.Size = new System.Drawing.Size(389, 80);
            this.tabPR.TabIndex = 5;
            this.tabPR.Text = "P-R";
            this.tabPR.UseVisualStyleBackColor = true;
            // 
            // tabST
            // 
            this.tabST.Location = new System.Drawing.Point(4, 25);
            this.tabST.Name = "tabST";
            this.tabST.Size = new System.Drawing.Size(389, 80);
            this.tabST.TabIndex = 6;
            this.tabST.Text = "S-T";
            this.tabST.UseVisualStyleBackColor = true;
            // 
            // tabUW
            // 
            this.tabUW.Location = new System.Drawing.Point(4, 25);
            this.tabUW.Name = "tabUW";
            this.tabUW.Size = new System.Drawing.Size(389, 80);
            this.tabUW.TabIndex = 7;
            this.tabUW.Text = "U-W";
            this.tabUW.UseVisualStyleBackColor = true;
            // 
            // tabXZ
            // 
            this.tabXZ.Location = new System.Drawing.Point(4, 25);
            this.tabXZ.Name = "tabXZ";
            this.tabXZ.Size = new System.Drawing.Size(389, 80);
            this.tabXZ.TabIndex = 8;
            this.tabXZ.Text = "X-Z";
            this.tabXZ.UseVisualStyleBackColor = true;
            // 
            // lstWords
            // 
            this.lstWords.Font = new System.Drawing.Font("Georgia", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstWords.FormattingEnabled = true;
            this.lstWords.ItemHeight = 18;
            this.lstWords.Location = new System.Drawing.Point(2, 128);
            this.lstWords.Name = "lstWords";
            this.lstWords.Size = new System.Drawing.Size(649, 94);
            // The bound view is sorted on Words already; Mono would sort the rows by their type name
            this.lstWords.Sorted = false;
            this.lstWords.TabIndex = 5;
            this.lstWords.DoubleClick += new System.EventHandler(this.lstWords_DoubleClick);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdd.Location = new System.Drawing.Point(252, 237);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(75, 25);
            this.cmdAdd.TabIndex = 20;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemove.Location = new System.Drawing.Point(333, 237);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(75, 25);
            this.cmdRemove.TabIndex = 21;
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.UseVisualStyleBackColor = true;
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // cmdImport
            // 
            this.cmdImport.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdImport.Location = new System.Drawing.Point(414, 236);
            this.cmdImport.Name = "cmdImport";
            this.cmdImport.Size = new System.Drawing.Size(75, 25);
            this.cmdImport.TabIndex = 22;
            this.cmdImport.Text = "Import";
            this.cmdImport.UseVisualStyleBackColor = true;
            this.cmdImport.Click += new System.EventHandler(this.cmdImport_Click);
            // 
            // cmdSave
            // 
            this.cmdSave.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSave.Location = new System.Drawing.Point(495, 236);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(75, 25);
            this.cmdSave.TabIndex = 23;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Font = new System.Drawing.Font("Georgia", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Location = new System.Drawing.Point(576, 236);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 24;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // lblWait
            // 
            this.lblWait.AutoSize = true;
            this.lblWait.BackColor = System.Drawing.Color.Transparent;
            this.lblWait.Font = new System.Drawing.Font("Georgia", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWait.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblWait.Location = new System.Drawing.Point(-1, 236);
            this.lblWait.Name = "lblWait";
            this.lblWait.Size = new System.Drawing.Size(112, 18);
            this.lblWait.TabIndex = 25;
            this.lblWait.Text = "Please Wait...";
            this.lblWait.Visible = false;
            // 
            // WordEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            // Mono measures Arial smaller than 6 x 14 and would shrink the buttons until their text is lost
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(656, 267);
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.cmdImport);
            this.Controls.Add(this.cmdRemove);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.lstWords);
            this.Controls.Add(this.tabLetters);
            this.Controls.Add(this.tabLetterCount);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WordEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Word Editor";
            this.tabLetterCount.ResumeLayout(false);
            this.tabLetters.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Load the game's word lists into the tables
        /// </summary>
        private void CreateTable()
        {
            // Each list is copied row by row into a table with one Words column. The view is
            // sorted on that column because DataView.Find, used by AddRecord and RemoveRecord,
            // searches on the sort key. For example, an array DOG, CAT gives rows in that order
            // but a view showing CAT, DOG.
            if (Debug.Enabled) { Debug.Update("WordEditor", "CreateTable"); }

            ThreeLetter.Columns.Add("Words");
            Array.ForEach<string>(Program.ThreeLetter, c =>
            {
                // Rows.Add() returns the new row already attached to the table, and index 0 is the
                // Words column.
                ThreeLetter.Rows.Add()[0] = c;
            });
            ThreeLetter.DefaultView.Sort = "Words";
            // A BindingSource over a DataTable works on the table's DefaultView, so a filter set
            // on the source narrows the same view that Find searches and that the sort applies to.
            Source3.DataSource = ThreeLetter;

            // The same steps follow for the four, five and six letter tables.
            FourLetter.Columns.Add("Words");
            Array.ForEach<string>(Program.FourLetter, c =>
            {
                FourLetter.Rows.Add()[0] = c;
            });
            FourLetter.DefaultView.Sort = "Words";
            Source4.DataSource = FourLetter;

            FiveLetter.Columns.Add("Words");
            Array.ForEach<string>(Program.FiveLetter, c =>
            {
                FiveLetter.Rows.Add()[0] = c;
            });
            FiveLetter.DefaultView.Sort = "Words";
            Source5.DataSource = FiveLetter;

            SixLetter.Columns.Add("Words");
            Array.ForEach<string>(Program.SixLetter, c =>
            {
                SixLetter.Rows.Add()[0] = c;
            });
            SixLetter.DefaultView.Sort = "Words";
            Source6.DataSource = SixLetter;

            if (Debug.Enabled) { Debug.Update("WordEditor", "CreateTable"); }
        }

        /// <summary>
        /// SetupButtons is used to determine the placement of the buttons
        /// in the word editor
        /// </summary>
        private void SetupButtons()
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "SetupButtons"); }

            // Set the vertical position
            int top = this.Bottom - 54;
            // Every button shares one vertical position, 54 pixels above the form's bottom edge.
            cmdImport.Top = top;
            cmdRemove.Top = top;
            cmdAdd.Top = top;
            cmdSave.Top = top;
            cmdCancel.Top = top;

            // Set the horizontal position
            cmdImport.Left = (this.Width / 2) - (cmdImport.Width / 2) - 5;
            // Remove and Add are chained leftwards from Import's Left, so Import must be placed
            // first. With Width 450 and 75-pixel buttons, Import's Left is 225 - 37 - 5 = 183
            // after integer halving, which gives Remove 103 and Add 23.
            cmdRemove.Left = cmdImport.Left - cmdRemove.Width - 5;
            cmdAdd.Left = cmdRemove.Left - cmdAdd.Width - 5;
            // Save and Cancel are chained rightwards from Import's Right, 258 in that case, giving
            // Save 263 and Cancel 343.
            cmdSave.Left = cmdImport.Right + 5;
            cmdCancel.Left = cmdSave.Right + 5;

            if (Debug.Enabled) { Debug.Update("WordEditor", "SetupButtons"); }
        }

        /// <summary>
        /// One table per word length, each holding the single Words column added in CreateTable.
        /// </summary>
        private DataTable ThreeLetter = new DataTable();
        private DataTable FourLetter = new DataTable();
        private DataTable FiveLetter = new DataTable();
        private DataTable SixLetter = new DataTable();

        /// <summary>
        /// Wrappers around the four tables. Only one is the list box's DataSource at a time, but
        /// all four carry the same filter.
        /// </summary>
        private BindingSource Source3 = new BindingSource();
        private BindingSource Source4 = new BindingSource();
        private BindingSource Source5 = new BindingSource();
        private BindingSource Source6 = new BindingSource();

        /// <summary>
        /// Holds the last letter-group expression chosen. ResetFilter clears the sources but not
        /// this field, so ApplyFilter can bring the view back afterwards.
        /// </summary>
        private string Filter = "";

        /// <summary>
        /// Maps the selected letter tab to a LIKE test on the first letter and stores it as the
        /// shared filter; for example, index 1 keeps DOG and EMU and hides CAT.
        /// </summary>
        private void tabLetters_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "tabLetters_SelectedIndexChanged"); }

            // Show the words with the correct starting letter
            string filter = "";
            // Index 6 covers only S and T, so the nine groups together cover A to Z. An index
            // outside 0 to 8, such as -1, leaves the expression empty, which shows every word.
            switch (tabLetters.SelectedIndex)
            {
                case 0:
                    filter = "Words LIKE 'A%' or Words LIKE 'B%' OR Words LIKE 'C%'";
                    break;
                case 1:
                    filter = "Words LIKE 'D%' or Words LIKE 'E%' OR Words LIKE 'F%'";
                    break;
                case 2:
                    filter = "Words LIKE 'G%' or Words LIKE 'H%' OR Words LIKE 'I%'";
                    break;
                case 3:
                    filter = "Words LIKE 'J%' or Words LIKE 'K%' OR Words LIKE 'L%'";
                    break;
                case 4:
                    filter = "Words LIKE 'M%' or Words LIKE 'N%' OR Words LIKE 'O%'";
                    break;
                case 5:
                    filter = "Words LIKE 'P%' or Words LIKE 'Q%' OR Words LIKE 'R%'";
                    break;
                case 6:
                    filter = "Words LIKE 'S%' or Words LIKE 'T%'";
                    break;
                case 7:
                    filter = "Words LIKE 'U%' or Words LIKE 'V%' OR Words LIKE 'W%'";
                    break;
                case 8:
                    filter = "Words LIKE 'X%' or Words LIKE 'Y%' OR Words LIKE 'Z%'";
                    break;
            }

            // Apply the filter to the list of words
            Filter = filter;
            ApplyFilter();

            if (Debug.Enabled) { Debug.Update("WordEditor", "tabLetters_SelectedIndexChanged"); }
        }

        /// <summary>
        /// Apply the current filters to the sequence in which to display the words
        /// </summary>
        private void ApplyFilter()
        {
            // All four sources get the same expression, so switching the length tab keeps the same
            // letter group without running the letter-tab handler again.
            if (Debug.Enabled) { Debug.Update("WordEditor", "ApplyFilter"); }

            // Apply the filter to the list of words
            Source3.Filter = Filter;
            Source4.Filter = Filter;
            Source5.Filter = Filter;
            Source6.Filter = Filter;

            if (Debug.Enabled) { Debug.Update("WordEditor", "ApplyFilter"); }
        }

        /// <summary>
        /// Swaps the list to the source for 3, 4, 5 or 6 letters. The letter filter already sits on
        /// every source, so nothing is reapplied here.
        /// </summary>
        private void tabLetterCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "tabLetterCount_SelectedIndexChanged"); }

            switch (tabLetterCount.SelectedIndex)
            {
                case 0:
                    lstWords.DataSource = Source3;
                    break;
                case 1:
                    lstWords.DataSource = Source4;
                    break;
                case 2:
                    lstWords.DataSource = Source5;
                    break;
                case 3:
                    lstWords.DataSource = Source6;
                    break;
            }
            // The letter group may have no words of this length
            if (lstWords.Items.Count > 0)
                lstWords.SetSelected(0, true);

            if (Debug.Enabled) { Debug.Update("WordEditor", "tabLetterCount_SelectedIndexChanged"); }
        }

        /// <summary>
        /// ResetFilter is used to reset the list of words shown and not
        /// expose the source of our data
        /// </summary>
        private void ResetFilter()
        {
            // An empty expression removes the row filter so each view holds all its rows.
            // AddRecord, RemoveRecord and SaveChanges call this before searching or reading, then
            // call ApplyFilter to bring the shared filter back.
            if (Debug.Enabled) { Debug.Update("WordEditor", "ResetFilter"); }

            Source3.Filter = "";
            Source4.Filter = "";
            Source5.Filter = "";
            Source6.Filter = "";

            if (Debug.Enabled) { Debug.Update("WordEditor", "ResetFilter"); }
        }

        /// <summary>
        /// Add a record to the table of words
        /// </summary>
        /// <param name="NewWord">New word we are going to add to the table</param>
        /// <param name="UpdatePointer">Set to true to force the table to show us the row we just added</param>
        /// <returns>Returns true if the operation succeeded without error</returns>
        private bool AddRecord(string NewWord, bool UpdatePointer)
        {
            // Stores the word in upper case in the table for its length unless the sorted view
            // already holds it, and returns false for such a duplicate. With UpdatePointer set, it
            // also moves both tab sets and the list selection to the new word.
            if (Debug.Enabled) { Debug.Update("WordEditor", "AddRecord", NewWord + "," + UpdatePointer.ToString()); }

            char c = ' ';
            bool ReturnCode = true;

            // Reset the filter to avoid an exception
            ResetFilter();

            // Make the word uppercase
            NewWord = NewWord.ToUpper();

            // Determine which table we need to add the word to
            switch (NewWord.Length)
            {
                case 3:
                    // Find only searches rows that pass the view's filter, which is why
                    // ResetFilter ran first. With A-C selected and DOG already stored, a filtered
                    // view would not contain DOG, Find would return -1, and DOG would be added a
                    // second time.
                    if (ThreeLetter.DefaultView.Find(NewWord) == -1)
                    {
                        ThreeLetter.Rows.Add(NewWord.ToUpper());
                    }
                    else
                    {
                        ReturnCode = false;
                    }
                    break;
                case 4:
                    if (FourLetter.DefaultView.Find(NewWord) == -1)
                    {
                        FourLetter.Rows.Add(NewWord.ToUpper());
                    }
                    else
                    {
                        ReturnCode = false;
                    }
                    break;
                case 5:
                    if (FiveLetter.DefaultView.Find(NewWord) == -1)
                    {
                        FiveLetter.Rows.Add(NewWord.ToUpper());
                    }
                    else
                    {
                        ReturnCode = false;
                    }
                    break;
                case 6:
                    if (SixLetter.DefaultView.Find(NewWord) == -1)
                    {
                        SixLetter.Rows.Add(NewWord.ToUpper());
                    }
                    else
                    {
                        ReturnCode = false;
                    }
                    break;
            }

            if (UpdatePointer)
            {
                // Determine which filter we should be viewing
                c = NewWord[0];
                // The first letter picks the letter tab, for example ELK selects index 1.
                // Selecting a different tab raises tabLetters_SelectedIndexChanged, which stores
                // that group's filter, and a first character outside A to Z leaves the tab as it
                // was.
                switch (c)
                {
                    case 'A':
                    case 'B':
                    case 'C':
                        tabLetters.SelectedIndex = 0;
                        break;
                    case 'D':
                    case 'E':
                    case 'F':
                        tabLetters.SelectedIndex = 1;
                        break;
                    case 'G':
                    case 'H':
                    case 'I':
                        tabLetters.SelectedIndex = 2;
                        break;
                    case 'J':
                    case 'K':
                    case 'L':
                        tabLetters.SelectedIndex = 3;
                        break;
                    case 'M':
                    case 'N':
                    case 'O':
                        tabLetters.SelectedIndex = 4;
                        break;
                    case 'P':
                    case 'Q':
                    case 'R':
                        tabLetters.SelectedIndex = 5;
                        break;
                    case 'S':
                    case 'T':
                        tabLetters.SelectedIndex = 6;
                        break;
                    case 'U':
                    case 'V':
                    case 'W':
                        tabLetters.SelectedIndex = 7;
                        break;
                    case 'X':
                    case 'Y':
                    case 'Z':
                        tabLetters.SelectedIndex = 8;
                        break;
                }
                // A tab that was already selected raises no SelectedIndexChanged, so its filter is
                // applied here again
                ApplyFilter();

                // Selecting a different length tab raises tabLetterCount_SelectedIndexChanged,
                // which binds the matching source. Both tabs must be set before the word can be
                // selected below.
                switch (NewWord.Length)
                {
                    case 3:
                        tabLetterCount.SelectedIndex = 0;
                        break;
                    case 4:
                        tabLetterCount.SelectedIndex = 1;
                        break;
                    case 5:
                        tabLetterCount.SelectedIndex = 2;
                        break;
                    case 6:
                        tabLetterCount.SelectedIndex = 3;
                        break;
                }

                // Setting Text on the list box selects the item whose displayed text matches, so
                // the new word becomes the selection.
                lstWords.Text = NewWord;
            }
            else
            {
                // Apply the filter to present only words that the user wants to see
                ApplyFilter();
            }

            // A duplicate leaves the count unchanged.
            if (ReturnCode) { ChangeCount++; }

            if (Debug.Enabled) { Debug.Update("WordEditor", "AddRecord", NewWord + "," + UpdatePointer.ToString()); }

            return ReturnCode;
        }

        /// <summary>
        /// Remove all of the words from the system
        /// </summary>
        /// <returns>Boolean indicating success/failure</returns>
        private bool RemoveAllRecords()
        {
            // Empties all four tables. Callers that need the number of removed words must read the
            // row counts before this call, since they are zero afterwards.
            if (Debug.Enabled) { Debug.Update("WordEditor", "RemoveAllRecords"); }

            bool ret = true;
            try
            {
                ThreeLetter.Clear();
                FourLetter.Clear();
                FiveLetter.Clear();
                SixLetter.Clear();
                // Emptying the tables is one pending change, so Cancel offers to save it
                ChangeCount++;
            }
            catch
            {
                // An exception from clearing becomes a false return, and the change is then not
                // counted.
                ret = false;
            }

            if (Debug.Enabled) { Debug.Update("WordEditor", "RemoveAllRecords"); }

            return ret;
        }

        /// <summary>
        /// RemoveRecord is used to remove a record from our table and the corresponding
        /// listing contained within the editor.
        /// </summary>
        /// <param name="NewWord">Word to remove</param>
        /// <returns>Result code capturing the success or failure</returns>
        private bool RemoveRecord(string NewWord)
        {
            // Looks the upper-cased word up in the sorted view for its length and deletes the row
            // at the position found. It returns false when the word is not stored or its length is
            // not 3 to 6.
            if (Debug.Enabled) { Debug.Update("WordEditor", "RemoveRecord", NewWord); }

            int pointer = -1;
            bool ret = true;

            // Reset the filter to avoid an exception
            ResetFilter();

            // Convert the word to uppercase
            NewWord = NewWord.ToUpper();

            // Determine which table we need to remove the word from
            switch (NewWord.Length)
            {
                case 3:
                    // Find returns a position in the view, not in Rows, and Delete takes the same
                    // kind of position. Both see the unfiltered view because ResetFilter ran
                    // first. For example, DOG in a view of CAT, DOG, EMU is found at 1 and deleted
                    // there.
                    pointer = ThreeLetter.DefaultView.Find(NewWord);
                    if (pointer != -1)
                    {
                        ThreeLetter.DefaultView.Delete(pointer);
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 4:
                    pointer = FourLetter.DefaultView.Find(NewWord);
                    if (pointer != -1)
                    {
                        FourLetter.DefaultView.Delete(pointer);
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 5:
                    pointer = FiveLetter.DefaultView.Find(NewWord);
                    if (pointer != -1)
                    {
                        FiveLetter.DefaultView.Delete(pointer);
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                case 6:
                    pointer = SixLetter.DefaultView.Find(NewWord);
                    if (pointer != -1)
                    {
                        SixLetter.DefaultView.Delete(pointer);
                    }
                    else
                    {
                        ret = false;
                    }
                    break;
                default:
                    // No word of another length is in the tables, an empty one included
                    ret = false;
                    break;
            }

            // Only a successful delete counts as a pending change.
            if (ret) { ChangeCount++; }

            // Ensure the list is what the user is expecting
            ApplyFilter();

            if (Debug.Enabled) { Debug.Update("WordEditor", "RemoveRecord", NewWord); }

            return ret;
        }

        /// <summary>
        /// Asks for a word, strips digits, rejects lengths outside 3 to 6, then adds it with
        /// UpdatePointer true so the tabs move to show it.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdAdd_Click"); }

            string NewWord = " ";
            DialogResult dr = Program.general.InputBox("Add Word", "Please type the word you want to add:", ref NewWord);
            if (dr == DialogResult.OK)
            {
                // Only digits are removed, so ca7t becomes cat and is accepted, while spaces and
                // punctuation stay and count toward the length.
                NewWord = RemoveNumbers(NewWord);
                if (NewWord.Length < 3 || NewWord.Length > 6)
                {
                    MessageBox.Show("Please enter a word between 3 and 6 letters long.", "Invalid Word", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                else
                {
                    // The length is already known to be 3 to 6 here, so a false return means the
                    // word already exists in its table.
                    if (AddRecord(NewWord, true) == false)
                    {
                        MessageBox.Show("The word '" + NewWord + "' already exists.", "Failed To Add Word", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }

            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdAdd_Click"); }
        }

        /// <summary>
        /// Removes the word currently selected in the list; a false return means no table row of
        /// that length held the text.
        /// </summary>
        private void cmdRemove_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdRemove_Click"); }

            string Word = lstWords.Text;
            if (RemoveRecord(Word) == false)
            {
                MessageBox.Show("The word '" + Word + "' could not be removed.", "Failed To Remove Word", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdRemove_Click"); }
        }

        private string RemoveNumbers(string word)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "RemoveNumbers", word, true); }

            // In .NET, \d matches every Unicode decimal digit, not only 0 to 9, and all matches
            // are deleted; b4ee gives bee.
            return System.Text.RegularExpressions.Regex.Replace(word, @"\d", "");
        }

        /// <summary>
        /// ModifyRecord is used to add the new word and remvoe the old one
        /// </summary>
        /// <param name="OldWord">Word to remvoe</param>
        /// <param name="NewWord">Word to add</param>
        /// <returns>Status code - 0 for success, 1 for error adding the word, 2 for error removing the word</returns>
        private int ModifyRecord(string OldWord, string NewWord, bool UpdatePointer)
        {
            // Adds the new word before removing the old one. A duplicate new word stops with 1 and
            // leaves the old word in place, and this includes an unchanged word, since it is
            // already stored. A failed removal after a successful add returns 2 and keeps both
            // words. For example, CAT to COT with COT absent adds COT, deletes CAT, returns 0 and
            // raises ChangeCount by two.
            if (Debug.Enabled) { Debug.Update("WordEditor", "ModifyRecord", OldWord + "," + NewWord + "," + UpdatePointer.ToString(), true); }

            // Add the new word
            if (AddRecord(NewWord, UpdatePointer) == false)
            {
                return 1;
            }
            // Remove the old word
            if (RemoveRecord(OldWord) == false)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Opens a prompt prefilled with the selected word and replaces that word through
        /// ModifyRecord. Codes 1 and 2 show the two failure messages, and 0 shows nothing.
        /// </summary>
        private void lstWords_DoubleClick(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "lstWords_DoubleClick", true); }

            string OldWord = lstWords.Text;
            string NewWord = " ";
            NewWord = OldWord;
            DialogResult dr = Program.general.InputBox("Modify Word", "Please type the word to replace this with:", ref NewWord);
            if (dr == DialogResult.OK)
            {
                // This is the same digit stripping and 3 to 6 length check as in cmdAdd_Click.
                NewWord = RemoveNumbers(NewWord);
                if (NewWord.Length < 3 || NewWord.Length > 6)
                {
                    MessageBox.Show("Please enter a word between 3 and 6 letters long.", "Invalid Word", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    int ret = ModifyRecord(OldWord, NewWord, true);
                    if (ret == 1)
                    {
                        MessageBox.Show("The word '" + NewWord + "' already exists.  The word will not be modified.", "Failed To Add Word"
                            , MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    if (ret == 2)
                    {
                        MessageBox.Show("The word '" + NewWord + "' was added, however, '" + OldWord + "' could not be removed.", "Failed To Remove Word"
                            , MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every word, not only the filtered ones, to wordlist.dat. Each table becomes one
        /// encrypted string, in the order three, four, five and six letters, and the strings are
        /// written back to back with nothing added between them.
        /// </summary>
        private void SaveChanges()
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "SaveChanges"); }

            StringBuilder words = new StringBuilder();
            DataTable dt = new DataTable();
            int count = 0;
            int total = 0;

            // Reset the filters to make it easier
            ResetFilter();

            // Overwrite the word list file
            using (System.IO.StreamWriter SetWordsFile = new System.IO.StreamWriter(System.IO.Path.Combine(Program.general.SavePath, "wordlist.dat")))
            {
                for (int i = 0; i < 4; i++)
                {
                    // The StringBuilder is shared by all four tables, so it must be cleared before
                    // each one.
                    words.Clear();
                    if (i == 0) { dt = ThreeLetter; }
                    if (i == 1) { dt = FourLetter; }
                    if (i == 2) { dt = FiveLetter; }
                    if (i == 3) { dt = SixLetter; }
                    // Rows are read in table order, which is load and insertion order, not the
                    // sorted view's order.
                    count = dt.Rows.Count;
                    // The total sums the row counts of all four tables for the message shown at
                    // the end.
                    total += count;
                    for (int j = 0; j < count; j++)
                    {
                        // Commas go between words only: rows CAT, DOG, EMU give CAT,DOG,EMU, one
                        // row gives CAT, and an empty table gives an empty string that is still
                        // encrypted and written.
                        if (j + 1 == count)
                        {
                            words.Append(dt.Rows[j]["Words"].ToString());
                        }
                        else
                        {
                            words.Append(dt.Rows[j]["Words"].ToString() + ",");
                        }
                    }
                    // Program.security.encrypt turns each table's joined string into the text that
                    // is stored.
                    SetWordsFile.Write(Program.security.encrypt(words.ToString()));
                }
            }
            // The using block has closed the file by this point, so LoadWordList below reads the
            // finished file. The count resets because everything in the tables has now been
            // written.
            ChangeCount = 0;

            // Show the words of the chosen letters again
            ApplyFilter();

            if (Debug.Enabled) { Debug.Update("WordEditor", "SaveChanges"); }

            // Reload the words
            Program.LoadWordList();

            // The game's lists are reloaded from the file just written before the total is shown.
            // With the invariant culture, 12345 is shown as "12,345" and 0 as "0".
            MessageBox.Show("Saved " + total.ToString("#,0", CultureInfo.InvariantCulture) + " words.", "Status", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// With pending changes, Yes saves them first and No drops them. The form closes in every
        /// case, and the tables are written only when Yes was chosen.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdCancel_Click"); }

            if (ChangeCount > 0)
            {
                DialogResult Answer = MessageBox.Show("There are " + ChangeCount.ToString() + " pending changes that have not been saved.\r\nWould you like to save these changes?", "Warning!", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (Answer == DialogResult.Yes)
                {
                    SaveChanges();
                }
            }

            Close();

            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdCancel_Click"); }
        }

        /// <summary>
        /// Saves without closing the form, so editing can go on with ChangeCount back at zero.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdSave_Click", true); }

            SaveChanges();
        }

        /// <summary>
        /// Shows the wait label at the top of the form and disables every input so nothing can edit
        /// the tables during an import. DoEvents lets the window repaint before the long read
        /// starts on the same thread.
        /// </summary>
        private void DisableControls()
        {
            lblWait.Left = 335;
            lblWait.Top = 2;
            lblWait.Visible = true;
            cmdAdd.Enabled = false;
            cmdRemove.Enabled = false;
            cmdImport.Enabled = false;
            cmdSave.Enabled = false;
            cmdCancel.Enabled = false;
            lstWords.Enabled = false;
            tabLetters.Enabled = false;
            tabLetterCount.Enabled = false;
            Application.DoEvents();
        }

        /// <summary>
        /// Reverses DisableControls. Import calls it after the read whether or not an exception was
        /// caught.
        /// </summary>
        private void EnableControls()
        {
            lblWait.Visible = false;
            cmdAdd.Enabled = true;
            cmdRemove.Enabled = true;
            cmdImport.Enabled = true;
            cmdSave.Enabled = true;
            cmdCancel.Enabled = true;
            lstWords.Enabled = true;
            tabLetters.Enabled = true;
            tabLetterCount.Enabled = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Import words from a file directly.
        /// </summary>
        /// <remarks>
        /// First line of the file must be an action, followed by words
        /// 
        /// [ Actions ]
        /// [IMPORT] - Import the words in the file and remove the old words
        /// [ADD] - Add the words to the current list
        /// [REMOVE] - Remove the words from the list
        /// [MODIFY] - Modify a word in the list
        /// </remarks>
        private void Import()
        {
            // Reads the chosen file line by line as a small state machine: a line containing [
            // sets the current action, and the data lines after it are handled by that action.
            // Counts and problem text are gathered and shown at the end.
            if (Debug.Enabled) { Debug.Update("WordEditor", "Import"); }

            string line = "";
            // Action values: 0 none, 1 expecting the version line, 2 add, 3 remove, 4 modify, 99
            // stop reading.
            int Action = 0;
            // Stays empty until a data line follows [IMPORT]. Data lines are acted on only while
            // it equals 1.0.0.
            string Version = "";
            int pointer = 0;
            string OldWord = "";
            string NewWord = "";
            string ImportFile = "", Problems = "";
            int LineCount = 0;
            int WordsAdded = 0;
            int WordsDeleted = 0;
            int WordsModified = 0;
            int WordsSkipped = 0;

            OpenFileDialog OpenFile = new OpenFileDialog();
            if (OpenFile.ShowDialog() == DialogResult.OK)
            {
                // Once its file name has been read, the dialog is disposed here; the else branch
                // disposes it when the dialog is cancelled.
                DisableControls();

                // Read the import file
                ImportFile = OpenFile.FileName;
                OpenFile.Dispose();
                try
                {
                    using (System.IO.StreamReader ImportWords = new System.IO.StreamReader(ImportFile))
                    {
                        while ((line = ImportWords.ReadLine()) != null)
                        {
                            // Every line read is counted, including blank and action lines, so the
                            // numbers in Problems are file line numbers starting at 1.
                            LineCount++;
                            // Check if it is an action line
                            if (line.IndexOf("[", 0) != -1)
                            {
                                // Any line containing [ is treated as an action line but must
                                // match one of these four exactly, in upper case and without extra
                                // spaces. Any other such line is reported, and the previous action
                                // stays in force.
                                switch (line)
                                {
                                    case "[IMPORT]":
                                        Action = 1;
                                        break;
                                    case "[ADD]":
                                        Action = 2;
                                        break;
                                    case "[REMOVE]":
                                        Action = 3;
                                        break;
                                    case "[MODIFY]":
                                        Action = 4;
                                        break;
                                    default:
                                        Problems += "[Line #" + LineCount + "] Unknown line '" + line + "' detected in import file.\r\n";
                                        break;
                                }
                            }
                            else
                            {
                                // Process the data lines
                                if (Action == 1)
                                {
                                    // First data line needs to be the version
                                    Version = line;
                                    // [IMPORT] only marks the next data line as the version, and
                                    // the action then drops back to 0. Data lines after it
                                    // therefore need their own [ADD], [REMOVE] or [MODIFY] line.
                                    Action = 0;
                                }
                                else
                                {
                                    switch (Version)
                                    {
                                        case "1.0.0":
                                            // For the lines [IMPORT], 1.0.0, [ADD], cat: the first
                                            // sets Action 1, the second sets the version and
                                            // Action 0, the third sets Action 2, and the fourth
                                            // adds CAT.
                                            switch (Action)
                                            {
                                                case 2:
                                                    // Add the word to the list
                                                    line = RemoveNumbers(line);
                                                    if (line.Length < 3 || line.Length > 6)
                                                    {
                                                        WordsSkipped++;
                                                        Problems += "[Line #" + LineCount + "] The word length must be between 3 and 6 letters.\r\n";
                                                    }
                                                    else
                                                    {
                                                        // UpdatePointer is false so the tabs are not moved
                                                        // for each word. A false return here means a
                                                        // duplicate, which counts as skipped without a
                                                        // problem line.
                                                        if (AddRecord(line, false) == true)
                                                        {
                                                            WordsAdded++;
                                                        }
                                                        else
                                                        {
                                                            WordsSkipped++;
                                                        }
                                                    }
                                                    break;
                                                case 3:
                                                    // Remove the word from the list
                                                    if (line == "*")
                                                    {
                                                        // The count is taken before RemoveAllRecords empties
                                                        // the tables. A single * line clears all four
                                                        // lengths at once.
                                                        WordsDeleted += ThreeLetter.Rows.Count + FourLetter.Rows.Count + FiveLetter.Rows.Count + SixLetter.Rows.Count;
                                                        if (RemoveAllRecords() == false)
                                                        {
                                                            WordsSkipped++;
                                                            Problems += "[Line #" + LineCount + "] Failed to remove all words.\r\n";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        line = RemoveNumbers(line);
                                                        if (line.Length < 3 || line.Length > 6)
                                                        {
                                                            WordsSkipped++;
                                                            Problems += "[Line #" + LineCount + "] The word length must be between 3 and 6 letters.\r\n";
                                                        }
                                                        else
                                                        {
                                                            // A word that is not stored counts as skipped
                                                            // without a problem line.
                                                            if (RemoveRecord(line) == true)
                                                            {
                                                                WordsDeleted++;
                                                            }
                                                            else
                                                            {
                                                                WordsSkipped++;
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case 4:
                                                    // Modify a word
                                                    pointer = line.IndexOf(",", 0);
                                                    if (pointer == -1)
                                                    {
                                                        Problems += "[Line #" + LineCount + "] The import file has detected an invalid modify line '" + line + "'.\r\n";
                                                        WordsSkipped++;
                                                    }
                                                    else
                                                    {
                                                        OldWord = RemoveNumbers(line.Substring(0, pointer));
                                                        NewWord = RemoveNumbers(line.Substring(pointer + 1));
                                                        if (NewWord.Length < 3 || NewWord.Length > 6)
                                                        {
                                                            WordsSkipped++;
                                                            Problems += "[Line #" + LineCount + "] The word length must be between 3 and 6 letters.\r\n";
                                                        }
                                                        else
                                                        {
                                                            // Modify the old word to be something different
                                                            if (ModifyRecord(OldWord, NewWord, false) == 0)
                                                            {
                                                                // Only code 0, where both steps succeeded, counts as
                                                                // modified. Codes 1 and 2 land in the skipped
                                                                // branch, and with code 2 the new word stays added.
                                                                WordsModified++;
                                                            }
                                                            else
                                                            {
                                                                WordsSkipped++;
                                                            }
                                                        }
                                                    }
                                                    break;
                                                default:
                                                    // Unknown action found
                                                    WordsSkipped++;
                                                    // With version 1.0.0 set but no action line since,
                                                    // Action is 0, so every such data line is reported
                                                    // here.
                                                    Problems += "[Line #" + LineCount + "] The import file has requested an unknown action be performed.\r\n";
                                                    break;
                                            }
                                            break;
                                        default:
                                            Problems += "The import file is in a format that is not recognized.\r\n";
                                            Action = 99;
                                            break;
                                    }
                                }
                            }
                            // Only an unrecognized version sets 99, so apart from an exception
                            // this is the only way the loop ends before the file does.
                            if (Action == 99) { break; }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the read. Changes already made to the tables stay, and the
                    // message is shown with the other problems.
                    Problems += ex.Message;
                }

                EnableControls();
                if (Problems != "")
                {
                    MessageBox.Show(Problems, "Import Issues", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                // The summary is shown even when problems were reported. Imported changes are held
                // only in the tables and count toward ChangeCount until Save writes them.
                MessageBox.Show(WordsAdded.ToString() + " Word(s) Added\r\n" + WordsModified.ToString() + " Word(s) Modifieid\r\n"
                    + WordsDeleted.ToString() + " Word(s) Deleted\r\n" + WordsSkipped.ToString() + " Word(s) Skipped", "Import Complete");
            }
            else
                OpenFile.Dispose();

            if (Debug.Enabled) { Debug.Update("WordEditor", "Import"); }
        }

        /// <summary>
        /// Import runs on the UI thread and locks the controls itself while it reads.
        /// </summary>
        private void cmdImport_Click(object sender, EventArgs e)
        {
            if (Debug.Enabled) { Debug.Update("WordEditor", "cmdImport_Click", true); }

            Import();
        }
    }
}
