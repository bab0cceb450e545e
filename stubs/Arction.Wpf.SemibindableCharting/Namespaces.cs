// Stand-in for the LightningChart WPF chart renderer: namespaces that the chart code imports and
// takes nothing from. A namespace exists only through a type, so each holds an empty one.
namespace Arction.Wpf.SemibindableCharting.Annotations
{
    static class NamespaceMark
    {
    }
}

namespace Arction.Wpf.SemibindableCharting.LegendBoxBuilders
{
    static class NamespaceMark
    {
    }
}

namespace Arction.Wpf.SemibindableCharting.ColorBands
{
    static class NamespaceMark
    {
    }
}

namespace Arction.Wpf.SemibindableCharting.ChartOperators
{
    static class NamespaceMark
    {
    }
}
