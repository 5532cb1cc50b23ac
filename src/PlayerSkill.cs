/// <summary>
/// Nine skill values: None, Magnet, and the Max and 2 gear variants.
/// </summary>
public enum PlayerSkill {
	None,
	Magnet,
	AllMax,
	BootsMax,
	HelmMax,
	ShieldMax,
	Boots2,
	Helm2,
	Shield2
}
