/*
 * Persistent singleton that enables an input action and, when it is performed, fades to the "Menu"
 * scene through SceneFader. Duplicates destroy themselves in Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Exiter : MonoBehaviour
{
    public InputAction pauseAction;

    public static Exiter instance { get; private set; }

    void OnExit(InputAction.CallbackContext context)
    {
        SceneFader.Instance.LoadScene("Menu");
    }

    void OnEnable()
    {
        pauseAction.Enable();
        // Subscribing on enable and unsubscribing on disable keeps the handler attached only while
        // the component is active.
        pauseAction.performed += OnExit;
    }

    void OnDisable()
    {
        pauseAction.performed -= OnExit;
        pauseAction.Disable();
    }

    void Start()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

}
