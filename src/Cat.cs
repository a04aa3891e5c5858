/*
 * Player character. Move input sets a horizontal velocity that is applied each physics step, and
 * jump input uses grounding checks with coyote time and a jump buffer. Warmth drains over time,
 * refills while isWarming is set or on coffee, and at zero respawns the cat at its saved
 * checkpoint. A checkpoint change is written through SaveManager. Start reads the saved id,
 * restarts, then snaps the camera, and Update mirrors warmth into the UI bar.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody2D))]
public class Cat : MonoBehaviour
{
    [SerializeField] private float speed = 1f;
    /// <summary>
    /// Captured in Awake so SlowRoutine can restore the configured speed after a slowdown.
    /// </summary>
    private float initSpeed;
    [SerializeField] private float slowSpeed = 0.1f;
    [SerializeField] private float slowTime = 1f;
    [SerializeField] private float jumpForce = 15f;
    [SerializeField] private float coyotTime = 0.2f;
    [SerializeField] private float jumpBufferTime = 0.2f;
    [SerializeField] private float groundCheckRadius = 0.1f;
    [SerializeField] private Transform[] grounding;
    [SerializeField] private LayerMask groundLayer;

    // WARMTH
    private float warmthLevel = 1f;
    [SerializeField] private float warmthDecrease = 0.003f;
    [SerializeField] private float warmthIncrease = 0.003f;
    [SerializeField] private Image warmFillArea;
    [SerializeField] private Color coldColor;
    [SerializeField] private Color warmColor;
    [SerializeField] private Slider warmthBar;
    private int checkpointID = 0;
    public int CheckpointID
    {
        get => checkpointID;
        set
        {
            // Repeated entries into the same checkpoint return here, so the save file is only
            // rewritten on a real change.
            if(checkpointID == value)
                return;
            checkpointID = value;
            SaveManager.instance.SaveOnCheckpoint(checkpointID);
        }
    }

    public float WarmthLevel
    {
        get => warmthLevel;
        set
        {
            // Clamps to the range 0 to 1, so 1.2 becomes 1 and -0.01 becomes 0.
            if (value >= 0f && value <= 1f)
                warmthLevel = value;
            else if (value < 0f)
                warmthLevel = 0f;
            else
                warmthLevel = 1f;

        }
    }

    public bool isWarming = false;

    private float impact;

    private Rigidbody2D rb;

    private bool isGrounded;
    /// <summary>
    /// The getter has side effects: it tracks the grounded-to-airborne transition in isGrounded and
    /// lastUnGrounded, so it can be read several times per step and still record the fall time only
    /// once.
    /// </summary>
    private bool IsGrounded { 
        get { 
            bool result = false;
            foreach (var gTransform in grounding)
            {
                if(Physics2D.OverlapCircle(gTransform.position, groundCheckRadius, groundLayer))
                {
                    result = true;
                    break;
                }
            }

            if(result)
            {
                isGrounded = true;
                return true;
            }

            if (isGrounded) { 
                // Se cae el OverlapCircle por primera vez, registra el tiempo exacto de la caida
                // A jump's rise is no fall: it opens no coyote window for a second jump.
                if (rb.linearVelocityY <= 0f)
                    lastUnGrounded = Time.time;
                isGrounded = false;
            }

            // Coyote window: after a fall recorded at t=5.0 with coyotTime 0.2, a check at 5.1
            // still counts as grounded and one at 5.25 does not.
            if (Time.time - lastUnGrounded < coyotTime)
                return true;
            else
                return false;
        }
    }
    private float lastUnGrounded;

    private float jumpStartTime;
    private bool jumpBuffered = false;

    Animator animator;


    // * FUNCTIONS
    public void Restart()
    {
        WarmthLevel = 1f;
        GoToCheckoint();
    }

    public void DrinkCoffee()
    {
        WarmthLevel = 1f;
    }

    public void temporalSlowdown()
    {
        StartCoroutine(SlowRoutine());
    }

    /// <summary>
    /// The current impact is rescaled with its sign kept, so a held move key changes speed at once;
    /// with overlapping slowdowns the first one to finish restores initSpeed.
    /// </summary>
    System.Collections.IEnumerator SlowRoutine()
    {
        speed = slowSpeed;
        if(impact != 0)
            impact = speed * Mathf.Sign(impact);
        yield return new WaitForSeconds(slowTime);
        speed = initSpeed;
        if(impact != 0)
            impact = speed * Mathf.Sign(impact);

    }

    private void GoToCheckoint()
    {
        var checkpoints = FindObjectsByType<Checkpoint>(FindObjectsSortMode.None);

        foreach(var checkpoint in checkpoints)
        {
            // If no checkpoint matches, the position is left unchanged; if several match, the last
            // one found wins.
            if(this.checkpointID == checkpoint.ID)
                transform.position = checkpoint.transform.position;
        }
    }

    private void OnMove(InputValue value)
    {
        // The axis value times speed becomes the velocity applied in FixedUpdate, and its sign
        // flips the sprite through localScale x.
        impact =  value.Get<float>() * speed;
        if(impact < 0f)
        {
            transform.localScale = new Vector3(-1,1,1);
        }
        else if(impact > 0f)
        {
            transform.localScale = new Vector3(1,1,1);
        }
        animator.SetBool("walking", impact != 0);
    }
    private void OnJump()
    {
        if (!IsGrounded)
        {
            // While airborne the request is only remembered, so FixedUpdate can replay it if the
            // cat lands within jumpBufferTime.
            jumpBuffered = true;
            jumpStartTime = Time.time;
            return;
        }


        jumpBuffered = false;
        // Since Time.time is never negative, this makes Time.time - lastUnGrounded at least
        // coyotTime, closing the coyote window so the same jump cannot be repeated in the air.
        lastUnGrounded = -coyotTime;

        animator.SetBool("jumping", true);

        // Clearing the vertical velocity first gives the same impulse result whether the cat was
        // falling (a coyote jump) or resting.
        rb.linearVelocityY = 0f;
        rb.AddForce(transform.up * jumpForce, ForceMode2D.Impulse);

    }


    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        initSpeed = speed;
    }
    
    void Start()
    {
        // Writes the field directly rather than the property, so loading the save does not write
        // it back.
        checkpointID = SaveManager.instance.GetCheckpoint();

        animator = GetComponentInChildren<Animator>();

        Restart();

        // Runs after Restart so the camera snaps to the respawn position.
        FindAnyObjectByType<CameraController>()?.Init();
    }

    void FixedUpdate()
    {
        // Movement
        var dir = transform.localScale.x > 0 ? 1 : -1;

        // A ray of 0.6 units in the facing direction; when it hits ground and input pushes that
        // way, horizontal velocity is zeroed instead.
        if (Physics2D.Raycast(transform.position, Vector2.right * dir, 0.6f, groundLayer).collider != null
            && impact * dir > 0)
            rb.linearVelocityX = 0;
        else
            rb.linearVelocityX = impact;

        // Warmth
        WarmthLevel -= warmthDecrease * Time.fixedDeltaTime;
        // With the default equal rates, warming cancels the drain. At full warmth the drain lowers
        // the level slightly and this restores it to 1.
        WarmthLevel += warmthIncrease * Time.fixedDeltaTime * (isWarming ? 1 : 0);
        // Reaching zero restores full warmth and returns the cat to its checkpoint.
        if (warmthLevel <= 0)
            Restart();

        // Jump Buffer
        if (jumpBuffered && Time.time - jumpStartTime <= jumpBufferTime && IsGrounded)
            OnJump();
        else if (jumpBuffered && Time.time - jumpStartTime > jumpBufferTime)
            jumpBuffered = false;

        // Animations
        if (!IsGrounded)
            animator.SetBool("walking", false);
        else
            animator.SetBool("walking", impact != 0);
    
        // Leaving the ground switches from the jumping to the flying animation state, and landing
        // clears flying below.
        if (!animator.GetBool("flying") && !IsGrounded)
        {
            animator.SetBool("jumping", false);
            animator.SetBool("flying", true);
        }

        if (animator.GetBool("flying") && IsGrounded)
            animator.SetBool("flying", false);



    }

    void Update()
    {
        // Blends linearly from coldColor at warmth 0 to warmColor at 1; the three-argument Color
        // has alpha 1.
        warmFillArea.color = new Color(coldColor.r + (warmColor.r - coldColor.r) * warmthLevel, coldColor.g + (warmColor.g - coldColor.g) * warmthLevel, coldColor.b + (warmColor.b - coldColor.b) * warmthLevel);

        warmthBar.value = warmthLevel;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        foreach(var gTransform in grounding)
        {
            Gizmos.DrawWireSphere(gTransform.position, groundCheckRadius);   
        }
    }
}
