/*
 * Adds HingeJoint2D components from this plank to link rigidbodies, with anchors measured from its
 * MidTop child, and records each anchor pair so that RefreshHingeJoints can reapply them. Process,
 * run after the joints are added, centres a single joint that lies almost under MidTop.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoodPlank : MonoBehaviour
{
  int NumHingeJoints = 0;
  Transform midTopT;

  List<HingeJoint2D> HingeJointList = new List<HingeJoint2D>();
  List<Vector2> AnchorList = new List<Vector2>();
  List<Vector2> ConnectedAnchorList = new List<Vector2>();

	void Update ()
  {
	}

  public void RefreshHingeJoints()
  {
    for (int i = 0; i < HingeJointList.Count; ++i)
    {
      HingeJoint2D joint = HingeJointList[i];
      joint.anchor = AnchorList[i];
      joint.connectedAnchor = ConnectedAnchorList[i];
    }
  }

  public void AddHingeJoint(Vector3 p, GameObject link, bool midJoint)
  {
    HingeJoint2D hj = gameObject.AddComponent<HingeJoint2D>();
    hj.connectedBody = link.GetComponent<Rigidbody2D>();
    hj.autoConfigureConnectedAnchor = false;
    midTopT = transform.FindChild("MidTop");

    //x
    float d = (p - midTopT.position).magnitude / transform.localScale.x;
    // d is the full distance from MidTop in local units, made negative when p is left of it: 0.5
    // world units right at x scale 2 gives 0.25.
    if (p.x < midTopT.position.x)
    {
      d = -d;
    }

    float dx = d; float dy = 0.0f;

    // Mid joints hang from a fixed point at (0, 2.52) whatever p is; others use the signed offset
    // at height 0.3.
    if (midJoint)
    {
      dx = 0.0f;
      dy = 2.52f;
      hj.connectedAnchor = new Vector2(0.0f, -0.6f);
    }
    else
    {
      dy = 0.3f;
      hj.connectedAnchor = new Vector2(0.0f, 0.2f);
    }

    hj.anchor = new Vector2(dx, dy);

    AnchorList.Add(hj.anchor); ConnectedAnchorList.Add(hj.connectedAnchor);

    HingeJointList.Add(hj);
    NumHingeJoints++;
  }

  public void Process()
  {
    if (NumHingeJoints == 1)
    {
      Vector2 a = gameObject.GetComponent<HingeJoint2D>().anchor;

      // An offset under 0.08, such as x 0.05, snaps to 0, and AnchorList is updated too so a
      // refresh keeps it.
      if (Mathf.Abs(a.x) < 0.08f)
      {
        gameObject.GetComponent<HingeJoint2D>().anchor = new Vector2(0.0f, a.y);
        AnchorList[0] = new Vector2(0.0f, a.y);
      }
    }
  }
}
