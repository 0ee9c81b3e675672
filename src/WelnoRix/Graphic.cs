using System;
using System.Drawing;
using System.IO;

namespace WelnoRix
{
    //----------> This Class Can:
    //
    // Load a picture or an icon from the Graphics folder
    //
    //----------------------------------------------------------

    class Graphic
    {
        private General general = new General();

        // Each call returns a new bitmap that the caller may change or dispose
        public Bitmap GetGraphic(string file)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Graphic", "GetGraphic", file, true);
            }

            return new Bitmap(Path.Combine(Path.Combine(general.ResourcePath, "Graphics"), file));
        }

        public Icon GetIcon(string file)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Graphic", "GetIcon", file, true);
            }

            return new Icon(Path.Combine(Path.Combine(general.ResourcePath, "Graphics"), file));
        }
    }
}
