/*
 * Start and Update are both empty, so this component does nothing each frame.
 */
using UnityEngine;

public class TriggeredProj : MonoBehaviour
{
    void Start()
    {
    }

    
    void Update()
    {
    }
}
