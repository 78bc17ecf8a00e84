namespace Solrilor.Graph.Drawing
{
   /// <summary>
   ///    This struct contains all informations that are requested by performing a PointTest.
   /// </summary>
   /// <remarks>
   ///    The PointTestResult contains all informations that are the result of
   ///    a point test process.
   /// </remarks>
   public struct PointTestResult
   {
      /// <summary>
      /// Being a struct, a default instance has a null element, zero distance and zero
      /// dimensionality.
      /// </summary>
      private DrawingElement drawingElement;
      private double distance;
      /// <summary>
      /// Holds the value exposed by Dimensionality; the spelling of the field differs from the
      /// property name.
      /// </summary>
      private int dimenstionality;
      private object info;

      /// <summary>
      ///    Creates a new instance of this class.
      /// </summary>
      /// <param name="drawingElement">
      ///    The <see cref="DrawingElement"/> of the test result.
      /// </param>
      /// <param name="distance">
      ///    The minimum distance on that the drawingElement has been hit.
      /// </param>
      /// <param name="dimenstionality">
      ///    The dimenstionality of the test result that defines if the point is on the line or in the rectangle.
      /// </param>
      public PointTestResult(DrawingElement drawingElement, double distance, int dimenstionality)
         : this(drawingElement, distance, dimenstionality, null)
      {
      }

      /// <summary>
      ///    Creates a new instance of this class.
      /// </summary>
      /// <param name="drawingElement">
      ///    The <see cref="DrawingElement"/> of the test result.
      /// </param>
      /// <param name="distance">
      ///    The minimum distance on that the drawingElement has been hit.
      /// </param>
      /// <param name="dimenstionality">
      ///    The dimenstionality of the test result that defines if the point is on the line or in the rectangle.
      /// </param>
      /// <param name="info">
      ///    Additional informations about the test result.
      /// </param>
      /// <summary>
      ///    Where a hit lies relative to the element: inside its area or near it.
      /// </summary>
      public enum AreaType
      {
         External = 1,
         External_Near = 2
      }

      /// <summary>
      ///    Creates a new instance of this class with the area type as dimensionality.
      /// </summary>
      public PointTestResult(DrawingElement drawingElement, double distance, AreaType areaType)
         : this(drawingElement, distance, (int)areaType, null)
      {
      }

      public PointTestResult(DrawingElement drawingElement, double distance, int dimenstionality, object info)
      {
         // All four fields are assigned here because a struct constructor must initialise every
         // field before it returns.
         this.drawingElement = drawingElement;
         this.distance = distance;
         this.dimenstionality = dimenstionality;
         // May be null; the three-argument constructor passes null.
         this.info = info;
      }

      /// <summary>
      ///    Gets the <see cref="DrawingElement"/> of the test result.
      /// </summary>
      public DrawingElement DrawingElement
      {
         get { return this.drawingElement; }
      }

      /// <summary>
      ///    Gets the distance on that the drawingElement has been hit.
      /// </summary>
      public double Distance
      {
          get { return this.distance; }
      }

      /// <summary>
      ///    Gets the dimenstionality of the test result that defines if the point is on the line or in the rectangle.
      /// </summary>
      public int Dimensionality
      {
         get { return this.dimenstionality; }
      }

      /// <summary>
      ///    Gets the additional informations about the test result.
      /// </summary>
      public object Info
      {
          get { return this.info; }
      }
   }
}
