/*
 * Shows a cross-promotion panel (the first child) at most once per run, and only when the network
 * is reachable. Two coroutines run in parallel: one downloads a text used as the store link, and
 * the other downloads an image for the RawImage. The image width is then rescaled to match the
 * image's aspect ratio. Play opens the downloaded link and hides the panel, while an empty link
 * hides the panel at once.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class CrossPromoScript : MonoBehaviour
{
    public GameObject loadingAnim;
    public RawImage img;
    /// <summary>
    /// Static, so after one instance shows the panel, later instances or scene reloads skip it.
    /// </summary>
    private static bool salio = false;
    private string texts = string.Empty;
    private string linkUrl = "http://promo-host.example/crosspromotion/googlePlayLink.txt";
    private string imageUrl = "http://promo-host.example/crosspromotion/portrait/CrossPromo.png";

    private void Start()
    {
        if (!salio && Application.internetReachability != NetworkReachability.NotReachable)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            salio = true;
            StartCoroutine("LoadText");
            StartCoroutine("LoadImage");

            RectTransform rect = img.GetComponent<RectTransform>();
            rect.localScale = new Vector3(1, 1, 1);
            rect.sizeDelta = rect.parent.GetComponent<RectTransform>().rect.size;
            // Sets a provisional width of height*624/1280 until the image arrives, e.g. a parent
            // 1280 high gives 624 wide.
            rect.sizeDelta = new Vector2(rect.sizeDelta.y / 1280 * 624, rect.sizeDelta.y);
        }
    }


    IEnumerator LoadImage()
    {
        yield return 0;
        WWW imgLink = new WWW(imageUrl);

        yield return imgLink;

        img.texture = imgLink.texture;
        img.color = Color.white;

        RectTransform imgRect = img.GetComponent<RectTransform>();
        // Keeps the height and matches the texture's aspect, e.g. height 1280 with a 512x1024
        // texture gives width 640.
        imgRect.sizeDelta = new Vector2(imgRect.sizeDelta.y / img.texture.height * img.texture.width, imgRect.sizeDelta.y);

        if (loadingAnim != null)
        {
            loadingAnim.gameObject.SetActive(false);
        }
    }

    IEnumerator LoadText()
    {
        yield return 0;
        WWW textLink = new WWW(linkUrl);

        yield return textLink;

        this.texts = textLink.text;
        // An empty download result closes the panel, since Play would have nothing to open.
        if (texts == string.Empty)
        {
            OnClickQuit();
        }
    }

    public void OnClickPlay()
    {
        if (texts != string.Empty)
        {
            Application.OpenURL(texts);
            OnClickQuit();
        }
    }

    public void OnClickQuit()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
