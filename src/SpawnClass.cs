/*
 * Component that stores one eSpawnType value on its GameObject.
 */
using UnityEngine;

public class SpawnClass : MonoBehaviour
{
    public eSpawnType type;
}
