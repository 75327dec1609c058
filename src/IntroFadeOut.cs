/*
 * Fades an object out as the CameraPilot's pilot transform moves away from it. Nothing happens
 * until the pilot first comes within distanceStartFade; from then on the material's _fade and
 * _strength follow the distance between the two thresholds, and the object is destroyed once the
 * distance passes distanceEndFade.
 */
using UnityEngine;
using UnityEngine.Events;

public class IntroFadeOut : MonoBehaviour {

	Transform camPilot;
	public float distanceStartFade;
	public float distanceEndFade;
	float fadeSize;

	public float distance;
	Material mat;

	bool active;

	// Use this for initialization
	void Start () {
		camPilot = InstanceFinder.Find<CameraPilot>().pilotTransform;
		mat = transform.GetComponent<Renderer>().material;

		fadeSize = distanceEndFade - distanceStartFade;
	}
	
	// Update is called once per frame
	void Update () {

		distance = Vector3.Distance(camPilot.position, transform.position);
		if (active) 
		{
			if (distance > distanceEndFade) 
			{
				DestroyImmediate(transform.gameObject);
			} else if (distance > distanceStartFade) 
			{
				// With start 10, end 20 and distance 15, newPow is 0.5, giving _fade 0.5 and
				// _strength 0.75.
				var newPow = (distance - distanceStartFade) / fadeSize;
				mat.SetFloat("_fade", 1 - newPow);
				mat.SetFloat("_strength", 1.5f * newPow);
			}
		} else 
		{
			if (distance < distanceStartFade) 
			{
				active = true;
			}
		}
	}
}
