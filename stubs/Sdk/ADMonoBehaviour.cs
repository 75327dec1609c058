// Stand-in for the ad SDK bridge's component (ADMonoBehaviour), which the game adds to an object of its own.
// Nothing to do here.
using UnityEngine;

public class ADMonoBehaviour : MonoBehaviour
{
}
