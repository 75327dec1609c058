/*
 * Shows or hides the fog by switching its own GameObject on or off.
 */
using UnityEngine;

public class Fog_Control : MonoBehaviour
{

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public void EnableFog(bool on = true)
	{
		gameObject.SetActive(on);
	}
}
