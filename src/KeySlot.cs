/*
 * Acts as a card reader: Use, while not yet open, shows the denied material and sound at most once
 * every two seconds, and Update grants access once when the card object is within range with its
 * MeshRenderer enabled, invoking action and latching open. revertTime is both the denial cooldown
 * and the moment the indicator returns to idle.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeySlot : MonoBehaviour {
    public Material idle;
    public Material denied;
    public Material access;

    public AudioClip deniedsfx;
    public AudioClip accesssfx;
    public AudioSource source;

    public GameObject card;
    public float range;
    public UnityEvent action;
    public MeshRenderer render;
    public float revertTime;

    private bool open;

    public void Use() {
        if (open) {
            return;
        }

        if (revertTime > Time.time) {
            return;
        }

        source.PlayOneShot(deniedsfx);
        SetMat(denied);
        revertTime = Time.time + 2;
    }

    private void Update() {
        // Fires every frame once revertTime has passed, so the denied or access material shows for
        // two seconds before idle is restored.
        if (Time.time > revertTime) {
            SetMat(idle);
        }

        if (!open) {
            if (Vector3.Distance(transform.position, card.transform.position) <= range) {
                // A card in range whose renderer is disabled does not count.
                if (card.GetComponent<MeshRenderer>().enabled) {
                    source.PlayOneShot(accesssfx);
                    SetMat(access);
                    action.Invoke();
                    revertTime = Time.time + 2;
                    open = true;
                }
            }
        }
    }

    private void OnDrawGizmos() {
        Gizmos.DrawWireSphere(transform.position, range);

        if ((action != null) && (action.GetPersistentEventCount() > 0)) {
            MonoBehaviour mb = action.GetPersistentTarget(0) as MonoBehaviour;

            if (mb) {
                Gizmos.DrawLine(transform.position, mb.transform.position + Vector3.up);
            }
        }
    }

    private void SetMat(Material mat) {
        // sharedMaterials returns a copy, so the edited array is assigned back. The renderer needs at
        // least two materials.
        Material[] current = render.sharedMaterials;
        current[1] = mat;

        render.sharedMaterials = current;
    }
}
