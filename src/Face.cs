/*
 * An NPC with no behaviour of its own beyond NPCBase.
 */
using UnityEngine;

public class Face : NPCBase 
{
}
