/*
 * Resizes this horizontal layout to the canvas width times its child count, at the parent's
 * height. The layout group is disabled during the resize and re-enabled 0.1 s later.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(HorizontalLayoutGroup))]
public class AutoScaler : MonoBehaviour {

    RectTransform ThisRect;
    RectTransform ParentRect;
    public Canvas ParentCanvas;
    // Use this for initialization
    void Awake()
    {
        GetComponent<HorizontalLayoutGroup>().enabled = false;
        ThisRect = gameObject.GetComponent<RectTransform>();
        ParentRect = transform.parent.GetComponent<RectTransform>();
        // For example, a canvas 1080 wide with 3 children gives a width of 3240.
        ThisRect.sizeDelta = new Vector2(ParentCanvas.GetComponent<RectTransform>().sizeDelta.x * gameObject.transform.childCount, ParentRect.rect.height); 
        Invoke("FixHorizontalLayout", 0.1f);
    }

    void FixHorizontalLayout()
    {
        GetComponent<HorizontalLayoutGroup>().enabled = true;
    }


	
}
