/*
 * Acts on triggers entering from the left, ahead of the parent vehicle. A TrafficLight-tagged one
 * registers the vehicle and stops it at once, while a VStopper-tagged one on another vehicle links
 * the two into a queue through WarnCollisionAhead.
 */
using UnityEngine;

public class VehichleStopper : MonoBehaviour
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
        tRoot.GetComponent<TrafficLight>().RegisterVehicle(VScript);
        VScript.StopAtTrafficSignal();
      }
      else if (tRoot.tag == "VStopper")
      {
        Vehichle v = tRoot.parent.GetComponent<Vehichle>();
        if (v)
        {
          VScript.WarnCollisionAhead(v);
        }
      }
    }
  }
}
