/*
 * Replaces this object with its sibling objects tagged triggerAnimEnd: those siblings are
 * activated, then this object is deactivated.
 */
using UnityEngine;

internal class AnimMatController : MonoBehaviour
{
	private void ReplaceWithAnimEnd()
	{
		foreach (object obj in base.transform.parent)
		{
			Transform transform = (Transform)obj;
			if (transform.tag == "triggerAnimEnd")
			{
				transform.gameObject.SetActive(true);
			}
		}
		base.gameObject.SetActive(false);
	}
}
