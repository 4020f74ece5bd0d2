/*
 * Moves a networked player by tilt. For the local player, Update reads device acceleration into
 * iPx and iPz, and FixedUpdate turns that input into a camera-relative rigidbody move. Pressing
 * Space sends a command that the server echoes to clients as a log RPC. On the server, leaving a
 * trigger tagged Ring is logged.
 */
using UnityEngine;
using UnityEngine.Networking;
public partial class MiniPlayer : NetworkBehaviour {

	public float iPx;
	public float iPz;

	public MSFServerManager msfManager;
	public float moveForce = 3f;
	[HideInInspector]
	public Rigidbody rigid;
	public bool isMoving;

	private int cd = 1;

	private bool ableDoNext = true;

	public bool enableMove = true;

	private float durationAmount = 0;
	private int collisionCount = 0;

	void Awake ()
	{
		rigid = GetComponent <Rigidbody> ();

		if(isLocalPlayer){
			msfManager = FindObjectOfType(typeof(MSFServerManager)) as MSFServerManager;
		}

	}
	
	void Update ()
	{
		if(!isLocalPlayer)
			return;

		if(enableMove){
			Vector3 acc = Input.acceleration;
			Vector3 acceleration =  GameBattleController.FixAcceleration  (acc);
			// X comes from the raw acceleration, and Z comes from the y of
			// GameBattleController.FixAcceleration's result.
			float pointposX = acc.x;
			float pointposZ = acceleration.y;
            iPx = pointposX;
            iPz = pointposZ;
		}
		if(Input.GetKeyDown(KeyCode.Space)){
			CmdLocal();
		}
	}

	[Command]
	void CmdLocal(){
		RpcLocal ();
	}

	[ClientRpc]
	void RpcLocal(){
		Debug.Log("is local player ? "+isLocalPlayer);
	}
	void FixedUpdate ()
	{
		if(!isLocalPlayer)
			return;

		if(enableMove){
			Move ();
		}

	}

	void Move ()
	{
		movement.Set (iPx, 0, iPz);
		// Rotates the input into camera space and drops the vertical part, so movement stays on
		// the ground plane.
		movement.Set (Camera.main.transform.TransformDirection(movement).x, 0, Camera.main.transform.TransformDirection(movement).z);
		// Normalizing makes any nonzero tilt move at moveForce units per second; a zero vector
		// stays zero.
		movement = movement.normalized * moveForce * Time.deltaTime;
		
		rigid.MovePosition (transform.position + movement);
		// isMoving uses a 0.1 dead zone on both axes, but the move above is still applied.
		if (Mathf.Abs (iPx) < 0.1f && Mathf.Abs (iPz) < 0.1f) {
			isMoving = false;
		} 
		else {
			isMoving = true;	
		}	
	}

	void SelfRotate(){
		if(isMoving){
			Vector3 desiredForward = movement;
			desiredForward.y = 0;
			transform.rotation = Quaternion.LookRotation(desiredForward);
		}
	}
	
	
	public void SetDefaults ()
	{
		// Clears velocity, spin and stored input, so the body stops until new input is read.
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		
		iPx = 0;
		iPz = 0;
	}

	[ServerCallback]
	void OnTriggerExit(Collider col){
		// Runs only on an active server instance; Ring exits are logged there.
		if(!NetworkServer.active)
			return;
		
		if (!isServer)
			return;

		if (col.tag == "Ring") {
			Debug.Log("Out!");
		}
	}
}
