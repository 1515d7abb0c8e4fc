/*
 * Fires a UnityEvent when Use is called, and in the editor draws a line from the button to its
 * first persistent event target.
 */
using UnityEngine;
using UnityEngine.Events;

public class Button : MonoBehaviour {
    public UnityEvent action;

    public void Use() {
        action.Invoke();
    }

    private void OnDrawGizmos() {
        if ((action != null) && (action.GetPersistentEventCount() > 0)) {
            MonoBehaviour mb = action.GetPersistentTarget(0) as MonoBehaviour;

            if (mb) {
                Gizmos.DrawLine(transform.position, mb.transform.position + Vector3.up);
            }
        }
    }
}
