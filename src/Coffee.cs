/*
 * A pickup that fades in, then bobs above its spawn point. When the cat touches it, it refills
 * warmth, tells its spawner it was taken, and falls under added gravity while fading and growing
 * until destroyed. Having a Rigidbody2D marks it as taken: that stops the bobbing and blocks a
 * second pickup.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Coffee : MonoBehaviour
{
    /// <summary>
    /// Set by CoffeeSpawner right after Instantiate; the null-conditional call below handles coffee
    /// without a spawner.
    /// </summary>
    public CoffeeSpawner parent;

    [Header("Appearing")]
    [SerializeField] private float appearingTime = 0.25f;
    [SerializeField] private AnimationCurve appearingCurve;

    [Header("Levitation")]
    [SerializeField] private float levitationTime = 0.5f;
    [SerializeField] private float levitationOffset = 0.1f;
    [SerializeField] private AnimationCurve levitationCurve;

    [Header("Destroying")]
    [SerializeField] private float destroyingTime = 0.25f;
    [SerializeField] private float destroyingGravityScale = 2f;
    [SerializeField] private float destroyingScale = 1.25f;
    
    private SpriteRenderer sr;
    private Vector3 initPosition;
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(GetComponent<Rigidbody2D>() != null) // The coffee has Gravity
            return;

        var cat = collision.gameObject.GetComponent<Cat>();
        if(cat == null)
            return;

        cat.DrinkCoffee();
        
        parent?.ReportCoffeeTaken();

        StartCoroutine(Destroying());
        // The added body ends the Levitation loop on its next check and makes later trigger
        // entries return early.
        gameObject.AddComponent<Rigidbody2D>().gravityScale = destroyingGravityScale;

        // The fall starts from the spawn point raised by the full levitationOffset.
        transform.position = initPosition + new Vector3(0f, levitationOffset);
    }

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0f);

        // Spawn point; the bob and the pickup position are offsets from it.
        initPosition = transform.position;
    }
    private void Start()
    {
        StartCoroutine(Appearing());
    }

    IEnumerator Appearing()
    {
        float start = Time.time;
        float passed = 0f;

        while(passed < appearingTime)
        {
            passed = Time.time - start;
            // On the last frame the ratio can pass 1 slightly, and the curve is evaluated there.
            float ratio = passed/appearingTime;

            var color = sr.color;
            sr.color = new Color(color.r, color.g, color.b, appearingCurve.Evaluate(ratio));

            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Levitation());
    }

    IEnumerator Levitation()
    {
        while(GetComponent<Rigidbody2D>() == null) // Will not levitate if the coffee has Gravity
        {
            // Time.time % levitationTime runs from 0 to levitationTime, so the curve is sampled
            // over that many seconds rather than 0 to 1; with 0.5 it samples 0 to 0.5.
            transform.position = initPosition + new Vector3(0f, levitationOffset * levitationCurve.Evaluate(Time.time%levitationTime));

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Destroying()
    {
        float start = Time.time;
        float passed = 0f;

        while(passed < destroyingTime)
        {
            passed = Time.time - start;
            float ratio = passed/destroyingTime;

            var color = sr.color;
            sr.color = new Color(color.r, color.g, color.b, 1f - ratio);

            // Grows from scale 1 to destroyingScale (1.25 by default) as it fades.
            transform.localScale = Vector3.Lerp(Vector3.one, destroyingScale * Vector3.one, ratio);

            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }

}
