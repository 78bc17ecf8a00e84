using System.Drawing;



namespace Solrilor.Graph.Drawing
{
   /// <summary>
   ///    This class provides all information that are used in a PointTest.
   /// </summary>
   /// <remarks>
   ///    The PointTestContext collects the required information that are used while 
   ///    processing an hit test. These informations are the coordinates of the mouse and
   ///    its <see cref="Solrilor.Graph.Drawing.MouseAction"/>.
   /// </remarks>
   public class PointTestContext
   {
      /// <summary>
      /// Coordinates and state are set once in the constructor and are read-only afterwards.
      /// </summary>
      private float _x;
      private float _y;
      private MouseAction _state;


      /// <summary>
      ///    Creates a new instance of this class. 
      /// </summary>
      /// <param name="x">The x coordinate of the current mouse position.</param>
      /// <param name="y">The y coordinate of the current mouse position.</param>
      /// <param name="state">Provides information about the state of mouse.</param>
      public PointTestContext(float x, float y, MouseAction state)
      {         
         this.X = x;
         this.Y = y;
         this.State = state;
      }

        /// <summary>
        ///    Gets the x mouse coordinate of the point test context.
        /// </summary>
        public float X
        {
            get { return _x; }
            private set { _x = value; }
        }

        /// <summary>
        ///    Gets the y mouse coordinate of the point test context.
        /// </summary>
        public float Y
        {
            get { return _y; }
            private set { _y = value; }
        }
        /// <summary>
        /// Built on each call from X and Y.
        /// </summary>
        public PointF Point
        {
            get { return new PointF(X, Y); }
        }

        public MouseAction State
        {
            get { return _state; }
            private set { _state = value; }
        }
    }
}
