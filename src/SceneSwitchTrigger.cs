/*
 * Trigger that fades to the configured scene through SceneFader when an object with a Cat enters;
 * a request for the current scene is ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SceneSwitchTrigger : MonoBehaviour
{
    [SerializeField] private string sceneName;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Cat>() == null)
            return;
        
        SceneFader.Instance.LoadScene(sceneName);
    }
}
