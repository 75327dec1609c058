using System.Collections.Generic;
using UnityEngine;
using System;

public class LevelGenerator : MonoBehaviour
{
    //attributes of the current Dungeon
    [Header("Blueprint")]
    private float linearChance;     //chance to choose linear path over A* path
    private float connChance;       //chance to keep a LevelConnection of connDistance length
    private float connDistance;     //the distance of the LevelConnection in Procent compared to the longest LevelConnection
    //positions for different functions inside maze
    private Vector2Int startPos, goalPos, special1Pos, special2Pos, special3Pos, special4Pos, entity1Pos, entity2Pos, entity3Pos, entity4Pos, exitToHubPos;
    private Vector2Int mapSize;                         //size of the level
    Vector2Int[] checkDir = new Vector2Int[4]            //every checkdirection for the pathfinding algorithm
    {
        new Vector2Int(0,1),
        new Vector2Int(1,0),
        new Vector2Int(0,-1),
        new Vector2Int(-1,0)
    };
    private List<SectorNode> neighbourNodes, openNodes, closedNodes;    //node lists for pathfinding algorithm
    private List<NodeConnection> connNodes;             //node list for possible LevelConnections inside the level

    #region LEVEL

    //the LevelMap consisting of SectorTiles
    private SectorTile[,] LevelMap;                     

    [Serializable]
    public struct NodeConnection
    {
        public Vector2Int a, b;
    }
    //current blueprint for this level
    private LevelBlueprint blueprint;
    //current LevelClass for this level
    private LevelClass dungeon;
    //max pathfinding costs for this level
    public int maxG;
    //max pathfinding heuristic value and max connection costs for this level
    private int maxH, maxConnG;

    //method that is called from GameManager
    public SectorTile[,] CreateLevelMap(LevelClass newLevel)
    {
        //save needed information from GameManager
        dungeon = newLevel;                                                         //set dungeon to the LevelClass that was given by GameManager
        // Picks one of the LevelClass blueprints at random; Range with int arguments excludes the
        // upper bound, so r is a valid index. An empty blueprints array makes the index access
        // throw.
        int r = UnityEngine.Random.Range(0, dungeon.blueprints.Length);             //get a random int that defines which blueprint is going to be used for this level
        blueprint = dungeon.blueprints[r];                                          //set blueprint to the LevelBlueprint that was stored in this LevelClass

        // The order matters: BuildMap reads mapSize, startPos and goalPos from CreateMapConstants,
        // UpdateSectors reads the connPos lists that BuildMap fills, and BuildLevel needs the
        // type, rotation and sectorFunction that UpdateSectors sets.
        CreateMapConstants();                                                       //create all constants that are needed for the map creation from the given blueprint
        BuildMap();                                                                 //build the level map using a pathfinding algorithm that creates a minimum spanning tree and adds connections
        UpdateSectors();                                                            //pick correct sectorTiles to replace fake ones

        BuildLevel();
        return LevelMap;
    }

    private void BuildLevel()
    {
        //iterate over all sectors in level
        for (int x = 0; x < mapSize.x; x++)
        {
            for (int y = 0; y < mapSize.y; y++)
            {
                //skip sectors that are blocked or empty
                if (LevelMap[x, y].type != eSectorTileType.blocked && LevelMap[x, y].type != eSectorTileType.empty)
                {
                    LevelMap[x, y].maxG = maxG;
                    LevelMap[x, y].maxH = maxH;

                    //from the dungeonclass, take the right amount of prefaps from the sectorDirectory that corresponds to the current sector
                    List<SectorDirInfo.VariationClass> sectorVariations = dungeon.sectorDir.functions[(int)LevelMap[x, y].sectorFunction].types[(int)LevelMap[x, y].type - 2].variations;       //the proper sectorVaritions just at the right type in the right function

                    //set standard type if there are none available for this function and type
                    if (sectorVariations == null || sectorVariations.Count == 0)
                    {
                        // An exitToHub sector without its own variations falls back to the start
                        // sector's models; every other function falls back to standard. If the
                        // fallback list is also empty, Range returns 0 and the index throws.
                        if(LevelMap[x, y].sectorFunction == eSectorFunction.exitToHub)
                        {
                            sectorVariations = dungeon.sectorDir.functions[(int)eSectorFunction.start].types[(int)LevelMap[x, y].type - 2].variations;
                        }
                        else
                        {
                            sectorVariations = dungeon.sectorDir.functions[(int)eSectorFunction.standard].types[(int)LevelMap[x, y].type - 2].variations;
                        }
                        
                    }

                    int rand = UnityEngine.Random.Range(0, sectorVariations.Count);                                       //pick a random int to select a variation of the sector
                    string sectorPath = sectorVariations[rand].sectorPath;                                                //the path of the sector in ressources, in the end it should be something alike "Ressources/Sector_038"

                    //spawn chose sector and save information
                    GameObject sectorPrefab = (GameObject)Instantiate(Resources.Load(sectorPath));                      //instantiate the chosen sectorPrefab in the right position
                    LevelMap[x, y].sectorPath = sectorPath;

                    //position it right, alter UVs right, set positions and rotations in LevelMap
                    sectorPrefab.transform.position = new Vector3(x * 32 + 16, 0, y * 32 + 16);
                    // rotation is a count of quarter turns (0..3) around Y, so rotation 3 gives a
                    // 270 degree yaw.
                    sectorPrefab.transform.rotation = Quaternion.Euler(0, LevelMap[x, y].rotation * 90,0);
                    LevelMap[x, y].sectorRotation = sectorPrefab.transform.rotation;
                    LevelMap[x, y].sectorPosition = sectorPrefab.transform.position;
                    
                    foreach (Transform t in sectorPrefab.transform)
                    {
                        if(t.tag == "turnUV")
                        {
                            // Reading MeshFilter.mesh gives this instance its own mesh copy, so
                            // changing the UVs leaves the shared prefab mesh untouched.
                            Mesh m = t.GetComponent<MeshFilter>().mesh;
                            Vector2[] uv = m.uv;
                            for (int i = 0; i < uv.Length; i++)
                            {
                                // Turns the UVs the other way from the mesh so a texture on a
                                // turnUV child keeps its world orientation. The pivot is (2,2):
                                // with rotation 1, uv (3,2) becomes (2,1).
                                uv[i] = (Quaternion.AngleAxis(LevelMap[x, y].rotation * -90, Vector3.forward) * (uv[i] - new Vector2(2, 2)));
                                uv[i] += new Vector2(2, 2);
                            }
                            m.uv = uv;
                        }
                    }

                    //create a root as a gameobject above and place the sectors mesh and its logic in it
                    int id = x + y * mapSize.x;
                    GameObject sectorroot = new GameObject(string.Format("sector({0:00})", id));        //create position in mazeMap and set sector
                    LevelMap[x, y].sectorName = sectorroot.name;                                        //create name of the sectorroot
                    sectorroot.transform.position = new Vector3(x * 32 + 16, 0, y * 32 + 16);  //set position of sectorroot
                    LevelMap[x, y].ROOT = sectorroot;                                                   //save sectorroot in LevelMap

                    //create visualization and put it into the root
                    GameObject sectorRender = new GameObject(string.Format("VIS", id));                     //create visualization
                    sectorRender.transform.position = new Vector3(x * 32 + 16, 0, y * 32 + 16);    //set position of visualization
                    LevelMap[x, y].VIS = sectorRender;                                                      //save visualization in LevelMap
                    sectorRender.transform.parent = sectorroot.transform;                                   //bind visualization to sectorroot
                    sectorPrefab.transform.parent = sectorRender.transform;                                 //bind sectorPrefab to visualization

                    //create logic and put it into the root
                    GameObject sectorLogic = new GameObject(string.Format("LOGIC", id));                    //create logic
                    sectorLogic.transform.position = new Vector3(x * 32 + 16, 0, y * 32 + 16);      //set position of logic
                    LevelMap[x, y].LOGIC = sectorLogic;                                                     //save logic in LevelMap
                    sectorLogic.transform.parent = sectorroot.transform;                                    //bind logic to sectorroot
                }
            }
        }
    }

    /// <summary>
    /// Loads size, chances and one randomly chosen position per role from the blueprint. A role
    /// with no candidates gets (-1,-1), which matches no tile, so that function is never placed.
    /// A missing goal instead uses the start position, because pathfinding grows from the goal.
    /// </summary>
    private void CreateMapConstants()
    {
        mapSize = new Vector2Int(blueprint.size.x, blueprint.size.y);
        linearChance = blueprint.linearChance;
        connChance = blueprint.connChance;
        connDistance = blueprint.connDistance;

        if (blueprint.start != null && blueprint.start.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.start[UnityEngine.Random.Range(0, blueprint.start.Length)];
            startPos = new Vector2Int(p.x, p.y);
        }
        else
        {
            Debug.Log("No Start Position in Blueprint " + blueprint.name);
            // A missing start still lets generation run; H values are then distances to (-1,-1).
            startPos = new Vector2Int(-1, -1);
        }
        if (blueprint.goal != null && blueprint.goal.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.goal[UnityEngine.Random.Range(0, blueprint.goal.Length)];
            goalPos = new Vector2Int(p.x, p.y);
        }
        else
        {
            Debug.Log("No Goal Position in Blueprint " + blueprint.name);
            goalPos = startPos;
        }
        //create random position of different sectors depending on the given blueprint
        if (blueprint.special1 != null && blueprint.special1.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.special1[UnityEngine.Random.Range(0, blueprint.special1.Length)];
            special1Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            special1Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special2 != null && blueprint.special2.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.special2[UnityEngine.Random.Range(0, blueprint.special2.Length)];
            special2Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            special2Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special3 != null && blueprint.special3.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.special3[UnityEngine.Random.Range(0, blueprint.special3.Length)];
            special3Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            special3Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special4 != null && blueprint.special4.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.special4[UnityEngine.Random.Range(0, blueprint.special4.Length)];
            special4Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            special4Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity1 != null && blueprint.entity1.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.entity1[UnityEngine.Random.Range(0, blueprint.entity1.Length)];
            entity1Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            entity1Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity2 != null && blueprint.entity2.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.entity2[UnityEngine.Random.Range(0, blueprint.entity2.Length)];
            entity2Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            entity2Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity3 != null && blueprint.entity3.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.entity3[UnityEngine.Random.Range(0, blueprint.entity3.Length)];
            entity3Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            entity3Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity4 != null && blueprint.entity4.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.entity4[UnityEngine.Random.Range(0, blueprint.entity4.Length)];
            entity4Pos = new Vector2Int(p.x, p.y);
        }
        else
        {
            entity4Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.exitToHub != null && blueprint.exitToHub.Length > 0)
        {
            LevelBlueprint.Pos p = blueprint.exitToHub[UnityEngine.Random.Range(0, blueprint.exitToHub.Length)];
            exitToHubPos = new Vector2Int(p.x, p.y);
        }
        else
        {
            exitToHubPos = new Vector2Int(-1, -1);
        }
    }

    private void BuildMap()
    {
        LevelMap = new SectorTile[mapSize.x, mapSize.y];
        //create empty map of size mapSize
        for (int y = 0; y < mapSize.y; y++)
        {
            for (int x = 0; x < mapSize.x; x++)
            {
                // Every tile starts empty with an empty connection list; createObstacles must run
                // after this so the blocked marks are not overwritten.
                LevelMap[x, y] = new SectorTile();
                LevelMap[x, y].type = eSectorTileType.empty;
                LevelMap[x, y].connPos = new List<Vector2Int>();
            }
        }

        createObstacles();

        neighbourNodes = new List<SectorNode>();        //unchecked Neighbours of the chose tile
        openNodes = new List<SectorNode>();             //sorted List of next possible Tiles
        closedNodes = new List<SectorNode>();           //sorted List of visited Tiles
        connNodes = new List<NodeConnection>();         //List of found Connections

        //push goal tile position in openNodes
        openNodes.Add(new SectorNode {
            pos = goalPos,
            fromPos = goalPos,
            toPos = goalPos,
            H = GetDistance(startPos, goalPos),
            F = GetDistance(startPos, goalPos)
        });
        

        // Each pass closes one node. It takes either the best fresh neighbour of the last closed
        // node, which extends the current corridor, or the best node in the open list, which
        // starts a branch.
        while (openNodes.Count > 0 || neighbourNodes.Count > 0)
        {
            SectorNode temp = new SectorNode();                                           //a node to temporarily create a node and get it in the right place
            // -1 means the list is empty; real F values are never negative.
            int lowNeighbourF = -1, lowMapF = -1;

            //sort neighbours if they contain something
            if (neighbourNodes.Count > 0)
            {
                sortNodeF(neighbourNodes);
                lowNeighbourF = neighbourNodes[0].F;
            }
            
            //sort open Nodes if not checked yet
            if (openNodes.Count > 0)
            {
                sortNodeF(openNodes);
                lowMapF = openNodes[0].F;
            }
            
            //if there are values in both node lists
            if (lowNeighbourF > -1 && lowMapF > -1)
            {
                //and the random chance to take the linear path is higher or the lowNeighbourF is even lower, make that path a closed one
                if (UnityEngine.Random.value < linearChance || lowNeighbourF < lowMapF)
                {
                    temp = CreateNode(neighbourNodes[0]);                                               //create a node out of the best F of the neighbour list
                    // Links the parent to this child through toPos. A later child of the same
                    // parent replaces the link, but UpdateMap still connects it through fromPos.
                    closedNodes[findNodeInList(closedNodes, temp.fromPos)].toPos = temp.pos;            //set the toPos of the matching node in closedNodes
                    neighbourNodes.RemoveAt(0);                                                         //remove that node from the neighbour list
                }
                //if not then make its tile another openNode
                else
                {
                    temp = CreateNode(openNodes[0]);
                    openNodes.RemoveAt(0);
                }
            }
            //if the lowNeighbourF is the only one with a value then create a node out of the best F of the neighbour list
            else if (lowNeighbourF > -1)
            {
                temp = CreateNode(neighbourNodes[0]);
                closedNodes[findNodeInList(closedNodes, temp.fromPos)].toPos = temp.pos;                //set the toPos of the matching node in closedNodes
                neighbourNodes.RemoveAt(0);                                                             //remove that node from the neighbour list
            }
            //if the lowMapF is the only one with a value then make its tile another openNode
            else
            {
                temp = CreateNode(openNodes[0]);
                openNodes.RemoveAt(0);
            }

            //add all tiles in open neighbour list to open tile list
            if (neighbourNodes.Count > 0)
            {
                // Neighbours that were not chosen join the open list, so the next pass compares
                // only the newly found neighbours with every older candidate.
                openNodes.AddRange(neighbourNodes);
                neighbourNodes.Clear();
            }


            //set the node's toPos to itself and add to closed tile list at the end of pathfinding algorithm 
            temp.toPos = temp.pos;
            closedNodes.Add(temp);


            //for all directions in the checkDir variable check for the future node
            foreach (Vector2Int dir in checkDir)
            {
                SectorNode checkNode = new SectorNode();

                //set checkNode.pos to the checked position
                checkNode.pos = temp.pos + dir;

                //if checkNode's position is not in level, continue by checking for the next node in next checkDir iteration
                if (checkNode.pos.x < 0 || checkNode.pos.x > mapSize.x - 1 || checkNode.pos.y < 0 || checkNode.pos.y > mapSize.y - 1) continue;

                //if checkNode's tile is blocked, continue by checking for the next node in next checkDir iteration
                if (LevelMap[checkNode.pos.x, checkNode.pos.y].type == eSectorTileType.blocked) continue;

                //if checkNode is the node that was checked from then go on
                if (checkNode.pos == temp.fromPos) continue;

                //if checkNode is in closed tile list, then push it into a special variable for connection nodes
                int closedIndex = findNodeInList(closedNodes, checkNode.pos);
                if (closedIndex >= 0)
                {
                    connNodes.Add(new NodeConnection
                    {
                        a = temp.pos,
                        b = checkNode.pos
                    });
                }
                else
                {
                    //set checkNode's fromPos to temp's pos
                    checkNode.fromPos = temp.pos;

                    //set checkNode's G value to temp's G plus one
                    checkNode.G = temp.G + 1;
                    // maxG and maxH are only ever raised here and are never reset, so a second
                    // CreateLevelMap call on the same component keeps the earlier maxima.
                    if (checkNode.G > maxG) maxG = checkNode.G;
                    checkNode.H = GetDistance(checkNode.pos, startPos);
                    if (checkNode.H > maxH) maxH = checkNode.H;
                    checkNode.F = checkNode.G + checkNode.H;

                    //if checkNode is in open tiles remove it there
                    int openIndex = findNodeInList(openNodes, checkNode.pos);
                    // An open tile found again is replaced by this new copy, so it now hangs from
                    // the latest parent and uses its G.
                    if (openIndex >= 0) openNodes.RemoveAt(openIndex);

                    neighbourNodes.Add(CreateNode(checkNode));
                }
            }

            //if the node has no children (neighbours) then set toPos to itself
            if (neighbourNodes.Count == 0)
            {
                temp.toPos = temp.pos;
            }
        }

        //iterate over closedNodes and add connections in LevelMap,
        foreach (SectorNode node in closedNodes)
        {
            // Turns the fromPos and toPos links into direction vectors in connPos on both tiles.
            // The check in UpdateMap keeps a parent-child edge from being added twice.
            UpdateMap(node);
        }
        
        //remove connection positions if a tile does has multiple connections
        for (int i = 0; i < connNodes.Count; i++)
        {
            //if both nodes in connNode have more than 1 pos on their list, this connection can be removed
            if (LevelMap[connNodes[i].a.x, connNodes[i].a.y].connPos.Count != 1 && LevelMap[connNodes[i].b.x, connNodes[i].b.y].connPos.Count != 1)
            {
                // Stepping i back makes up for the shift after RemoveAt, so the next entry is not
                // skipped.
                connNodes.RemoveAt(i);
                i--;
                continue;
            }

            //create new maxConnG if the connection that is checked right now is bigger
            if ((LevelMap[connNodes[i].a.x, connNodes[i].a.y].G + LevelMap[connNodes[i].b.x, connNodes[i].b.y].G) > maxConnG)
            {
                maxConnG = LevelMap[connNodes[i].a.x, connNodes[i].a.y].G + LevelMap[connNodes[i].b.x, connNodes[i].b.y].G;
            }
        }

        //iterate over possible connection nodes, for a random chance and constant bigger than percentage of maxConnG, add new connections of it in both connected tiles
        foreach (NodeConnection conn in connNodes)
        {
            // connDistance is a fraction of maxConnG. With maxConnG 20 and connDistance 0.6, only
            // pairs whose G sum is at least 12 can become loops, each with probability connChance.
            // A pair stored twice can add the same direction twice.
            if (UnityEngine.Random.value < connChance && (LevelMap[conn.a.x, conn.a.y].G + LevelMap[conn.b.x, conn.b.y].G) >= maxConnG * connDistance)
            {
                LevelMap[conn.a.x, conn.a.y].connPos.Add(conn.b - conn.a);
                LevelMap[conn.b.x, conn.b.y].connPos.Add(conn.a - conn.b);
            }
        }
    }

    /// <summary>
    /// Manhattan distance on the grid: (1,2) to (4,0) gives 3 + 2 = 5.
    /// </summary>
    private int GetDistance(Vector2Int pos1, Vector2Int pos2)
    {
        return Mathf.Abs(pos1.x - pos2.x) + Mathf.Abs(pos1.y - pos2.y);
    }

    /// <summary>
    /// Makes a fresh node copy and always works F out again from G + H, so a stale F is never
    /// carried over.
    /// </summary>
    private SectorNode CreateNode(SectorNode node)
    {
        return new SectorNode
        {
            pos = node.pos,
            fromPos = node.fromPos,
            toPos = node.toPos,
            G = node.G,
            H = node.H,
            F = node.G + node.H
        };
    }

    private void UpdateMap(SectorNode node)
    {
        LevelMap[node.pos.x, node.pos.y].G = node.G;
        LevelMap[node.pos.x, node.pos.y].H = node.H;

        // The root (goal) has fromPos equal to pos, so it adds no parent link. fromIndex is never
        // -1 here because a node's parent is always closed before it.
        if (node.fromPos != node.pos)
        {
            LevelMap[node.pos.x, node.pos.y].connPos.Add(node.fromPos - node.pos);

            int fromIndex = findNodeInList(closedNodes, node.fromPos);
            // If the parent's toPos already points to this node, the parent adds that direction
            // itself through its own toPos branch, so it is not added again.
            if(closedNodes[fromIndex].toPos != node.pos)
            {
                LevelMap[node.fromPos.x, node.fromPos.y].connPos.Add(node.pos - node.fromPos);
            }
        }

        if (node.toPos != node.pos)
        {
            LevelMap[node.pos.x, node.pos.y].connPos.Add(node.toPos - node.pos);
        }
    }

    void UpdateSectors()
    {
        int totalRotation = 0;
        eSectorTileType type = eSectorTileType.empty;
        for (int x = 0; x < mapSize.x; x++)
        {
            for (int y = 0; y < mapSize.y; y++)
            {
                //set rotation and type of sector
                Vector2Int[] conn = LevelMap[x, y].connPos.ToArray();
                int connSize = conn.Length, i;
                Vector2Int cPos = new Vector2Int();

                for (i = 0; i < connSize; i++)
                {
                    cPos += conn[i];
                }



                totalRotation = 0;
                if (connSize == 1)
                {
                    type = eSectorTileType.deadEnd;
                    if (cPos.x == 1)
                    {
                        totalRotation = 1;
                    }
                    else if (cPos.y == -1)
                    {
                        totalRotation = 2;
                    }
                    else if (cPos.x == -1)
                    {
                        totalRotation = 3;
                    }
                }
                else if (connSize == 2)
                {
                    // A zero x sum with two links means the links are opposite: a straight piece.
                    // It is turned one quarter if they run along x, and is randomly turned a half
                    // more because it looks the same both ways.
                    if (cPos.x == 0)
                    {
                        type = eSectorTileType.two180;
                        if (conn[0].y == 0)
                        {
                            totalRotation = 1;
                        }
                        //randomly rotate
                        if (UnityEngine.Random.value > 0.5)
                        {
                            totalRotation += 2;
                        }
                    }
                    else
                    {
                        type = eSectorTileType.two90;
                        // For corners the sum points between the two openings. (1,1) is the base
                        // case at rotation 0, and the other three diagonals are turned to match.
                        if (cPos.x == 1 && cPos.y == -1)
                        {
                            totalRotation = 1;
                        }
                        else if (cPos.x == -1 && cPos.y == 1)
                        {
                            totalRotation = 3;
                        }
                        else if (cPos.x == -1 && cPos.y == -1)
                        {
                            totalRotation = 2;
                        }
                    }

                }
                else if (connSize == 3)
                {
                    type = eSectorTileType.three;
                    // A three-way sum points toward the side opposite the missing link. A sum of
                    // (1,0) means -x is closed, which is the base rotation 0.
                    if (cPos.y == 1)
                    {
                        totalRotation = 3;
                    }
                    else if (cPos.x == -1)
                    {
                        totalRotation = 2;
                    }
                    else if (cPos.y == -1)
                    {
                        totalRotation = 1;
                    }

                }
                else if (connSize == 4)
                {
                    type = eSectorTileType.four;
                    totalRotation = UnityEngine.Random.Range(0, 4);
                }
                else if (connSize == 0)
                {
                    // A tile with no connections is turned into blocked, so BuildLevel places no
                    // model for it.
                    type = eSectorTileType.blocked;
                    totalRotation = 0;
                }

                LevelMap[x, y].type = type;
                LevelMap[x, y].rotation = totalRotation;



                //change functions of individual sectors
                Vector2Int newPos = new Vector2Int(x, y);
                // Only the first matching branch applies: start comes before goal, specials and
                // exit, and entities come last, so any position two roles share gets the earlier
                // role.
                if (newPos == startPos)
                {
                    LevelMap[x,y].sectorFunction = eSectorFunction.start;
                }
                else if (newPos == goalPos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.goal;
                }
                else if (newPos == special1Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.special1;
                }
                else if (newPos == special2Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.special2;
                }
                else if (newPos == special3Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.special3;
                }
                else if (newPos == special4Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.special4;
                }
                else if (newPos == exitToHubPos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.exitToHub;
                }
                else if (newPos == entity1Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.entity1;
                }
                else if (newPos == entity2Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.entity2;
                }
                else if (newPos == entity3Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.entity3;
                }
                else if (newPos == entity4Pos)
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.entity4;
                }
                else
                {
                    LevelMap[x, y].sectorFunction = eSectorFunction.standard;
                }

            }
        }
    }

    private void createObstacles()
    {
        // Obstacle coordinates must lie inside mapSize or the index throws. A null obstacle array
        // also throws.
        for (int i = 0; i < blueprint.obstacle.Length; i++)
        {
            LevelMap[blueprint.obstacle[i].x, blueprint.obstacle[i].y].type = eSectorTileType.blocked;
        }
    }

    public void sortNodeF(List<SectorNode> nodeList)
    {
        Comparison<SectorNode> comparison = new Comparison<SectorNode>(SectorNode.CompareNodeF);
        nodeList.Sort(comparison);
    }
    public void sortNodeH(List<SectorNode> nodeList)
    {
        Comparison<SectorNode> comparison = new Comparison<SectorNode>(SectorNode.CompareNodeH);
        nodeList.Sort(comparison);
    }

    /// <summary>
    /// This is a linear search: it returns the index of the first node at pos, or -1. The many
    /// calls per pass make BuildMap quadratic in the number of tiles.
    /// </summary>
    private int findNodeInList(List<SectorNode> nodeList, Vector2Int pos)
    {
        if(nodeList.Count > 0)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].pos == pos) return i;
            }
        }
        
        return -1;
    }
    #endregion
}
