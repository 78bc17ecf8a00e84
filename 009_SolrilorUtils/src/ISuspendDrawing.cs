namespace Solrilor.Utils
{
	/// <summary>
	/// An object whose repainting can be held back while many changes are made.
	/// </summary>
	public interface ISuspendDrawing
	{
		void SuspendDrawing();

		void ResumeDrawing();

		/// <param name="refresh">if true the object is repainted at once</param>
		void ResumeDrawing(bool refresh);
	}
}
