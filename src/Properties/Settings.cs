using System.Configuration;

namespace MusicTool.Properties {
	/// <summary>
	/// The application's settings; Launcher reads the UI culture from here.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase {
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default {
			get { return defaultInstance; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("en-US")]
		public string Culture {
			get { return (string)this["Culture"]; }
		}
	}
}
