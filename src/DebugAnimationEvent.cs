/*
 * Logs this GameObject's name and world position to the console.
 */
using UnityEngine;

public class DebugAnimationEvent : MonoBehaviour
{
    public void PrintPosition()
	{
		print(gameObject.name + " position: " + transform.position);
	}
}
