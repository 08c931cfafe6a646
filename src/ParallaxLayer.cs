/*
 * Scrolls a row of instantiated segment prefabs leftward as an endless strip and tints them over
 * time. CreateSegments lays the copies side by side and collects their sprite, light and ad-spot
 * renderers. Update moves every segment each frame and wraps one that has fallen behind the camera
 * to just after LastFrontT. ChangeColor walks those sprites through the shared ColorList while
 * fading lights and switching street lamps at set steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParallaxLayer : MonoBehaviour
{
  int NumSegments;
  float SegW;
  Transform MainCameraT;
  float LayerW;
  /// <summary>
  /// Set by Freeze and cleared by UnFreeze; while set, segments neither move nor wrap, though
  /// ChangeColor keeps tinting.
  /// </summary>
  bool Frozen = false;
  Vector3 BackScrollV = Vector3.zero;
  List<Transform> SegTList = new List<Transform>();
  Transform LastFrontT;
  List<SpriteRenderer> SpriteRendererList = new List<SpriteRenderer>();
  List<LightFader> LightFaderList = new List<LightFader>();
  List<SpriteRenderer> AdSpotSRList = new List<SpriteRenderer>();
  public List<Color> ColorList;
  public float BreakProbability;
  bool ChangeColorRoutineRunning = false;

  void Awake()
  {
    MainCameraT = Camera.main.transform;
    // ColorList refers to the manager's own List object, not a copy.
    ColorList = ParallaxManager.Instance.ColorList;
  }

  void Update()
  {
    if (!Frozen) //stops layer movement
    {
      Transform tLeast = null;
      foreach (Transform segT in SegTList)
      {
        segT.position += BackScrollV * Time.deltaTime;
        // Only one segment wraps per frame: if several have passed the threshold, the last in list
        // order is taken and the rest wait for later frames.
        if (segT.position.x < MainCameraT.position.x - 16.0f)
        {
          tLeast = segT;
        }
      }

      // A segment has passed once it is more than 16 units left of the camera; with SegW 10 and
      // LastFrontT at x 50 it moves to 59.985.
      if (tLeast != null)
      {
        //Trim the overlap for better visual aspect
        tLeast.position = new Vector3(LastFrontT.position.x + SegW - 0.015f, tLeast.position.y, tLeast.position.z); 

        //Set the visibility
        if (BreakProbability > 0.0f)
        {
          // Visible when a roll in [0,1] beats BreakProbability and the beach is off, so 0.3 shows
          // about 70% of wraps; at 0 the segment keeps its state.
          tLeast.GetComponent<ParallaxSegment>().TurnVisibility(Random.Range(0.0f, 1.0f) > BreakProbability && !ParallaxManager.Instance.IsBeachOn);
        }

        LastFrontT = tLeast;
      }
    }
  }

  //prefab - n segments
  public void CreateSegments(List<GameObject> prefabList, int nSegs, float x, float backScrollSpeed, float breakProb)
  {
    // Each of nSegs rounds instantiates every prefab once, so 6 rounds of two prefabs give 12
    // segments; the negative velocity scrolls them left.
    NumSegments = nSegs;
    BackScrollV = new Vector3(-backScrollSpeed, 0.0f, 0.0f);
    BreakProbability = breakProb;
    SegTList.Clear();
    for (int i = 0; i < NumSegments; ++i)
    {
      foreach (GameObject prefab in prefabList)
      {
        GameObject obj = Instantiate(prefab);
        obj.transform.position = new Vector3(x, obj.transform.position.y, obj.transform.position.z);
        obj.transform.parent = this.transform;
        SegTList.Add(obj.transform);

        //sprite
        Transform sprT = obj.transform.FindChild("img");
        if (sprT)
        {
          SpriteRendererList.Add(sprT.GetComponent<SpriteRenderer>());
        }

        //lights
        Transform lightT = obj.transform.FindChild("lights");
        if (lightT)
        {
          LightFaderList.Add(lightT.GetComponent<LightFader>());
        }

        //adspot
        Transform adT = obj.transform.FindChild("adspot");
        if (adT)
        {
          AdSpotSRList.Add(adT.GetComponent<SpriteRenderer>());
        }

        LastFrontT = obj.transform;

        //declaration of segW done for any child renderer
        foreach (Transform child in prefab.transform)
        {
          Renderer r = child.GetComponent<Renderer>();
          if (r != null)
          {
            // World width of the prefab's first child renderer times the instance's x scale; with
            // no renderer, SegW keeps its earlier value.
            SegW = r.bounds.size.x * obj.transform.localScale.x;
            break;
          }
        }

        // With SegW 10, copies start at x, x+9.9, x+19.8, overlapping by 0.1, while LayerW adds
        // full widths.
        x += SegW - 0.1f; LayerW += SegW;

        //inivisiblize cloud sprite
        Transform cloudSprT = obj.transform.FindChild("img_cloud");
        if (cloudSprT != null)
        {
          cloudSprT.gameObject.SetActive(false);
        }
      }
    }

    // Wraps any segment already past the threshold before the first frame.
    Update();
  }

  public void Freeze()
  {
    Frozen = true;
  }

  public void UnFreeze()
  {
    Frozen = false;
  }

  public IEnumerator ChangeColor()
  {
    if (!ChangeColorRoutineRunning)
    {
      ChangeColorRoutineRunning = true;
      float t = 0.0f;
      // One 20-second blend per adjacent color pair, so 7 colors give 6 steps and 120 seconds;
      // step 5 runs only with at least 7 colors.
      for (int i = 0; i < ColorList.Count - 1; ++i)
      {
        switch (i)
        {
          case 0:
            foreach (LightFader lF in LightFaderList)
            {
              StartCoroutine(lF.FadeInTo(0.0f, 3.0f));
            }
            break;
          case 1:
            StreetLamp.TurnLamps(false);
            break;
          case 2:
            break;
          case 3:
            break;
          case 4:
            break;
          case 5:
            foreach (LightFader lF in LightFaderList)
            {
              StartCoroutine(lF.FadeInTo(1.0f, 3.0f));
            }
            StreetLamp.TurnLamps(true);
            break;
        }

        t = 0.0f;
        float dur = 20.0f;
        Color startColor = ColorList[i];
        Color endColor = ColorList[i + 1];
        while (t < dur)
        {
          foreach (SpriteRenderer sR in SpriteRendererList)
          {
            sR.color = Color.Lerp(startColor, endColor, t / dur);
          }

          t += Time.deltaTime;
          yield return null;
        }
      }

      ChangeColorRoutineRunning = false;
    }
  }

  public void SetAdSpotSprites(Sprite spr)
  {
    foreach(SpriteRenderer sr in AdSpotSRList)
    {
      sr.sprite = spr;
    }
  }
}
