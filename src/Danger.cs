/*
 * Trigger that respawns the cat at its checkpoint with full warmth when it enters.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Danger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;
        cat.Restart();
    }
}
