using System.Resources;

namespace Solrilor.VideoPlayer
{
	/// <summary>
	/// Texts of the video player (Resources.resx).
	/// </summary>
	internal static class Resources
	{
		private static readonly ResourceManager _resourceManager = new ResourceManager("Solrilor.VideoPlayer.Resources", typeof(Resources).Assembly);

		internal static string NoVLCAvailable { get { return _resourceManager.GetString("NoVLCAvailable"); } }
		internal static string Filename { get { return _resourceManager.GetString("Filename"); } }
		internal static string Duration { get { return _resourceManager.GetString("Duration"); } }
		internal static string Frames { get { return _resourceManager.GetString("Frames"); } }
		internal static string EventTime { get { return _resourceManager.GetString("EventTime"); } }
		internal static string Frame { get { return _resourceManager.GetString("Frame"); } }
	}
}
