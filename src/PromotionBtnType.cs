/// <summary>
/// Five promotion button kinds, from Character to Consumable, numbered from zero.
/// </summary>
public enum PromotionBtnType {
	Character,
	CharacterUpgrade,
	Store,
	IAP,
	Consumable
}
