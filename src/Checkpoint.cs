/*
 * Trigger that stores its id as the cat's checkpoint, marks the cat as warming while it stays
 * inside, and asks every coffee spawner to replace coffee that was taken.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Checkpoint : MonoBehaviour
{
    [SerializeField] private int id;
    public int ID
    {
        get => id;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;
        
        // The property setter saves only when the id differs from the current one.
        cat.CheckpointID = this.ID;

        cat.isWarming = true;

        var coffeeSpawners = FindObjectsByType<CoffeeSpawner>(FindObjectsSortMode.None);
        // Spawners whose coffee is still present ignore the request.
        foreach(var coffeeSpawner in coffeeSpawners)
            coffeeSpawner.RequestSpawnCoffee();

    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;
        
        cat.isWarming = false;
    }

}
