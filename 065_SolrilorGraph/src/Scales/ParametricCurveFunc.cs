using System.Drawing;

namespace Solrilor.Graph.Scales {
    /// <summary>
    /// Evaluates a parametric curve
    /// </summary>
    /// <param name="t">curve parameter, usually time (s)</param>
    /// <returns>PointF on the required curve for t</returns>
    public delegate PointF ParametricCurveFunc(double t);
}
