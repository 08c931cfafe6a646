/*
 * Slows the parent vehicle when a TrafficLight-tagged trigger enters from its left, which is ahead
 * since vehicles move toward smaller x. If the light reports no vehicle registered, this one is
 * registered and eased to zero.
 */
using UnityEngine;

public class VehichleDecelerator : MonoBehaviour
{
  Vehichle VScript;

	// Use this for initialization
	void Start ()
  {
    VScript = transform.parent.GetComponent<Vehichle>();
	}

  void OnEnable()
  {
    if (VScript == null)
    {
      VScript = transform.parent.GetComponent<Vehichle>();
    }
  }

  void OnTriggerEnter2D(Collider2D collider)
  {
    Transform tRoot = collider.transform;
    if (tRoot.position.x < this.transform.position.x)
    {
      if (tRoot.tag == "TrafficLight")
      {
        TrafficLight tL = tRoot.GetComponent<TrafficLight>();
        if (!tL.IsRegistered())
        {
          tL.RegisterVehicle(VScript);
          StartCoroutine(VScript.Decelerate(0.0f));
        }
      }
    }
  }
}
