/*
 * Awake stores the newest panel statically; the static Update methods refresh its texts and do
 * nothing while none exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home screen's top panel with the coins and lives counters.
/// </summary>
public class TopPannelInfo : MonoBehaviour
{
    static TopPannelInfo Instance;

    public Text coinsText;
    public Text livesText;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UpdateCoins();
        UpdateLife();
    }

    public static void UpdateCoins()
    {
        if (Instance != null)
        {
            // n0 adds group separators, so 12345 shows as 12,345 in an English culture.
            Instance.coinsText.text = MultiplayerParams.Instance.GetCoins().ToString("n0");
        }
    }

    public static void UpdateLife()
    {
        if (Instance != null)
        {
            Instance.livesText.text = DataSaveManager.lives.ToString();
        }
    }
}
