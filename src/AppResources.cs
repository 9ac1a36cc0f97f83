/*
 * Exposes the program's localized strings, images and icon as static methods, each a single lookup
 * by a fixed key in one shared ResourceManager. Strings come from GetString and so follow the
 * current UI culture, falling back to neutral resources. Images and the icon come from GetObject
 * and are cast to their types. Some keys differ from the method names, such as StopName reading
 * the key "Stop".
 */
using System.Drawing;
using System.Resources;

/// <summary>
/// The program's texts and pictures, read from AppResources.resx.
/// </summary>
static class AppResources {
	/// <summary>
	/// The base name "AppResources" is resolved in this class's assembly, and every accessor below
	/// shares this manager; a missing key makes GetString return null rather than throw.
	/// </summary>
	private static readonly ResourceManager manager = new ResourceManager("AppResources", typeof(AppResources).Assembly);

	internal static string FailureMessage() { return manager.GetString("FailureMessage"); }
	internal static string EmptyAudioMessage() { return manager.GetString("EmptyAudioMessage"); }
	internal static string ToolFailedMessage() { return manager.GetString("ToolFailedMessage"); }
	internal static string StopName() { return manager.GetString("Stop"); }
	internal static string CanPreludeName() { return manager.GetString("CanPrelude"); }
	internal static string NeedPreludeName() { return manager.GetString("NeedPrelude"); }
	internal static string DanceName() { return manager.GetString("Dance"); }
	internal static string CalmDanceName() { return manager.GetString("CalmDance"); }
	internal static string SuperDanceName() { return manager.GetString("SuperDance"); }
	internal static string AudioFilter() { return manager.GetString("AudioFilter"); }
	internal static string AllFilesFilter() { return manager.GetString("AllFilesFilter"); }
	internal static string OverwritePrompt() { return manager.GetString("OverwritePrompt"); }
	internal static string TooShortMessage() { return manager.GetString("TooShortMessage"); }
	internal static string NoMarksMessage() { return manager.GetString("NoMarksMessage"); }
	internal static string SecondsUnit() { return manager.GetString("SecondsUnit"); }
	internal static string DeleteSongPrompt() { return manager.GetString("DeleteSongPrompt"); }
	internal static string DeleteMarkPrompt() { return manager.GetString("DeleteMarkPrompt"); }
	/// <summary>
	/// The cast throws if the stored object is not an Image, while a missing resource comes back as
	/// null.
	/// </summary>
	internal static Image PreviewImage() { return (Image)manager.GetObject("PreviewImage"); }
	internal static Image StopImage() { return (Image)manager.GetObject("StopImage"); }
	internal static Image PlayImage() { return (Image)manager.GetObject("PlayImage"); }
	internal static Icon AppIcon() { return (Icon)manager.GetObject("AppIcon"); }
}
