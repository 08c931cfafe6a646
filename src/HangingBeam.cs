using UnityEngine;

/// <summary>
/// What a beam or a wreck ball hangs from. The piece that broke off is destroyed at the next break.
/// </summary>
public class HangingBeam : MonoBehaviour
{
	GameObject Broken;

	public GameObject BrokenObject
	{
		get { return Broken; }
		set
		{
			if (Broken && Broken != value)
				Destroy(Broken);
			Broken = value;
		}
	}
}
