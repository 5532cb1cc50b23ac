public enum Platform {
	Android,
	AmazonStore,
	// The same platform under its other name.
	AMAZON = AmazonStore
}
