/*
 * Adds AddQueue to the render queue of this object's material, or of a Projector's material after
 * 0.1 s when there is no Renderer.
 */
using UnityEngine;

public class ExplosionsShaderQueue : MonoBehaviour {
    public int AddQueue = 1;

    private Renderer rend;

    void Start() {
        rend = GetComponent<Renderer>();
        if (rend != null) {
            // sharedMaterial is the material asset itself, so every renderer using it gets the
            // raised queue.
            rend.sharedMaterial.renderQueue += AddQueue;
        } else {
            Invoke("SetProjectorQueue", 0.1f);
        }
    }

    void SetProjectorQueue() {
        GetComponent<Projector>().material.renderQueue += AddQueue;
    }

    void OnDisable() {
        if (rend != null) {
            // A queue of -1 makes the material fall back to its shader's own queue.
            rend.sharedMaterial.renderQueue = -1;
        }
    }
}
