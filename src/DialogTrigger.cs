/*
 * A hint sprite that fades in as the cat nears. When the cat enters its trigger, it opens the
 * shared dialog with its message and slows the cat. When the cat leaves, the hint that opened the
 * dialog hides it and can fade out and destroy itself. Hints tied to a checkpoint earlier than the
 * saved one are removed at start.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class DialogTrigger : MonoBehaviour
{
    [SerializeField] private string message = "blank message";
    [SerializeField] private float radius = 5f;            
    [SerializeField] private float inRadius = 1f;            
    [SerializeField] private bool destroyOnExit = true;
    [SerializeField] private float destroyTime = 0.5f;
    /// <summary>
    /// -1 keeps the hint whatever checkpoint is saved.
    /// </summary>
    [SerializeField] private int lastCheckpoint = -1;
    private Cat cat;
    private SpriteRenderer sr;
    private DialogController dialog; // There should be only one DialogController on the map
    private bool isDestroying = false;
    private bool opened = false;

    /// <summary>
    /// Counts cat colliders inside, so exit handling waits until the last one leaves.
    /// </summary>
    int catCounter = 0;

    void Awake()
    {
        cat = FindAnyObjectByType<Cat>();
        dialog = FindAnyObjectByType<DialogController>();

        if(cat == null || dialog == null)
        {
            Debug.LogError("Can't find cat or DialogController");
            Destroy(gameObject);
            return;
        }

        sr = GetComponent<SpriteRenderer>();
        var color = sr.color;
        color.a = 0f;
        sr.color = color;
    }

    void Start()
    {
        // With lastCheckpoint 2, a saved checkpoint of 3 removes the hint, while a saved
        // checkpoint of 2 keeps it.
        if(lastCheckpoint != -1 && lastCheckpoint < cat.CheckpointID)
            Destroy(gameObject);
    }

    void Update()
    {
        if(isDestroying)
            return;
        
        // Alpha Appearing
        float dist = (cat.transform.position - transform.position).magnitude - inRadius;

        if(dist < 0)
            dist = 0;
        
        if(dist > radius)
            return;
        
        Color color = sr.color;
        // Opacity falls linearly over radius: with radius 5 and a distance of 2.5, alpha is 0.5.
        // Beyond radius the alpha is left as it was.
        color.a = 1f-(dist/radius);

        sr.color = color;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(isDestroying)
            return;

        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;

        catCounter++;

        // Only the hint whose ShowText call succeeded marks itself opened and slows the cat.
        if(dialog.ShowText(message))
        {
            opened = true;
            cat.temporalSlowdown();
        }
    
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(isDestroying)
            return;

        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;

        catCounter--;

        // Only the hint whose text opened hides it, so leaving one that never opened keeps the
        // other hint's text, and this hint.
        if(catCounter > 0 || !opened)
            return;

        opened = false;
        dialog.HideText();
    
        if(destroyOnExit)
            StartCoroutine(DestroyRoutine());

    }
    IEnumerator DestroyRoutine()
    {
        // Set first so Update stops changing alpha and the trigger handlers ignore the cat during
        // the fade.
        isDestroying = true;
        
        float start = Time.time;
        float passed = 0f;

        while(passed < destroyTime)
        {
            passed = Time.time - start;
            float ratio = passed/destroyTime;

            var color = sr.color;
            color.a = 1f-ratio;
            sr.color = color;

            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, radius);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, inRadius);
    }
}
