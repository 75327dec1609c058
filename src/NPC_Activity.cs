/*
 * Settings placed on a path node object and read by NPC.Initialize: how long the activity lasts
 * and which animator trigger starts it.
 */
using UnityEngine;
using UnityEngine.Events;

public class NPC_Activity : MonoBehaviour {

	public float time;
	public int animIndex;
	public string anim;
}
