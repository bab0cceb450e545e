using System.Media;

namespace DraroVia.Client.Chart
{
    static class ColorPool
    {
        static readonly System.Windows.Media.Color[] ColorList;
        static readonly System.Windows.Media.Color[] ColorList2;
        static readonly System.Windows.Media.Color[] ColorListStand;

        static ColorPool()
        {
            ColorList = new System.Windows.Media.Color[]
            {
                System.Windows.Media.Color.FromRgb(255, 255, 16),
                System.Windows.Media.Color.FromRgb(132, 244, 255),
                System.Windows.Media.Color.FromRgb(255, 000, 235),
                System.Windows.Media.Color.FromRgb(068, 185, 037),
                System.Windows.Media.Color.FromRgb(239, 158, 102),
                System.Windows.Media.Color.FromRgb(100, 191, 235),
                System.Windows.Media.Color.FromRgb(239, 102, 146),
                System.Windows.Media.Color.FromRgb(176, 243, 200),
            };

            // This set is for white backgrounds. The stand set below reuses these RGB values with
            // alpha 105, so the same index gives a matching translucent colour.
            ColorList2 = new System.Windows.Media.Color[]
            {
                System.Windows.Media.Color.FromRgb(237, 145, 64),
                System.Windows.Media.Color.FromRgb(68, 148, 255),
                System.Windows.Media.Color.FromRgb(255, 25, 251),
                System.Windows.Media.Color.FromRgb(68, 169, 37),
                System.Windows.Media.Color.FromRgb(239, 158, 102),
                System.Windows.Media.Color.FromRgb(100, 191, 235),
                System.Windows.Media.Color.FromRgb(239, 102, 146),
                System.Windows.Media.Color.FromRgb(176, 243, 200),
            };

            ColorListStand = new System.Windows.Media.Color[]
            {
                System.Windows.Media.Color.FromArgb(105, 237, 145, 64),
                System.Windows.Media.Color.FromArgb(105, 68, 148, 255),
                System.Windows.Media.Color.FromArgb(105, 255, 25, 251),
                System.Windows.Media.Color.FromArgb(105, 68, 169, 37),
                System.Windows.Media.Color.FromArgb(105, 239, 158, 102),
                System.Windows.Media.Color.FromArgb(105, 100, 191, 235),
                System.Windows.Media.Color.FromArgb(105, 239, 102, 146),
                System.Windows.Media.Color.FromArgb(105, 176, 243, 200),
            };
        }
        /// <summary>
        /// All three arrays must stay the same length, because the index wraps on ColorList alone.
        /// i must be non-negative, since a negative remainder would be an invalid index. Index 9
        /// wraps to 1.
        /// </summary>
        public static System.Windows.Media.Color GetColorAtIndex(int i, bool whitebackend = false, bool isstand = false)
        {
            int wrapIndex = i % ColorList.Length;
            // isstand takes precedence, so whitebackend is ignored whenever isstand is true.
            if (isstand)
                return ColorListStand[wrapIndex];
            else return (whitebackend ? ColorList2[wrapIndex] : ColorList[wrapIndex]);
        }
    }
}
