public class Currency {
	// Same order as CurrencyType.
	public enum type {
		coin,
		gem
	}
}
