/// <summary>
/// Holds one build's settings: a version string, a target Platform, a bundle ID, a product SKU
/// prefix and IDs for outside services.
/// </summary>
public class AppConfig {
	public string version;
	public Platform platform;
	public string bundleID;
	public string productSKUPrefix;
	public string googleGameServicesID;
	public string facebookID;
	public string facebookNamespace;
}
