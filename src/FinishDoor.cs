using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Does nothing. The win is detected by the hero matching an object named "Finish".
/// </summary>
public class FinishDoor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
