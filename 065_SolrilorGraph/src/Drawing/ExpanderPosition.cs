namespace Solrilor.Graph.Drawing
{
   /// <summary>
   ///    Describes were the expanders of a drawing will be displayed.
   /// </summary>
   public enum ExpanderPosition
   {
      /// <summary>
      ///    The expander will be displayed at the top of the element.
      ///    Use this value for reaching a horizontal split process.
      /// </summary>
      Top,
      /// <summary>
      ///    The expander will be displayed at the bottom of the element.
      ///    Use this value for reaching a horizontal split process.
      /// </summary>
      Bottom,
      /// <summary>
      ///    The expander will be displayed at the left of the element.
      ///    Use this value for reaching a vertical split process.
      /// </summary>
      Left,
      /// <summary>
      ///    The expander will be displayed at the right of the element.
      ///    Use this value for reaching a vertical split process.
      /// </summary>
      Right
   }
}
