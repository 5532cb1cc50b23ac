/// <summary>
/// Kinds of payment a price can be set in, used for character and continue prices.
/// </summary>
public enum CurrencyType {
	Coin,
	Gem,
	IAP,
	Friends
}
