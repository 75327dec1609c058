// Stand-in for the pay SDK bridge's component (PayMonoBehaviour), which the game adds to an object of its own.
// Nothing to do here.
using UnityEngine;

public class PayMonoBehaviour : MonoBehaviour
{
}
