/*
 * Runs a wandering NPC on the dungeon tile grid. Initialize, which only acts for pathnodeActivity
 * NPCs, finds the controllers, turns each path node object into an activity slot and sets
 * AI.ready; Update then drives a state machine that moves between idle, walking to an activity,
 * performing it and talking with the player. Walking goes through initActivity, which asks
 * GetNewPath for tiles, and move, which follows movement.path each frame, marks occupied tiles in
 * activeTileMap through ClearTile and SetTile, and reparents the NPC when it enters another
 * sector. Crafters and NPCs that were never initialized do nothing in Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//*****************************
//NPC
//*****************************

public class NPC : MonoBehaviour {

	//INFORMATION
	public string nameID;

	//OWN COMPONENTS
	public eNPCFunction npcFunction;
	public MerchantEditor merchant;

	public float walkSpeed;

	//=========================
	//[reference storage]
	//=========================
	[System.Serializable]
	public struct RemoteScript
	{
		public Player_Control playerControl;
        public playerStats stats;
        public Game_Control gameControl;
        public Dungeon_Control dungeonControl;
        public Spawn_Control spawnControl;
    }
    [Header("Remote Scripts")]
    public RemoteScript remote;

    //=========================
    //[AI]
    //=========================
    [System.Serializable]
    public struct AIComponent
    {
        public eNPCState state;

        //standard use
        public bool ready;
        public float idleDuration;
        public float idleStart;
        public int currentActivity; //-1 = no activity | used for pathNode activities

        //talking
        public float talkDelay;    //give time to escape conversation if player is running
    }
    [Header("Behaviour")]
    public AIComponent AI;

    //=========================
    //[Grid Movement]
    //=========================
    [System.Serializable]
    public struct Movement
    {
        /// <summary>
        /// Tiles still to be reached; the first entry is the current waypoint and is removed when
        /// the NPC enters it.
        /// </summary>
        public List<Vector2Int> path;
        public Vector2Int goal;
        /// <summary>
        /// Normalized x/z direction toward path[0], recomputed whenever a waypoint is reached.
        /// </summary>
        public Vector2 step;
        /// <summary>
        /// The tile the NPC occupies; move keeps it in step with the npc marking in activeTileMap.
        /// </summary>
        public Vector2Int tile;
        public bool check;
        public int AStarDepth;

        //NPC holder
        public int sectorNow;
        public int sectorLast;

        public float speed;
    }
    [Header("Grid Movement")]
    public Movement movement;
    /// <summary>
    /// Reused by GetHeight for the floor line cast.
    /// </summary>
    public RaycastHit colHit;

    //=========================
    //[Animation Control]
    //=========================
    [Header("Animator Control")]
    public Animator animator;

    //=========================
    //[Behaviour]
    //=========================
    [Header("PathNodes")]
    public GameObject[] pathnode;

    [System.Serializable]
	public struct strActivity
	{
		/// <summary>
		/// Target tile, derived from the path node's position in Initialize.
		/// </summary>
		public Vector2Int pos;
		/// <summary>
		/// Rotation the NPC turns toward while performing the activity.
		/// </summary>
		public Quaternion rotation;
		public float duration;
		/// <summary>
		/// Set when the activity begins; Update ends it once duration seconds have passed.
		/// </summary>
		public float startTime;
		public string animTrigger;
	}
	public strActivity[] activity;

	public AudioClip[] sfxHello;
	public GameObject questMarker;

	/// <summary>
	/// Floor line cast reaches 10 units above and below and hits only layer 8.
	/// </summary>
	Vector3 colGoal = new Vector3(0, 10, 0);
	int colFloorMask = 1 << 8;

	void Update () {

		// AI.ready is only set by Initialize, and only for pathnodeActivity NPCs.
		if (!AI.ready || npcFunction == eNPCFunction.crafter){
			return;
		}

		switch(AI.state)
		{
        case eNPCState.walk:

            //reached goal?
            if (!move(walkSpeed))
            {
                // move returns false when the path is finished or blocked; tile distances are
                // whole-grid, so below 0.5 only means the goal tile itself, otherwise another
                // activity is chosen.
                if (Vector2Int.Distance(movement.tile, movement.goal) < 0.5f)
                {
                    activity[AI.currentActivity].startTime = Time.time;
                    animator.SetTrigger(activity[AI.currentActivity].animTrigger);
                    AI.state = eNPCState.activity;
                }
                else
                {
                    initActivity(GetNewActivity());
                }
            }

            break;

        case eNPCState.activity:
            // Once duration has passed a new activity is chosen, which sets the state to walk or
            // idle.
            if (Time.time - activity[AI.currentActivity].startTime > activity[AI.currentActivity].duration)
            {
                initActivity(GetNewActivity());
            }

            // Called every frame so the Slerp gradually turns the NPC to the node's rotation.
            LookAtAngle(activity[AI.currentActivity].rotation);

            break;

        case eNPCState.talkWithPlayer:
            // When the player's tile is more than 4 tiles away the conversation ends: the NPC
            // resumes activities if it has any, otherwise goes idle.
            if (Vector2Int.Distance(remote.playerControl.movement.tile, movement.tile) > 4)
            {
                if (activity != null && activity.Length > 0)
                {
                    //walk again
                    initActivity(GetNewActivity());
                }
                else
                {
                    movement.path.Clear();
                    animator.SetTrigger("idle");
                    AI.state = eNPCState.idle;
                }
            }

            LookAtPos(remote.playerControl.transform.position);
            break;

        case eNPCState.idle:
            //start walking?
            if (activity.Length > 0)
            {
                // Idle ends after idleDuration seconds counted from idleStart, but only if there
                // is an activity to go to.
                if (Time.time - AI.idleStart > AI.idleDuration)
                    initActivity(GetNewActivity());
            }
            break;
        }
	}

	/// <summary>
	/// Returns -1 when there are no activities, 0 when there is one, otherwise a random index
	/// different from the current one; with 3 activities and current 2 it retries until
	/// Random.Range yields 0 or 1. The -1 case only arises where initActivity takes its empty
	/// branch before indexing.
	/// </summary>
	int GetNewActivity() {

        if (activity == null || activity.Length == 0)
            return -1;

        if (activity.Length == 1)
            return 0;

		int index = AI.currentActivity;
		while (index == AI.currentActivity) 
		{
			index = UnityEngine.Random.Range(0, activity.Length);
		}
		return index;
	}

	//GRIDMOVE
	public Vector2Int GetNextTile(Vector2Int pos, Vector2 dir)
	{
		// Direction components are truncated toward zero, so tile (3,4) with dir (0.7,-1) gives
		// (3,3).
		return new Vector2Int((int)pos.x + (int)dir.x, (int)pos.y + (int)dir.y);
	}

	public void footStep()
	{
	}

	/// <summary>
	/// Returns the y of the floor hit below the NPC, or 0 when the line cast hits nothing.
	/// </summary>
	private float GetHeight() {
		if (Physics.Linecast(transform.position + colGoal, transform.position - colGoal, out colHit, colFloorMask))
		{
			return colHit.point.y;
		}
		
		return 0;
	}

	//move (returns true if still walking)
	public bool move(float speed)
	{
		// Without a path the NPC is not moving and move returns false at once.
		if (movement.path != null && movement.path.Count > 0) 
		{

			//determine
			var stop = movement.step;
            // Candidate position after one frame of travel along step, with y left at 0 until the
            // end.
            Vector3 p = new Vector3(transform.position.x + stop.x * speed * Time.deltaTime, 0, transform.position.z + stop.y * speed * Time.deltaTime);
			var tileTo = Dungeon_Control.Pos2Tile(p);

            //still on same tile?
            if (movement.tile != tileTo && !(remote.dungeonControl.TileIsEmpty(tileTo)))
			{
                // The diagonal step enters a non-empty tile, so the NPC tries sliding along x
                // alone at full speed, with zero counting as negative, then along z alone; e.g.
                // step (0.6,0.8) blocked becomes an x move of +1.
                if (stop.x > 0)
                {
                    stop.x = 1;
                }
                else
                {
                    stop.x = -1;
                }
                p = new Vector3(transform.position.x + stop.x * speed * Time.deltaTime, 0, transform.position.z);
                tileTo = Dungeon_Control.Pos2Tile(p);

                //still on same tile?
                if (movement.tile != tileTo && !(remote.dungeonControl.TileIsEmpty(tileTo)))
                {
                    if (stop.y > 0)
                    {
                        stop.y = 1;
                    }
                    else
                    {
                        stop.y = -1;
                    }
                    p = new Vector3(transform.position.x, 0, transform.position.z + stop.y * speed * Time.deltaTime);
                    tileTo = Dungeon_Control.Pos2Tile(p);

                    // Blocked on both axes: the path is dropped and walking stops.
                    if (movement.tile != tileTo && !(remote.dungeonControl.TileIsEmpty(tileTo)))
                    {
                        //just quit
                        movement.path.Clear();
                        return false;
                    }
                }
            }

            //only after no roadblock
			if (movement.tile != tileTo)
			{
				//merchant left tile, so clear tile
				ClearTile (movement.tile);
				//tile "moved"
				movement.tile = tileTo;

				//argh semantics - enter new tile
				SetTile(movement.tile);

				// Entering the waypoint tile removes it; an empty path ends the walk, otherwise
				// step is aimed at the next tile's centre. Entering some other tile keeps the old
				// step.
				if (movement.tile == movement.path[0])
				{
					movement.path.RemoveAt(0);

					if (movement.path.Count == 0)
					{
						return false;
					} else
					{
						movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
					}
				}
			}

            // Height comes from Dungeon_Control, then the NPC faces and moves to the new point.
            p.y = Dungeon_Control.GetHeight(p);
            LookAtPos(p);
            transform.position = p;
            return true;
        }
        return false;
	}

    /// <summary>
    /// If checkTileLoS returns the target itself no A* path is requested; an empty result then
    /// falls back to a single-tile path of checkTile, so a reachable target yields [target], and a
    /// target equal to the current tile yields an empty list.
    /// </summary>
    public List<Vector2Int> GetNewPath(Vector2Int target)
    {
        List<Vector2Int> path = new List<Vector2Int>();
        Vector2Int checkTile = remote.dungeonControl.checkTileLoS(movement.tile, target);
        if (checkTile != target)
        {
            // The A* search is limited to AStarDepth, which Initialize sets to 50.
            path = remote.dungeonControl.MakePath(transform.position, Dungeon_Control.Tile2Pos(target), movement.AStarDepth);
        }

        if (path == null || path.Count < 1)
        {
            path = new List<Vector2Int>();
            if (checkTile != movement.tile)
                path.Add(checkTile);
        }

        return path;
    }

    //clear tiles
    void ClearTile (Vector2Int pos)
	{
        // Clears the tile's entity marking to none, whatever occupied it.
        remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.none;
	}

    //set tiles
    bool SetTile(Vector2Int pos)
    {
        // Marks the tile as held by an NPC; on a sector change the NPC is parented under that
        // sector's LOGIC object and occlusion is updated with the new and previous sector. Always
        // returns true.
        remote.dungeonControl.activeTileMap[pos.x, pos.y].entity = eTileEntity.npc;

        int secNow = remote.dungeonControl.activeTileMap[pos.x, pos.y].sector;
		if (movement.sectorNow != secNow) {
			
			movement.sectorLast = movement.sectorNow;
			movement.sectorNow = secNow;

			transform.parent = remote.dungeonControl.activeSectors[movement.sectorNow].LOGIC.transform;
            remote.dungeonControl.UpdateSectorOcclusion(movement.sectorNow, movement.sectorLast);
        }

		return true;
    }

	public void LookAtPos(Vector3 target)
    {
        //look towards target
		Vector3 dir = (new Vector3 (target.x, 0, target.z) - new Vector3(transform.position.x, 0, transform.position.z)).normalized;

		// The direction is flattened to the x/z plane so the NPC only turns around the vertical
		// axis.
		var newRotation = Quaternion.LookRotation(dir);
		// Eases toward the target with t = deltaTime × 10, about 0.17 of the remaining turn per
		// frame at 60 fps.
		transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 10);
    }

	public void LookAtAngle(Quaternion target)
	{
		transform.rotation = Quaternion.Slerp(transform.rotation, target, Time.deltaTime * 10);
	}

	/// <summary>
	/// Chooses where to go next: with no activities the NPC idles; otherwise a path to the
	/// activity's tile is requested and, if non-empty, the NPC commits to it and starts walking.
	/// </summary>
	public void initActivity(int activIndex)
	{
		
        //idle anyway when no activity available
        if (activity == null || activity.Length == 0)
        {
            movement.path.Clear();
            animator.SetTrigger("idle");
            AI.state = eNPCState.idle;
            return;
        }
		
		//narrow closer to the activity
		List<Vector2Int> path = GetNewPath (activity[activIndex].pos);

		// currentActivity and goal only change here, when a path exists.
		if (path.Count > 0) {
            movement.path = path;
            movement.step = GetStep (transform.position, Dungeon_Control.Tile2Pos (movement.path [0]));	
			AI.currentActivity = activIndex;
            animator.SetTrigger ("walk");
            AI.state = eNPCState.walk;
			movement.goal = activity [activIndex].pos;
		} 
		else 
		{
			// With no path, an NPC already on its previous goal tile (distance below 1 means the
			// same tile) restarts its current activity, not activIndex; otherwise it idles.
			if (Vector2Int.Distance (movement.tile, movement.goal) < 1) 
			{
				activity [AI.currentActivity].startTime = Time.time;
				animator.SetTrigger (activity [AI.currentActivity].animTrigger);
				AI.state = eNPCState.activity;
			}
			else
			{
	            movement.path.Clear();
	            animator.SetTrigger("idle");
	            AI.state = eNPCState.idle;
	        }
		}
    }

    //get direction vector
    public Vector2 GetStep(Vector3 a, Vector3 b)
    {
        // Only x and z are used, so a at (0,_,0) and b at (3,_,4) give (0.6,0.8).
        Vector2 flatA = new Vector2(a.x, a.z);
        Vector2 flatB = new Vector2(b.x, b.z);
        return (flatB - flatA).normalized;
    }

    /// <summary>
    /// Must run before Update does anything, and only acts for pathnodeActivity NPCs; it derives
    /// tile and sector from the current position and parents the NPC under that sector's LOGIC
    /// object.
    /// </summary>
    public void Initialize()
    {

		if (npcFunction == eNPCFunction.pathnodeActivity)
		{
	        //remote scripts
	        remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
	        remote.playerControl = InstanceFinder.Find<Player_Control>();
	        remote.gameControl = InstanceFinder.Find<Game_Control>();

	        transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

	        //stuff
	        animator = transform.GetComponent<Animator>();
	        movement.path = new List<Vector2Int>();
	        movement.AStarDepth = 50;
	        movement.tile = Dungeon_Control.Pos2Tile(transform.position);
	        movement.sectorNow = remote.dungeonControl.activeTileMap[movement.tile.x, movement.tile.y].sector;
	        movement.sectorLast = movement.sectorNow;

	        transform.parent = remote.dungeonControl.activeSectors[movement.sectorNow].LOGIC.transform;

	        //activity init
	        if (pathnode.Length > 0)
	        {
	            activity = new strActivity[pathnode.Length];
	            for (int f = 0; f < pathnode.Length; f++)
	            {
	                // Each path node needs NPC_Activity and Renderer components; it is moved under
	                // the NPC's starting sector and hidden, and only its position, rotation, time
	                // and anim are kept.
	                activity[f].pos = Dungeon_Control.Pos2Tile(pathnode[f].transform.position);
	                activity[f].rotation = pathnode[f].transform.rotation;
	                activity[f].duration = pathnode[f].GetComponent<NPC_Activity>().time;
	                activity[f].animTrigger = pathnode[f].GetComponent<NPC_Activity>().anim;

	                //parent to correct sector
	                pathnode[f].transform.parent = remote.dungeonControl.activeSectors[movement.sectorNow].LOGIC.transform;
	                //make invisible
	                pathnode[f].GetComponent<Renderer>().enabled = false;
	            }
	        }
	        else
	        {
	            // An empty array keeps later Length checks valid for NPCs without path nodes.
	            activity = new strActivity[0];
	        }

	        //AI init
	        AI.state = eNPCState.idle;
	        // Starts idle for 6 seconds from now before the first activity is picked.
	        animator.SetTrigger("idle");
	        AI.idleStart = Time.time;
	        AI.idleDuration = 6f;
	        AI.talkDelay = 1f;

	        //ready !!
	        AI.ready = true;
		}
    }
}
