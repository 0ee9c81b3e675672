/*
 * A vertically scrolling credits-style panel. Callers append labels, link labels, images and blank
 * breaks with AddObject, which stacks each new child control below the previous one, starting just
 * under the box's bottom edge, and records its kind in a parallel character list. Start enables a
 * 50 ms timer, and each tick moves every child up one pixel. Once the final entry has scrolled
 * above the top, Reset stacks everything below the bottom again, so the sequence loops. The
 * per-kind counters are walked in step with the kind list, so the nth 'L' entry always maps to
 * label[n], and ClearObjects disposes all children before a new set is added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Icy_Words
{
    public partial class ScrollingBox : UserControl
    {
        /// <summary>
        /// Fixed capacities are 100 labels, 25 link labels, 25 pictures and 150 recorded entries.
        /// The counters index these arrays directly, so callers must stay within them.
        /// </summary>
        private Label[] label = new Label[100];
        private LinkLabel[] linklabel = new LinkLabel[25];
        private PictureBox[] picturebox = new PictureBox[25];
        /// <summary>
        /// One character per added entry, in add order ('L', 'H', 'I' or 'B'). Reset and the tick
        /// handler walk it to map each entry back to its control in the matching array.
        /// </summary>
        private char[] controls = new char[150];

        /// <summary>
        /// Top coordinate of the most recently placed entry. Each new entry goes 21 pixels lower,
        /// or 65 pixels lower after an image.
        /// </summary>
        private int newloc;
        private int lblcount;
        private int piccount;
        private int lnkcount;
        /// <summary>
        /// Number of entries counted so far, including breaks and types that create no control.
        /// </summary>
        private int nextobject;

        /// <summary>
        /// Scratch values for scaling an image, used only within a single AddObject call.
        /// </summary>
        private double rx, ry, ratio;
        private int newx, newy;
        private int posx;

        /// <summary>
        /// Cleared by Reset and exposed through Finished.
        /// </summary>
        private bool ScrollFinished;

        public bool Finished
        {
            get
            {
                return ScrollFinished;
            }
        }

        public ScrollingBox()
        {
            InitializeComponent();

            // Double buffering keeps the children from flickering while they move every tick.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            // The designer enables the timer, so it is switched off here; scrolling begins only
            // when Start is called.
            tmrScroll.Enabled = false;
        }

        /// <summary>
        /// Adds a blank gap: 'B' or 'b' pushes the next entry 21 pixels further down and records
        /// 'B'. Any other character is ignored and takes no slot.
        /// </summary>
        public void AddObject(char type)
        {
            if (type == 'B' || type == 'b')
            {
                newloc += 21;
                controls[nextobject] = 'B';
                nextobject++;
            }
        }

        public void AddObject(char type, string text)
        {
            char prevobj = ' ';

            // The first entry of a set starts the stack at Height - 10. With a box 200 high, a
            // first label lands at 190 + 21 = 211, just below the visible area.
            if (nextobject > 0)
                prevobj = controls[nextobject - 1];
            else
            {
                prevobj = ' ';
                newloc = this.Height - 10;
            }

            // 'J', 'K', 'j', 'k' and unknown types create no control and leave their slot in
            // controls unset, but they still use up a slot.
            switch (type)
            {
                case 'L':
                case 'l':
                    label[lblcount] = new Label();
                    label[lblcount].Text = text;
                    // Lower-case 'l' gives a 10 pt regular label and upper-case 'L' an 11.5 pt
                    // bold one.
                    if (type == 'l')
                        label[lblcount].Font = new Font("Palatino Linotype", 10, FontStyle.Regular);
                    else
                        label[lblcount].Font = new Font("Palatino Linotype", 11.5f, FontStyle.Bold);
                    label[lblcount].AutoSize = false;
                    label[lblcount].Left = 0;
                    label[lblcount].Width = this.Width;
                    label[lblcount].TextAlign = ContentAlignment.MiddleCenter;
                    label[lblcount].ForeColor = Color.White;
                    label[lblcount].Visible = true;

                    // Both cases are recorded as upper-case 'L', so later walks only ever meet
                    // that form here.
                    controls[nextobject] = 'L';

                    // Images are scaled to at most 65 pixels high, so the entry after one is
                    // placed 65 lower instead of the usual 21.
                    if (prevobj == 'I')
                        newloc += 65;
                    else
                        newloc += 21;

                    label[lblcount].Top = newloc;

                    this.Controls.Add(label[lblcount]);

                    lblcount++;

                    break;
                case 'H':
                case 'h':
                    linklabel[lnkcount] = new LinkLabel();
                    linklabel[lnkcount].Text = text;
                    if (type == 'h')
                        linklabel[lnkcount].Font = new Font("Palatino Linotype", 9f, FontStyle.Regular);
                    else
                        linklabel[lnkcount].Font = new Font("Palatino Linotype", 10.5f, FontStyle.Regular);
                    linklabel[lnkcount].AutoSize = false;
                    linklabel[lnkcount].Left = 0;
                    linklabel[lnkcount].Width = this.Width;
                    linklabel[lnkcount].TextAlign = ContentAlignment.MiddleCenter;
                    linklabel[lnkcount].LinkColor = Color.White;
                    linklabel[lnkcount].VisitedLinkColor = Color.White;
                    // The link's own index is stored here so that link_LinkClicked can find it
                    // again.
                    linklabel[lnkcount].Tag = lnkcount;

                    controls[nextobject] = 'H';

                    //Add LinkClicked event handler
                    linklabel[lnkcount].LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);

                    if (prevobj == 'I')
                        newloc += 65;
                    else
                        newloc += 21;

                    linklabel[lnkcount].Top = newloc;

                    this.Controls.Add(linklabel[lnkcount]);

                    lnkcount++;

                    break;
                case 'I':
                case 'i':
                    picturebox[piccount] = new PictureBox();
                    picturebox[piccount].Image = Program.graphic.GetGraphic(text);
                    // Calculate the ratio
                    rx = (float)this.Width / picturebox[piccount].Image.Width;
                    ry = 65f / picturebox[piccount].Image.Height;
                    ratio = rx < ry ? rx : ry;
                    // Calculate the a new size using the ratio
                    newx = Convert.ToInt32(picturebox[piccount].Image.Width * ratio);
                    newy = Convert.ToInt32(picturebox[piccount].Image.Height * ratio);
                    posx = (this.Width - newx) / 2;
                    // Set the picBox's new dimensions and location
                    picturebox[piccount].Width = newx;
                    picturebox[piccount].Height = newy;
                    picturebox[piccount].Left = posx;
                    // Set the image in the picBox to be resized proportionally to the picturebox
                    picturebox[piccount].SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;

                    controls[nextobject] = 'I';

                    if (prevobj == 'I')
                        newloc += 65;
                    else
                        newloc += 21;

                    picturebox[piccount].Top = newloc;
                    this.Controls.Add(picturebox[piccount]);

                    piccount++;
                    break;
                case 'J':
                    break;
                case 'K':
                    break;
                case 'j':
                    break;
                case 'k':
                    break;
                default:
                    break;
            }

            // Every call counts here, even one that created nothing, so that slot still adds
            // spacing in Reset.
            nextobject++;
        }

        void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LinkLabel link = sender as LinkLabel; 

            // The link's text is what gets opened; the index in Tag selects which link label to
            // read it from.
            Program.general.OpenAddress(linklabel[Convert.ToInt32(link.Tag)].Text);
        }

        /// <summary>
        /// Empties the box. newloc is left as it is, because the next AddObject sees nextobject at
        /// 0 and restarts the stack from the box height.
        /// </summary>
        public void ClearObjects()
        {
            int i;

            // Disposing a control also takes it out of this box's Controls
            for (i = 0; i < lblcount; i++)
            {
                label[i].Dispose();
                label[i] = null;
            }

            lblcount = 0;

            for (i = 0; i < lnkcount; i++)
            {
                linklabel[i].Dispose();
                linklabel[i] = null;
            }

            lnkcount = 0;

            for (i = 0; i < piccount; i++)
            {
                picturebox[i].Dispose();
                picturebox[i] = null;
            }

            piccount = 0;

            // Only the used slots are blanked; ' ' matches no kind in the walks.
            for (i = 0; i < nextobject; i++)
                controls[i] = ' ';

            nextobject = 0;
        }

        /// <summary>
        /// Start and Stop only toggle the timer and leave positions alone, so Stop followed by
        /// Start resumes from the same place.
        /// </summary>
        public void Start()
        {
            tmrScroll.Enabled = true;
        }

        public void Stop()
        {
            tmrScroll.Enabled = false;
        }

        /// <summary>
        /// Stacks every entry below the bottom edge again, using the same spacing as AddObject but
        /// starting from Height - 20, so the first entry sits at Height + 1. Each entry finds its
        /// control by counting how many of its kind came before it.
        /// </summary>
        public void Reset()
        {
            int picturebox_count = 0;
            int label_count = 0;
            int linklabel_count = 0;
            char prevobj = ' ';
            
            newloc = this.Height - 20;

            ScrollFinished = false;

            for (int i = 0; i < nextobject; i++)
            {
                if (i > 0)
                    prevobj = controls[i - 1];

                // Spacing is applied before the switch, so breaks and empty slots still push later
                // entries down, just as they did when added.
                if (prevobj == 'I')
                    newloc += 65;
                else
                    newloc += 21;

                switch (controls[i])
                {
                    case 'J':
                        continue;
                    case 'K':
                        continue;
                    case 'j':
                        continue;
                    case 'k':
                        continue;
                    case 'I':
                    case 'i':
                        picturebox[picturebox_count].Top = newloc;
                        picturebox_count++;
                        continue;
                    case 'L':
                    case 'l':
                        label[label_count].Top = newloc;
                        label_count++;
                        continue;
                    case 'H':
                    case 'h':
                        linklabel[linklabel_count].Top = newloc;
                        linklabel_count++;
                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Moves every control up one pixel per tick, which is 20 pixels a second at the 50 ms
        /// interval. A control that has reached Top -71 stays there until Reset moves it back.
        /// </summary>
        private void tmrScroll_Tick(object sender, EventArgs e)
        {
            int picturebox_count = 0;
            int label_count = 0;
            int linklabel_count = 0;

            for (int i = 0; i < nextobject; i++)
            {
                // Separate counters map each entry to the nth control of its kind, as in Reset.
                switch (controls[i])
                {
                    case 'J':
                        continue;
                    case 'K':
                        continue;
                    case 'j':
                        continue;
                    case 'k':
                        continue;
                    case 'I':
                    case 'i':
                        if (picturebox[picturebox_count].Top >= -70)
                            picturebox[picturebox_count].Top = picturebox[picturebox_count].Top - 1;
                        picturebox_count++;
                        continue;
                    case 'L':
                    case 'l':
                        if (label[label_count].Top >= -70)
                            label[label_count].Top = label[label_count].Top - 1;
                        label_count++;
                        continue;
                    case 'H':
                    case 'h':
                        if (linklabel[linklabel_count].Top >= -70)
                            linklabel[linklabel_count].Top = linklabel[linklabel_count].Top - 1;
                        linklabel_count++;
                        continue;
                    default:
                        continue;
                }
            }

            // The last object shown decides when the scroll starts again; breaks and ignored
            // types after it show nothing
            int last = nextobject - 1;
            // Steps back past breaks and empty slots to the final entry that has a control.
            while (last > 0 && "IiLlHh".IndexOf(controls[last]) == -1)
                last--;

            // The final entry of its kind is also the last one created, so piccount - 1, lblcount
            // - 1 or lnkcount - 1 indexes it. The loop restarts once its top passes above -50,
            // before it would stop at -71.
            switch (controls[last])
            {
                case 'I':
                case 'i':
                    if (picturebox[piccount - 1].Top < -50)
                        Reset();
                    break;
                case 'L':
                case 'l':
                    if (label[lblcount - 1].Top < -50)
                        Reset();
                    break;
                case 'H':
                case 'h':
                    if (linklabel[lnkcount - 1].Top < -50)
                        Reset();
                    break;
                case 'J':
                    break;
                case 'K':
                    break;
                case 'j':
                    break;
                case 'k':
                    break;
            }
        }
    }
}
