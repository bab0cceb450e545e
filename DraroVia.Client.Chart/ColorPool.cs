/*
 * Supplies series colors from three fixed palettes of eight entries each. The caller's flags pick
 * the palette, and the index cycles through it, so any count of series gets a color.
 */
using System.Windows.Media;

namespace DraroVia.Client.Chart
{
    static class ColorPool
    {
        static readonly Color[] ColorList;
        static readonly Color[] ColorList2;
        static readonly Color[] ColorListStand;

        static ColorPool()
        {
            ColorList = new Color[]
            {
                Color.FromRgb(255, 255, 16),
                Color.FromRgb(132, 244, 255),
                Color.FromRgb(255, 000, 235),
                Color.FromRgb(068, 185, 037),
                Color.FromRgb(239, 158, 102),
                Color.FromRgb(100, 191, 235),
                Color.FromRgb(239, 102, 146),
                Color.FromRgb(176, 243, 200),
            };

            // Differs from ColorList only in its first four entries; the last four are the same
            // colors.
            ColorList2 = new Color[]
            {
                Color.FromRgb(237, 145, 64),
                Color.FromRgb(68, 148, 255),
                Color.FromRgb(255, 25, 251),
                Color.FromRgb(68, 169, 37),
                Color.FromRgb(239, 158, 102),
                Color.FromRgb(100, 191, 235),
                Color.FromRgb(239, 102, 146),
                Color.FromRgb(176, 243, 200),
            };

            // Holds the same RGB values as ColorList2 in the same order, with alpha 105 of 255, so
            // each color is partly transparent.
            ColorListStand = new Color[]
            {
                Color.FromArgb(105, 237, 145, 64),
                Color.FromArgb(105, 68, 148, 255),
                Color.FromArgb(105, 255, 25, 251),
                Color.FromArgb(105, 68, 169, 37),
                Color.FromArgb(105, 239, 158, 102),
                Color.FromArgb(105, 100, 191, 235),
                Color.FromArgb(105, 239, 102, 146),
                Color.FromArgb(105, 176, 243, 200),
            };
        }
        /// <summary>
        /// isstand takes priority, so whitebackend is ignored when isstand is true; with neither
        /// flag set the first palette is used.
        /// </summary>
        public static Color GetColorAtIndex(int i, bool whitebackend = false, bool isstand = false)
        {
            // The wrap uses ColorList's length, which equals the other two lists' length of eight;
            // for example, i = 10 picks index 2 in whichever palette is chosen.
            int wrapIndex = i % ColorList.Length;
            if (isstand)
                return ColorListStand[wrapIndex];
            else return (whitebackend ? ColorList2[wrapIndex] : ColorList[wrapIndex]);
        }
    }
}
