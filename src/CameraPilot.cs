using UnityEngine;

/// <summary>
/// The camera flight behind the start menu: pilotTransform travels from node to node at speed
/// units per second, turning toward each node's rotation on the way. nodeIndex is the last node
/// reached; EnemyRemote wakes and removes intro enemies by it, IntroFadeOut fades objects by the
/// distance to pilotTransform.
/// </summary>
public class CameraPilot : MonoBehaviour
{
    public Transform pilotTransform;
    public Transform[] nodes;
    public float speed = 2f;

    public int nodeIndex;
    bool flying;

    public void StartFlight()
    {
        nodeIndex = 0;
        flying = true;
    }

    /// <summary>
    /// The camera stays where it is.
    /// </summary>
    public void StopFlight()
    {
        flying = false;
    }

    void Update()
    {
        if (!flying) { return; }
        // The flight ends at the last node.
        if (nodeIndex + 1 >= nodes.Length)
        {
            flying = false;
            return;
        }

        Transform nextNode = nodes[nodeIndex + 1];
        float distance = Vector3.Distance(pilotTransform.position, nextNode.position);
        float step = speed * Time.deltaTime;
        if (step >= distance)
        {
            pilotTransform.position = nextNode.position;
            pilotTransform.rotation = nextNode.rotation;
            nodeIndex++;
        }
        else
        {
            pilotTransform.position = pilotTransform.position + (nextNode.position - pilotTransform.position).normalized * step;
            pilotTransform.rotation = Quaternion.Slerp(pilotTransform.rotation, nextNode.rotation, step / distance);
        }
    }
}
