/// <summary>
/// The dealers by their index in "unlockedDealers" and gameController.activeDealer. Raner, the
/// undead dealer of rope and bone sounds, is dealer 2.
/// </summary>
public enum Dealers {
	Raner = 2
}
