/*
 * Spawns one coffee at start and tracks whether it is still out. ReportCoffeeTaken clears the
 * flag, and only then does RequestSpawnCoffee create a new one.
 */
using UnityEngine;

public class CoffeeSpawner : MonoBehaviour
{
    [SerializeField] private Coffee coffeePrefab;

    private bool coffeeMade = false;

    void Start()
    {
        SpawnCoffee();
    }

    void SpawnCoffee()
    {
        var o =  Instantiate(coffeePrefab, transform.position, Quaternion.identity);
        o.parent = this;
        coffeeMade = true;
    }

    public void ReportCoffeeTaken()
    {
        coffeeMade = false;
    }

    public void RequestSpawnCoffee()
    {
        if(!coffeeMade)
            SpawnCoffee();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.chocolate;
        // Sizes the gizmo from the prefab's BoxCollider2D, so the prefab needs one for this to
        // draw.
        Gizmos.DrawWireCube(transform.position, coffeePrefab.GetComponent<BoxCollider2D>().size);
    }

}
