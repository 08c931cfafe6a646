/// <summary>
/// The power-ups; Player.SetPickUpPower takes one. GenerickPickUpStart is the magnet.
/// </summary>
public class PickUp
{
	public enum Type
	{
		TwoX,
		ThreeX,
		GenerickPickUpStart,
		Jet,
		Car,
	}
}
