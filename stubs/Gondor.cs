// Stand-in for the graphing library (Agilent.Gondor.Base), which cannot be had here: a renderer is
// not rebuilt. These are the types the project names, with the members that are called on them.
namespace Agilent.Gondor.Base
{
    public interface IGrapher
    {
        IXYGraphProperties GetGraphProperties();
        IXYCurveProperties GetCurveProperties();
        void CreateGraph(IXYGraphProperties graphProperties);
        void AddPointToCurve(IXYGraphProperties graphProperties, IXYCurveProperties curveProperties, double xData, double yData);
    }

    public interface IXYCurveProperties
    {
    }

    public interface IGraphHostProperites
    {
    }

    public interface IXYGraphProperties
    {
    }

    public enum AxisType { LogLog }

    public enum GraphType { StaticGraph }

    public enum LedgendPosition { TopRight }

    public enum CurveColor { Brick }

    public enum SymbolType { None, Circle }

    public enum LineType { None }
}
