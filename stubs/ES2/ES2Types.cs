// Stand-in for Easy Save 2's ES2Types namespace: the scripts only name it in a using line.
namespace ES2Types
{
	internal class Placeholder
	{
	}
}
