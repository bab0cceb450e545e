// Stand-in for the LightningChart WPF chart renderer: the chart control. It draws nothing.
using System.Windows.Controls;
using System.Windows.Markup;
using Arction.Wpf.SemibindableCharting.Views.ViewXY;

[assembly: XmlnsDefinition("http://schemas.arction.com/semibindablecharting/ultimate/", "Arction.Wpf.SemibindableCharting")]
[assembly: XmlnsDefinition("http://schemas.arction.com/semibindablecharting/ultimate/", "Arction.Wpf.SemibindableCharting.Views.ViewXY")]
[assembly: XmlnsDefinition("http://schemas.arction.com/semibindablecharting/ultimate/", "Arction.Wpf.SemibindableCharting.Axes")]

namespace Arction.Wpf.SemibindableCharting
{
    public class LightningChartUltimate : Control
    {
        /// <summary>
        /// The licence check: the key is kept, and the stand-in accepts none.
        /// </summary>
        public static void SetDeploymentKey(string key)
        {
            DeploymentKey = key;
        }

        internal static string DeploymentKey { get; private set; }

        public ViewXY ViewXY { get; set; }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        /// <summary>
        /// Nothing was rendered, so there is no image to save.
        /// </summary>
        public bool SaveToFile(string path)
        {
            return false;
        }
    }
}
