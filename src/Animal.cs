/// <summary>
/// An animal on the road, the enemy the player meets; a hit knocks it out of play.
/// </summary>
public class Animal : PoolableObject
{
	public void HandleJetHit()
	{
		ReturnToPool();
	}
}
