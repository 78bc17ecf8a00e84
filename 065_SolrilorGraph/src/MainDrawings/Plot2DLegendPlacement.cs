/*
 * Names the positions a 2D plot legend can take, including None.
 */
namespace Solrilor.Graph.MainDrawings {
    public enum Plot2DLegendPlacement {
    None,
    TitleBar,
    XAxis,
    Right,
    Overlay,
}
}
