/*
 * Empty component; Start and Update do nothing.
 */
using UnityEngine;

public class MSFArenaController : MonoBehaviour {
	
	
	void Start () {
	
	}
	

	void Update () {
	
	}
}
