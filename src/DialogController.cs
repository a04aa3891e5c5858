/*
 * Runs one text box. ShowText scales the box up along appearCurve and then types its text one
 * character at a time, and HideText scales it down to zero. The shown flag makes ShowText refuse
 * while text is up, and callers use its return value to know whether they opened it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class DialogController : MonoBehaviour
{
    [SerializeField] private float showTime = 0.25f;
    [SerializeField] private float printTextSpeed = 1f; // Time in secconds to print one character
    [SerializeField] private AnimationCurve appearCurve;
    private TextMeshProUGUI tmp;

    private bool shown = false;

    public bool ShowText(string text)
    {
        // Returning false here tells the caller another text already holds the box.
        if(shown)
            return false;

        // Resseting the routine
        StopAllCoroutines();

        // Resseting the text
        tmp.text = "";

        shown = true;
        StartCoroutine(ShowRoutine(text));
        
        return true;
    }

    public void HideText()
    {
        shown = false;
        StartCoroutine(HideRoutine());
    }

    IEnumerator ShowRoutine(string text)
    {
        float start = Time.time;
        float passed = 0f;

        // Growing
        while(passed < showTime)
        {
            passed = Time.time - start;
            float ratio = passed/showTime;

            transform.localScale = Vector3.one*appearCurve.Evaluate(ratio);

            yield return new WaitForEndOfFrame();
        }
        transform.localScale = Vector3.one;

        //Printing text
        yield return PrintRoutine(text);
    }

    IEnumerator HideRoutine()
    {
        float start = Time.time;
        float passed = 0f;

        // Destroying
        while(passed < showTime)
        {
            passed = Time.time - start;
            float ratio = passed/showTime;

            transform.localScale = (1f - ratio)*Vector3.one;

            yield return new WaitForEndOfFrame();
        }
        transform.localScale = Vector3.zero;
    }

    IEnumerator PrintRoutine(string text)
    {
        float start = Time.time;
        float passed = 0f;
        // Total typing time is per-character time times length: 0.05 and 20 characters give 1
        // second. For empty text the loop is skipped and the box shows "".
        float printTextTime = printTextSpeed * text.Length;
        while(passed < printTextTime)
        {
            passed = Time.time - start;
            float ratio = passed/printTextTime;

            string result = "";
            // The loop keeps the first ratio*length characters, so halfway through 10 characters 5
            // show; the inner guard stops indexing past the end when the ratio passes 1.
            for(int i = 0; i < ratio * text.Length; i++)
            {
                if(i < text.Length)
                    result += text[i].ToString();
            }

            tmp.text = result;

            yield return new WaitForEndOfFrame();
        }
        tmp.text = text;
    }


    void Awake()
    {
        tmp = GetComponentInChildren<TextMeshProUGUI>();
        // Starts at scale zero so the box is invisible until ShowText grows it.
        transform.localScale = Vector3.zero;
    }
    
}
