/*
 * Persistent singleton that changes scenes behind a full-screen image: it fades the image to
 * opaque, loads the scene asynchronously, then fades back to transparent. The static currentScene
 * is updated when a load starts, so LoadScene ignores requests for the scene that is current or
 * already loading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour
{
    [SerializeField] private Image fadeImage;
    [SerializeField] private float fadeDuration = 0.5f;
    public static string currentScene = "Menu";
    public static SceneFader Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // The fade image and its parent are kept across loads as well, so the fade-out after
            // loading still has something to draw.
            DontDestroyOnLoad(fadeImage.gameObject);
            DontDestroyOnLoad(fadeImage.transform.parent.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void LoadScene(string sceneName)
    {
        if(sceneName == currentScene)
            return;
        StartCoroutine(FadeAndLoad(sceneName));
        // Set immediately, so repeated triggers during the fade do not start a second load.
        currentScene = sceneName;
    }

    private IEnumerator FadeAndLoad(string sceneName)
    {
        yield return FadeTo(1f);
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        yield return FadeTo(0f);
    }

    private IEnumerator FadeTo(float targetAlpha)
    {
        Color color = fadeImage.color;
        float startAlpha = color.a;
        float time = 0f;

        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            // Starts from the image's current alpha; with fadeDuration 0.5, about 0.25 seconds in
            // the alpha is halfway to the target.
            float newAlpha = Mathf.Lerp(startAlpha, targetAlpha, time / fadeDuration);
            color.a = newAlpha;
            fadeImage.color = color;
            yield return null;
        }

        // The last step can stop short of the target, so the exact target alpha is set here.
        color.a = targetAlpha;
        fadeImage.color = color;
    }
}
