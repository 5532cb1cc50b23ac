/// <summary>
/// Serves one static AppConfig built with fixed values, and returns that same instance on every
/// call, so a change made by one caller is seen by all.
/// </summary>
public class AppConfigController {
	static AppConfig _currentAppConfig = new AppConfig {
		version = "1.0.0",
		platform = Platform.Android,
		bundleID = "com.example.endlessrunner",
		productSKUPrefix = "com.example.endlessrunner.",
		googleGameServicesID = "000000000001",
		facebookID = "100000000000001",
		facebookNamespace = "endlessrunner"
	};

	public static AppConfig GetCurrentAppConfig(){
		return _currentAppConfig;
	}
}
