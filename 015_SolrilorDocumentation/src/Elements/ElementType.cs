/*
 * Lists the element kinds AddElementCommand can create; None and any unlisted value make its
 * Execute throw.
 */
using System;

namespace Solrilor.Documentation.Elements
{
    public enum ElementType
    {
        None,
        YT,
        FFT,
        Zoom,
        XY,
        Marker,
        ScalarA,
        ScalarB,
        Harmonics,
        VideoPlayer,
        TextEditor,
        Image,
        RecLog,
        Attribute,
        Template,
        Line,
        Rectangle
    }
}
