/// <summary>
/// Where a share went: Facebook, Twitter, or Other.
/// </summary>
public enum ShateActivityType
{
	Facebook,
	Twitter,
	Other
}
