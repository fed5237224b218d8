/*
 * Runs a reward wheel. FixedUpdate turns the wheel image, reads the slot at the top from its z
 * angle and copies that slot's amount and sprite into the result panel. StartGirar starts a spin
 * plus a coroutine that later sets the stopping flag, and the wheel then slows until the stopped
 * flag is set and the panel animates. GiveReward pays the slot out as flying coin or heart
 * objects. On the premium path it asks the shop to buy first, and PremiumPurchaseDone then pays
 * and re-arms the wheel. The three spin flags must all be false before another spin is accepted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class RouletteScript : MonoBehaviour {
    public Image Girador;

    /// <summary>
    /// Target speed in degrees per fixed step; the negative values set by StartGirar turn the wheel
    /// toward lower z angles.
    /// </summary>
    public float velocidadGiro;
    /// <summary>
    /// Spin state: girando is set on start, parando after a random delay, and parado once the wheel
    /// has slowed to rest; all three are cleared together only in the premium branch of
    /// WaitForSwitch.
    /// </summary>
    public bool girando;
    public bool parando;
    public bool parado;

    /// <summary>
    /// Current speed, eased toward velocidadGiro while spinning and toward zero while stopping.
    /// </summary>
    private float actualgirospeed;

    /// <summary>
    /// Index of the slot under the pointer, recomputed every fixed step from the wheel angle.
    /// </summary>
    public int rew;
    public int[] Rewards;
    /// <summary>
    /// Payout kind per slot: 0 pays coins and any other value pays hearts, as read in
    /// GetSmallRewards.
    /// </summary>
    [Range(0, 1)]
    public int[] RewardsTypes;

    public Text BigText;
    public Text DiamondCostText;
    /// <summary>
    /// Amount each flying reward object carries: a tenth of the slot's reward, but at least 1.
    /// </summary>
    public float RewToGive;
    public Text RewardText;
    public Image RewardImage;
    public Text[] RewardsTexts;
    public Image[] RewardsImages;
    public Transform SmallDiamond;
    public Button CollectButton;
    public Button SpinButton;
    public GameObject SpinAgainForVideo;
    public GameObject DiamondPrefab;
    public Transform DiamondTarget;

    public GameObject[] MyButtons;

    public GameObject Shopp;
    public GameObject ShoppDiamondsWindow;

    public Sprite[] ItemsSprites;

    public static RouletteScript Instance = null;

    /// <summary>
    /// Slot index from the previous fixed step, so the panel is refreshed only when the slot
    /// changes.
    /// </summary>
    int OldRew;

    public bool premium = true;

    public Image DotsL;
    public Image DotsR;

    public Sprite Coin;
    public Sprite Heart;

    public Transform CoinTrans;
    public Transform HeartTrans;

    float fillDots;

    /// <summary>
    /// Blocks a second free payout; it is reset only when the premium branch of WaitForSwitch runs.
    /// </summary>
    bool collected;

    public AnimatorControler AnimatorController;

    public ShopScript ScriptShop;

    void Awake()
    {
        
        // Instance is assigned only when premium is true, so an object with premium cleared does
        // not register itself.
        if (premium)
            Instance = this;

    }
    // Use this for initialization
    void Start () {
        RewardText.text = Rewards[rew].ToString();
        // On first start no flag is set, so an initial speed from 5 to 9 is picked; the int
        // overload of Random.Range excludes its upper bound.
        if (!girando && !parando && !parado) {
            girando = false;
            parando = false;
            velocidadGiro = Random.Range(5, 10);
        }

        // RewardsTexts, RewardsImages and ItemsSprites must be at least as long as Rewards; slot i
        // shows amount i with sprite i.
        for (int i = 0; i < Rewards.Length; i++) {

            RewardsTexts[i].text = Rewards[i].ToString("n0");
            RewardsImages[i].sprite = ItemsSprites[i];

        }
        // Animates the side dots every 0.2 seconds, starting after 0.3 seconds.
        InvokeRepeating("UpdateDots", 0.3f, 0.2f);
    }

    void UpdateDots() {

        // The fill runs 0.166, 0.332 … 0.996, then 1.162, which overfills; the following call
        // resets it to 0 and shows 0.166.
        if (fillDots > 1) { fillDots = 0f; }
        DotsL.fillAmount = (fillDots += 0.166f);
        DotsR.fillAmount = fillDots;

    }

    void FixedUpdate() {
        // Each slot spans 360/Length degrees; with 7 rewards that is about 51.43, so an angle of
        // 100 gives 1.94 and rounds to slot 2.
        rew = Mathf.RoundToInt(Girador.transform.localEulerAngles.z / (360f / Rewards.Length));
        // Angles close to 360 round up to 7; this folds them onto slot 0, the same slot as angle
        // 0.
        if (rew == 7)
            rew = 0;

        if (rew != OldRew) {
            ChangeData();
            OldRew = rew;
        }

       

        // While spinning, the speed closes half the gap to the target each fixed step, so it
        // reaches the target within a few steps.
        if (girando && !parando) {
            actualgirospeed = Mathf.Lerp(actualgirospeed, velocidadGiro, 0.5f);
            Girador.transform.localEulerAngles = new Vector3(0, 0, Girador.transform.localEulerAngles.z + actualgirospeed);
        } else if (girando && parando) {
            // While stopping, each step keeps 95% of the speed, so from -10 it takes about 180
            // steps to pass -0.001.
            actualgirospeed = Mathf.Lerp(actualgirospeed, 0, 0.05f);
            Girador.transform.localEulerAngles = new Vector3(0, 0, Girador.transform.localEulerAngles.z + actualgirospeed);
            
            // The speed is negative while stopping, so this turns true once it has decayed to
            // within 0.001 of zero; the small remaining speed is still applied after parado is
            // set.
            if (actualgirospeed >= -0.001f) {

                // parado latches, so the result animation plays once per spin.
                if (!parado) {
                    parado = true;
                    RewardText.transform.parent.parent.GetComponent<Animation>().Play();
                }
            }

        }

    }

    public void StartGirar() {
        
        // Ignored while any flag is still set, so a new spin needs WaitForSwitch to clear them
        // first.
        if (!girando && !parando && !parado) {
            girando = true;
            parando = false;
            velocidadGiro = Random.Range(-5, -15);
            StartCoroutine(WaitForStop());
        }
    }

    /// <summary>
    /// The premium parameter hides the field of the same name and chooses between paying now and
    /// starting the shop purchase.
    /// </summary>
    public void GiveReward(bool premium) {
        if (!collected) {

            if (!premium) {
                // Example: a slot worth 250 gives 25 per object, and a slot worth 10 or less gives
                // 1.
                if (Rewards[rew] <= 10) {
                    RewToGive = 1f;
                    GetSmallRewards();
                }
                else {
                    RewToGive = Rewards[rew] / 10f;
                    GetSmallRewards();
                }
                collected = true;
                StartCoroutine(WaitForSwitch(premium));
            }
            else if (premium) {

                // The payout waits until PremiumPurchaseDone is called.
                ScriptShop.BuyRoulette();
            }
        }
    }

    /// <summary>
    /// Pays the current slot the same way as the free path, without checking collected, then
    /// re-arms the wheel through the premium branch of WaitForSwitch.
    /// </summary>
    public void PremiumPurchaseDone() {
        if (Rewards[rew] <= 10) {
            RewToGive = 1f;
            GetSmallRewards();
        }
        else {
            RewToGive = Rewards[rew] / 10f;
            GetSmallRewards();
        }
        StartCoroutine(WaitForSwitch(true));
    }

    IEnumerator WaitForSwitch(bool Premium) {

        CollectButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(2);

        if (!Premium) {
            // The free path ends here: the window animation plays and the spin flags are left set.
            transform.parent.parent.parent.GetComponent<Animation>().Play();
        }
        else if (Premium) {

            collected = false;

            // Zeroing both offsets makes the reward panel fill its parent again before it is
            // hidden.
            RewardText.transform.parent.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
            RewardText.transform.parent.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
            RewardText.transform.parent.gameObject.SetActive(false);

            CollectButton.gameObject.SetActive(false);
            SpinButton.gameObject.SetActive(true);
            girando = false;
            parando = false;
            parado = false;
        }
    }

    /// <summary>
    /// Activates up to one reward object per unit of reward, limited by the number of SmallDiamond
    /// children. For example, a reward of 50 with 20 children activates all 20, each carrying 5.
    /// </summary>
    void GetSmallRewards() {

        int rewards = Rewards[rew];
        int children = SmallDiamond.childCount;
        if (rewards > children) {
            for (int i = 0; i < children; i++) {

                if (RewardsTypes[rew] == 0) {
                    SmallDiamond.GetChild(i).GetComponent<Image>().sprite = Coin;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().FinalPos = CoinTrans;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().IsLife = false;
                }
                else {
                    SmallDiamond.GetChild(i).GetComponent<Image>().sprite = Heart;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().FinalPos = HeartTrans;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().IsLife = true;
                }

                SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().RewToGive = Mathf.RoundToInt(RewToGive);
                SmallDiamond.GetChild(i).gameObject.SetActive(true);
            }
        }
        else {
            for (int i = 0; i < rewards; i++) {
                if(RewardsTypes[rew] == 0) {
                    SmallDiamond.GetChild(i).GetComponent<Image>().sprite = Coin;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().FinalPos = CoinTrans;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().IsLife = false;
                }
                else {
                    SmallDiamond.GetChild(i).GetComponent<Image>().sprite = Heart;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().FinalPos = HeartTrans;
                    SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().IsLife = true;
                }

                SmallDiamond.GetChild(i).gameObject.SetActive(true);

                SmallDiamond.GetChild(i).GetComponent<CoinRewIngame>().RewToGive = Mathf.RoundToInt(RewToGive);
            }
        }
    }

    IEnumerator WaitForStop() {
        // The wheel spins for 2 to 5 whole seconds before braking, because the int overload
        // excludes 6.
        yield return new WaitForSeconds(Random.Range(2, 6));
        parando = true;
    }

    void ChangeData() {

        // Keeps slot indices outside 0 to 6 away from the arrays.
        if (rew < 7 && rew >= 0) {

            RewardImage.sprite = ItemsSprites[rew];
            RewardText.text = Rewards[rew].ToString("n0");
        }

    }
}
