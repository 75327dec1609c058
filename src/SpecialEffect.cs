/*
 * Animates the material value _dynamic on goEffect from startValue at speedValue per second, and
 * plays an optional particle system. StartEffect must run first, since it switches the effect on
 * and fetches the material that Update writes to.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpecialEffect : MonoBehaviour {

	public GameObject goEffect;
	public ParticleSystem particleEffect;
	Material dynamicMat;

	public float startValue;
	public float endValue;
	public float speedValue;

	public float value;
	public bool active;
	
	// Update is called once per frame
	void Update () {

		if (active)
		{
			value += speedValue * Time.deltaTime;
			// The effect ends when value drops below endValue, so it counts downward: start 1, end
			// 0 and speed -2 finish after about half a second.
			if (value < endValue)
			{
				active = false;
			} else
			{
				dynamicMat.SetFloat("_dynamic", value);
			}
		}
	}

	public void StartEffect()
	{
		active = true;

		// Shadows are switched off on the effect's renderer before the material is reset to 0.
		goEffect.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		dynamicMat = goEffect.GetComponent<Renderer>().material;
		dynamicMat.SetFloat("_dynamic", 0);

		value = startValue;

        if (particleEffect != null)
        {
			particleEffect.GetComponent<ParticleSystem>().Play();
		}
	}
}
