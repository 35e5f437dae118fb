using System.IO;

namespace PubgCompanion.Droid
{
	/// <summary>
	/// Local files of the app in the personal folder.
	/// </summary>
	public static class FileAccessHelper
	{
		/// <summary>
		/// The path of the file in the personal folder; on first use it is copied there from the app's
		/// assets.
		/// </summary>
		public static string GetLocalFilePath(string filename)
		{
			var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), filename);

			if (!File.Exists(path))
			{
				using (var asset = Android.App.Application.Context.Assets.Open(filename))
				using (var file = File.Create(path))
					asset.CopyTo(file);
			}
			return path;
		}
	}
}
