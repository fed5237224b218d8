/*
 * Scrolls the material's main texture offset in repeating steps. A coroutine ramps x from 0 to
 * 0.125 × step over about one second of frames, then does the same for y, then increments step and
 * starts itself again. Step wraps from 8 back to 1.
 */
using UnityEngine;
using System.Collections;
using Photon;

public class AnimationPancartas : MonoBehaviour {

    [SerializeField]
    Material mat;
    Vector2 offset;
    int step;


	// Use this for initialization
	void Start () {
        offset = new Vector2();
        step = 1;

        StartCoroutine(AnimateOffset());


    }

    IEnumerator AnimateOffset()
    {
        mat.mainTextureOffset = offset;

        float lerp = 0;
        while (lerp < 1)
        {
            // x restarts at 0 on every pass, while y keeps last pass's value until the y loop
            // begins. For example, with step 3, x goes from 0 to about 0.375.
            offset.x =  0.125f * step * lerp;

            mat.mainTextureOffset = offset;
            yield return new WaitForEndOfFrame();
            lerp += Time.deltaTime;
        }
        // lerp usually ends slightly above 1, so the stored value lands just past the target. It
        // is applied at the start of the next loop or pass.
        offset.x = 0.125f * step * lerp;

        lerp = 0;
        while (lerp < 1)
        {
            offset.y =  0.125f * step * lerp;

            mat.mainTextureOffset = offset;
            yield return new WaitForEndOfFrame();
            lerp += Time.deltaTime;
        }
        offset.y = 0.125f * step * lerp;

        step++;
        if(step == 8)
        {
            step = 1;
        }

        // A fresh coroutine is started instead of looping, so the animation continues until the
        // behaviour stops running coroutines.
        StartCoroutine(AnimateOffset());
    }
}
