/*
 * Grows the selected UI object tagged "UIZoomable" toward DesiredScale while the mouse button or a
 * touch is held. When the selection changes, the previous object snaps back to scale one. After
 * release, the last object eases back to one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonScaler : MonoBehaviour {

    public Vector3 DesiredScale;
    public float currScale;
    public Transform LastSelected;

    Transform currSelected;

    void Start () {
    }
	
	// Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // Fires only when a different object is now selected, so the one still held keeps
            // growing.
            if (EventSystem.current.currentSelectedGameObject != null && LastSelected != null && LastSelected != EventSystem.current.currentSelectedGameObject.transform)
            {
                LastSelected.localScale = new Vector3(1, 1, 1);
            }

            if (EventSystem.current.currentSelectedGameObject != null)
            {

                if(EventSystem.current.currentSelectedGameObject.tag == "UIZoomable")
                { 
                    currSelected = EventSystem.current.currentSelectedGameObject.transform;
                    // The factor deltaTime × 10 closes about a third of the remaining gap per
                    // frame at 30 fps.
                    currSelected.localScale = Vector3.Lerp(currSelected.localScale, DesiredScale, Time.deltaTime * 10);

                    LastSelected = currSelected;
                }
            }
        }
        else
        {
            if (LastSelected != null)
            {
                LastSelected.localScale = Vector3.Lerp(LastSelected.localScale, Vector3.one, Time.deltaTime * 10 );
            }
        }
    }
}
