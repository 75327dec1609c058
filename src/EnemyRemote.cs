/*
 * Drives a scripted enemy by how far the CameraPilot has advanced along its nodes: from
 * activateOnNode it walks forward on the floor with an optional repeating agro animation, three
 * nodes later it stands still, and five nodes later it destroys itself. Start must run first so
 * camPilot and animator are set.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyRemote : MonoBehaviour {

	public int activateOnNode;

	CameraPilot camPilot;
	Animator animator;

	public float walkSpeed;
	public float agroTime;
	float startTime;

	/// <summary>
	/// Floor collision uses only layer 8.
	/// </summary>
	LayerMask maskFloorCol = 1 << 8;
	RaycastHit colHit = new RaycastHit();
	/// <summary>
	/// The floor line cast runs from 10 units above to 10 units below the enemy.
	/// </summary>
	Vector3 colGoal = new Vector3 (0, 10, 0);

	// Use this for initialization
	void Start () {
		camPilot = InstanceFinder.Find<CameraPilot>();
		animator = GetComponent<Animator>();
	}

	bool agro;
	float agroStart;
	
	// Update is called once per frame
	void Update () {

		// Thresholds are tested highest first; with activateOnNode 2, node 7 or more destroys,
		// nodes 5 and 6 stop it, nodes 2 to 4 let it act.
		if (camPilot.nodeIndex >= activateOnNode+5)
		{
			Destroy(gameObject);
		} else if(camPilot.nodeIndex >= activateOnNode+3)
		{
			animator.SetFloat("speed", 0);
			animator.SetFloat("walkType", 0);
			walkSpeed = 0;
		}
		else if (camPilot.nodeIndex >= activateOnNode)
		{
			// A zero agroTime disables the agro animation; startTime starts at 0, so the first
			// agro fires once Time.time exceeds agroTime.
			if (agroTime > 0)
			{
				if (Time.time - startTime > agroTime)
				{
					startTime = Time.time;
					agroStart = Time.time;
					agro = true;
					animator.SetFloat("speed", 0);
					animator.SetFloat("walkType", 0);
					animator.SetTrigger("agro");
				}
			}

			if (agro)
			{
				// Movement stays frozen for one second after an agro before walking resumes.
				if (Time.time - agroStart > 1)
				{
					agro = false;

					if (walkSpeed > 0)
					{
						animator.SetFloat("speed", walkSpeed);
						animator.SetFloat("walkType", walkSpeed * 0.5f);
					}

				}
			}
			else
				if (walkSpeed > 0)
				{
					animator.SetFloat("speed", walkSpeed);
					animator.SetFloat("walkType", walkSpeed * 0.5f);

					// The enemy is snapped to the floor height before being pushed forward at
					// walkSpeed units per second.
					if (Physics.Linecast(transform.position + colGoal, transform.position - colGoal, out colHit, maskFloorCol))
					{
						transform.position = new Vector3(transform.position.x, colHit.point.y, transform.position.z);
					}

					transform.position += transform.forward * walkSpeed * Time.deltaTime;
				}
		}
	}

	public void eventFootStep()
	{

	}
}
