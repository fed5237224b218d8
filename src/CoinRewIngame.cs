/*
 * A reward coin or life. It first bursts toward a random point near where it was enabled, and
 * after a delay flies to FinalPos. Once within 0.1 units of FinalPos it grants RewToGive coins or
 * lives, returns to its original parent and position, and disables itself, ready to be enabled
 * again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class CoinRewIngame : MonoBehaviour {

    public int RewToGive;


    Vector3 ClosestPos;

    public Transform FinalPos;
    public float FinalPosSpeed;

    public bool IsLife;

    Vector3 StartPos;

    Transform StartParent;

    public float ExplosionDistance;
    public float ExplosionSpeed;

    public float TimeAfterExplosion;

    bool ClosingDone = false;

    bool gaveReward = false;

    void OnEnable()
    {
        StartParent =  transform.parent;

        StartPos = transform.position;

        // Random offset of up to ±ExplosionDistance on x and y, with z unchanged.
        ClosestPos = new Vector3(transform.position.x + Random.Range(-ExplosionDistance, ExplosionDistance),
            transform.position.y + Random.Range(-ExplosionDistance, ExplosionDistance),
            transform.position.z);

        StartCoroutine(WaitForExplosion());
    }

    IEnumerator WaitForExplosion()
    {
        yield return new WaitForEndOfFrame();
        // Waits a frame, then reparents to the object four levels up. The original parent is
        // restored after the reward.
        transform.SetParent(transform.parent.parent.parent.parent);
        // The extra random 0–1 s staggers when each coin starts heading to FinalPos.
        yield return new WaitForSeconds(TimeAfterExplosion + Random.Range(0f, 1f));
        ClosingDone = true;
        ClosestPos = FinalPos.position;
    }
	// Update is called once per frame
	void Update () {
        if (!ClosingDone)
        {
            // Lerping by deltaTime × speed eases out: each frame covers a fraction of the
            // remaining gap.
            transform.position = Vector3.Lerp(transform.position, ClosestPos, Time.deltaTime * ExplosionSpeed);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, ClosestPos, Time.deltaTime * FinalPosSpeed);
        }

        if(Vector3.Distance(transform.position, FinalPos.position) <= 0.1f)
        {
            // Alpha is multiplied by 0.8. At full alpha the first frame in range leaves 0.8, which
            // is above 0.1, so the reward and reset happen on that same frame.
            GetComponent<Image>().color = new Color(1, 1, 1, GetComponent<Image>().color.a * 0.8f);

            if (GetComponent<Image>().color.a > 0.1f && !gaveReward)
            {
                gaveReward = true;
                //Reward 
                
                if (!IsLife)
                {
                    MultiplayerParams.Instance.ModifyUserCoins(RewToGive);
                    TopPannelInfo.UpdateCoins();
                }
                else
                {
                    // For a life, the new total is also pushed to energy, the top panel and saved
                    // data.
                    DataSaveManager.lives += RewToGive;
                    DataSaveManager.energy.UpdateEnergyFromManager();
                    TopPannelInfo.UpdateLife();
                    DataSaveManager.SaveData();
                }

                //Return
                ClosingDone = false;
                transform.SetParent(StartParent);
                transform.position = StartPos;
                // Colour and flags are restored so the next OnEnable starts clean.
                GetComponent<Image>().color = Color.white;
                gaveReward = false;
                gameObject.SetActive(false);
            }
        }
	}
}
