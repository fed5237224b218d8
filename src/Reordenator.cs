using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class Reordenator : MonoBehaviour {
	public int lastChilds;
	// Use this for initialization
	void Start () {
		lastChilds = transform.childCount;
	}
	
	// Update is called once per frame
	void Update () {
		if (lastChilds < transform.childCount) {
			// Unity appends new children last; moving it first keeps the newest item on top.
			transform.GetChild (transform.childCount - 1).SetAsFirstSibling ();
		}
		lastChilds = transform.childCount;
	}
}
