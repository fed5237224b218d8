/*
 * Sets this Image to the cup sprite indexed by the selected multiplayer mode's numeric value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCupFastScript : MonoBehaviour {

    public Sprite[] Cups;

	// Use this for initialization
	void Start () {
        GetComponent<Image>().sprite = Cups[(int)MultiplayerParams.Instance.GetSelectedMode()];
	}

}
