/*
 * Animates a two-part sliding door and, while it is shut, kills NPCs caught close to it on the
 * opposite side from the player. Open and Close only set flags and play sounds; Update then moves
 * openT toward 1 or 0 each frame and slides door_upper and door_lower between their rest and open
 * offsets. Every Close also snaps all spawn doors shut and sets LightEntity.active, and a spawn
 * door closes itself once the player walks past triggerDist, then removes its own component.
 */
using UnityEngine;

public class Door : MonoBehaviour {
    public bool open = true;
    public bool spawnDoor;
    public float npcKillDist;
    public float triggerDist;

    public GameObject door_upper;
    public GameObject door_lower;

    public AudioClip sfx_open;
    public AudioClip sfx_close;
    public AudioClip sfx_bang;
    public AudioSource source;

    public ParticleSystem psys;

    public float openT;
    public bool busy;

    private void Start() {
        if (open) {
            OpenInstant();
        } else {
            CloseInstant();
        }
    }

    private void Update() {
        Vector3 playerPos = PlayerController.instance.transform.position;

        // Runs every frame while closed, including during the closing slide, since open turns
        // false as soon as Close is called.
        if (!open) {
            NPCBase[] npcs = GameObject.FindObjectsOfType<NPCBase>();

            for (int i = 0; i < npcs.Length; i++) {
                Vector3 npcPos = npcs[i].transform.position;

                if (transform.InverseTransformPoint(npcPos).z < npcKillDist) {
                    if (transform.InverseTransformPoint(npcPos).z > -npcKillDist) {
                        if (Vector3.Distance(npcPos, transform.position) < 3) {
                            // NPCs are only hit when on the other side of the door plane from the
                            // player, and a local z of exactly zero spares them. Example: with
                            // npcKillDist 0.5, an NPC at z 0.3 and the player at z -4 kills the
                            // NPC.
                            if (!((transform.InverseTransformPoint(npcPos).z > 0 && transform.InverseTransformPoint(playerPos).z < 0) ||
                                  (transform.InverseTransformPoint(npcPos).z < 0 && transform.InverseTransformPoint(playerPos).z > 0))) {
                                continue;
                            }

                            npcs[i].Die();
                            psys.Play();
                            GlitchManager.instance.Shake();
                            source.PlayOneShot(sfx_bang);
                        }
                    }
                }
            }
        }

        if (spawnDoor) {
            if (transform.InverseTransformPoint(playerPos).z > triggerDist) {
                Close();
            }
        }

        if (busy) {
            if (open) {
                // Opening lasts as long as the sfx_open clip, so a 2 second clip adds 0.5 to openT
                // per second; closing always takes 0.11 seconds.
                openT += Time.deltaTime / sfx_open.length;
            } else {
                openT -= Time.deltaTime / 0.11f;
            }

            // Clamping ends the animation; the close sound and shake fire only when a close
            // finishes.
            if (openT > 1) {
                openT = 1;
                busy = false;
            } else if (openT < 0) {
                openT = 0;
                busy = false;
                source.PlayOneShot(sfx_close);
                GlitchManager.instance.Shake();
            }

            door_upper.transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0, 1.3f, 0), openT);
            door_lower.transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(0, -0.76f, 0), openT);
        }
    }

    private void SpawnDoor() {
        Door[] allDoors = GameObject.FindObjectsOfType<Door>();

        for (int i = 0; i < allDoors.Length; i++) {
            if (allDoors[i].spawnDoor) {
                allDoors[i].CloseInstant();
            }
        }

        LightEntity.active = true;
    }

    public void Toggle() {
        if (busy) {
            return;
        }

        if (open) {
            Close();
        } else {
            Open();
        }
    }

    public void Open() {
        if (open) {
            return;
        }

        busy = true;
        open = true;
        source.PlayOneShot(sfx_open);
    }

    private void OpenInstant() {
        open = true;
        openT = 1;
        door_upper.transform.localPosition = new Vector3(0, 1.3f, 0);
        door_lower.transform.localPosition = new Vector3(0, -0.76f, 0);
    }

    /// <summary>
    /// Any door closing shuts every spawn door through SpawnDoor; for a spawn door this snaps it
    /// shut before only this component is destroyed, leaving the door object in place.
    /// </summary>
    private void Close() {
        if (!open) {
            return;
        }

        busy = true;
        open = false;
        source.Stop();
        SpawnDoor();

        if (spawnDoor) {
            Destroy(this);
        }
    }

    private void CloseInstant() {
        open = false;
        openT = 0;
        door_upper.transform.localPosition = Vector3.zero;
        door_lower.transform.localPosition = Vector3.zero;

        if (spawnDoor) {
            Destroy(this);
        }
    }

    private void OnDrawGizmos() {
        Color c = Gizmos.color;

        if (spawnDoor) {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(transform.TransformPoint(new Vector3(-1, 1.5f, triggerDist)), transform.TransformPoint(new Vector3(1, 1.5f, triggerDist)));
        }

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-1, 1.5f, npcKillDist)), transform.TransformPoint(new Vector3(1, 1.5f, npcKillDist)));
        Gizmos.DrawLine(transform.TransformPoint(new Vector3(-1, 1.5f, -npcKillDist)), transform.TransformPoint(new Vector3(1, 1.5f, -npcKillDist)));

        Gizmos.color = c;
    }
}
