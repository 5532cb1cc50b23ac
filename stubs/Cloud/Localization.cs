// Stand-in for the Cloud.Localization namespace: the scripts only name it in a using line.
namespace Cloud.Localization
{
	internal class Placeholder
	{
	}
}
