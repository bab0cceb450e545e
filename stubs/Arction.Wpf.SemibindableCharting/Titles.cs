// Stand-in for the LightningChart WPF chart renderer: the label of an event marker.
using System.Windows.Media;

namespace Arction.Wpf.SemibindableCharting.Titles
{
    public class EventMarkerTitle
    {
        public EventMarkerTitle(object owner, string text, AlignmentHorizontal alignmentHorizontal, AlignmentVertical alignmentVertical,
            WpfFont font, Color color, int offsetX = 0, int offsetY = 0, object shadow = null)
        {
            Text = text;
            Color = color;
        }

        public string Text { get; set; }
        public Color Color { get; set; }
        public bool Visible { get; set; }
    }
}
