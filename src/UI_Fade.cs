/*
 * When enabled, grows a CanvasGroup from invisible and zero scale to full opacity and full scale.
 * FadeOut runs the same animation in reverse. Both stop every running coroutine first, so only one
 * fade runs at a time.
 */
using UnityEngine;
using System.Collections;

public class UI_Fade : MonoBehaviour {

    private bool uiEnabled;
    private CanvasGroup CanvasG;
    private RectTransform myTransform;
    private const float scaleFactor = 0.03f;
    private const float alphaFactor = 3f;
    private const float speed = 4f;

    private void OnEnable()
    {
        uiEnabled = true;
        // The components are looked up again on each enable. A missing CanvasGroup or
        // RectTransform leaves its field null.
        CanvasG = GetComponent<CanvasGroup>();
        myTransform = GetComponent<RectTransform>();
        FadeIn();
    }

    private IEnumerator Fade(float init, float sign)
    {
        float progress = 0;
        bool looping = true;
        while(looping)
        {
            // At speed 4, a fade takes about 0.25 s. Progress is clamped to 1 so the last frame
            // lands exactly on the target.
            progress += Time.deltaTime * speed;
            if (progress >= 1)
            {
                looping = false;
                progress = 1;
            }

			// With init 1 and sign -1, alpha and scale run from 1 down to 0.
			float cProgress = init + (progress * sign);

			CanvasG.alpha = cProgress;
            myTransform.localScale = Vector3.one * EaseInOut(cProgress);

			yield return new WaitForEndOfFrame();
		}
	}

	public void FadeIn()
    {
		this.StopAllCoroutines();

        CanvasG.alpha = 0;
        myTransform.localScale = new Vector3(0, 0, 0);

        StartCoroutine(Fade(0, 1));
    }

    public void FadeOut()
    {
		this.StopAllCoroutines();

        CanvasG.alpha = 1;
		myTransform.localScale = Vector3.one;

		StartCoroutine(Fade(1, -1));
    }

    private static float EaseInOut(float x)
    {
        // The curve maps 0 to 0, 0.5 to 0.5 and 1 to 1, and 0.25 to 0.0625 / 0.625 = 0.1, so scale
        // changes slowly near both ends.
        return (x * x)/ ((x * x) + ((1f-x) * (1f-x)));
    }
}
