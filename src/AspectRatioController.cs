using UnityEngine;

/// <summary>
/// Letterboxes or pillarboxes the camera viewport so the visible area keeps targetAspect on any
/// screen shape.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AspectRatioController : MonoBehaviour
{
    [Header("Target Aspect Ratio")]
    public float targetAspect = 16f / 9f;

    void Start()
    {
        AdjustCamera();
    }

    private void AdjustCamera()
    {
        // Calculate the screen's aspect ratio
        float screenAspect = (float)Screen.width / Screen.height;

        // Calculate the scale factor
        float scale = screenAspect / targetAspect;

        // Get the camera component
        Camera camera = GetComponent<Camera>();

        // If the screen aspect ratio is less than the target, adjust the camera's viewport rectangle vertically
        if (scale < 1f)
        {
            Rect rect = camera.rect;
            rect.width = 1f;
            rect.height = scale;
            rect.x = 0f;
            // Centers the band vertically; with a 4:3 screen and 16:9 target, scale is 0.75, so
            // height 0.75 and y 0.125.
            rect.y = (1f - scale) / 2f;
            camera.rect = rect;
        }
        else // If the screen aspect ratio is greater than the target, adjust the camera's viewport rectangle horizontally
        {
            float invScale = 1f / scale;
            Rect rect = camera.rect;
            rect.width = invScale;
            rect.height = 1f;
            // Centers horizontally; on a 21:9 screen (about 2.33) scale is about 1.31, so width
            // about 0.76 and x about 0.12.
            rect.x = (1f - invScale) / 2f;
            rect.y = 0f;
            camera.rect = rect;
        }
    }

    // Optionally handle camera resizing at runtime (e.g., window resizing in the editor or platforms that support it)
    void OnPreRender()
    {
        // Runs before every render of this camera, so resizes are picked up without a separate
        // check.
        AdjustCamera();
    }
}
