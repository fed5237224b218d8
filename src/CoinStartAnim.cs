/*
 * Tints this Image to half-transparent black, then enables each child coin with RewPerCoin as its
 * reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinStartAnim : MonoBehaviour {

    public int RewPerCoin;
    // Use this for initialization
	void Start () {
        GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        foreach (Transform child in transform)
        {
            child.GetComponent<CoinRewIngame>().RewToGive = RewPerCoin;
            child.gameObject.SetActive(true);
        }
	}
}
