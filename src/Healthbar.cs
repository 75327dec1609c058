using UnityEngine;
using UnityEngine.Events;

public class Healthbar : MonoBehaviour {

	public GameObject gameCam;

	// Use this for initialization
	void Start () {
		// Needs an object named exactly "GameCam" in the scene, otherwise Update fails on a null
		// reference.
		gameCam = GameObject.Find ("GameCam");
	}
	
	// Update is called once per frame
	void Update () {
		transform.LookAt (gameCam.transform.position);
	}
}
