/*
 * Sets the sprite's alpha to zero in Awake, and FadeInTo blends its color from the current alpha
 * toward a target alpha over a set duration, one step per frame.
 */
using UnityEngine;
using System.Collections;

public class LightFader : MonoBehaviour
{
  SpriteRenderer SR;

  void Awake()
  {
    SR = GetComponent<SpriteRenderer>();
    SR.color = new Color(SR.color.r, SR.color.g, SR.color.b, 0.0f);
  }
	
  public IEnumerator FadeInTo(float max, float dur)
  {
    Color startColor = SR.color;
    Color endColor = new Color(startColor.r, startColor.g, startColor.b, max);
    float t = 0.0f;
    while (t < dur)
    {
      SR.color = Color.Lerp(startColor, endColor, t / dur);
      t += Time.deltaTime;
      yield return null;
    }
  }
}
