using UnityEngine;

// Marks a spot where Trump can put up a wall.
public class WallPosition : MonoBehaviour 
{
}
