/*
 * Runs a customization screen where the player previews skin, uniform, boots and ball on shared
 * materials, then buys the preview. Tab buttons set currentView, and that routes
 * ChangeElementTexture's arrow presses to one category. Each category keeps a selected index that
 * wraps around its TextureHolder array. The current* indices mirror what PlayerEquipment has
 * equipped and the selected* indices hold the preview. GearManager supplies prices for unowned
 * selections and the stats used by bars that compare equipped totals against selected totals.
 * BuySelected spends coins, unlocks and equips the items that differ, then reloads the equipped
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PlayerCustomization : MonoBehaviour {
	[SerializeField]
	private PlayerEquipment playerEquipment;
	[SerializeField]
	private Material piel, camiseta, pantalones, calcetines, botas, pelota;
	[SerializeField]
	private TextureHolder textureHolder;
	[SerializeField]
	private Text ballPriceText, bootsPriceText, equipPriceText, totalPriceText;

	/// <summary>
	/// ClickedButton maps buttons 0 to 4 onto SKIN, UNIFORM, BOOTS, BALL and NAME;
	/// ChangeElementTexture acts only on the first four.
	/// </summary>
	public enum VIEWSTATUS
	{
		DEFAULT,
		SKIN,
		UNIFORM,
		BOOTS,
		BALL,
		NAME,
		DORSAL
	}

	/// <summary>
	/// Indices of the equipped items, read from PlayerEquipment. They serve both as TextureHolder
	/// indices and as GearManager IDs.
	/// </summary>
	private int currentSkin, currentGear, currentBoots, currentBall;
	/// <summary>
	/// Preview indices moved by the arrow handlers. They equal the current ones whenever nothing is
	/// being previewed.
	/// </summary>
	private int selectedSkin, selectedGear, selectedBoots, selectedBall;
	/// <summary>
	/// Each price is 0 when its selected item is owned, so totalPrice is exactly what BuySelected
	/// charges.
	/// </summary>
	private int gearPrice, bootsPrice, ballPrice, totalPrice;
	//stat bars variables

	private float currentPower, currentEffect, currentAcc;
	/// <summary>
	/// Handle of the running AnimateAddedBars, kept so that a newer selection can stop it.
	/// </summary>
	private Coroutine addedBars;

	[SerializeField]
	private Image currentPowerFill, addPowerFill, currentEffectFill, addEffectFill, currentAccFill, addAccFill;
	[SerializeField]
	private Image lessPowerFill, lessEffectFill, lessAccFill;

	[SerializeField]
	private GearManager gearManager;

	/// <summary>
	/// Maps normalized time 0..1 to a lerp factor. animDuration times only the equipped-stat
	/// animation; preview bars use a fixed 0.5 s.
	/// </summary>
	public AnimationCurve barsAnimation;
	public float animDuration;

	private VIEWSTATUS currentView;



	/// <summary>
	/// Tab buttons in the order ClickedButton handles them. At least five are required, because
	/// case 4 indexes Buttonez[4].
	/// </summary>
	public Button[] Buttonez;

	public GameObject NoCoinsPopUp;

	public GameObject NameAndNumber;

	public GameObject Custom3DObjects;

	[SerializeField]
	private CustomizationCamera customCam;
	[SerializeField]
	private Animator customAnimator;

	private void Start()
	{
		LoadCurrentCharacterData();

		// The preview starts at the equipped items, so GetSelectedPrice below yields zero for any
		// of them that report as owned.
		selectedSkin = currentSkin;
		selectedGear = currentGear;
		selectedBoots = currentBoots;
		selectedBall = currentBall;

		currentView = VIEWSTATUS.DEFAULT;
		LoadCharacterTextures();
		GetSelectedPrice();
		// AnimateCurrentBars sets currentPower, currentEffect and currentAcc before its first
		// yield, so those fields are filled by the time Start returns.
		LoadCurrentStatBars();

		// Opens the skin tab, which also resets the state of every tab button.
		ClickedButton(0);
		ActivateRaycasts();
	}

	public void ActivateRaycasts()
	{
		for (int i = 0; i < Buttonez.Length; i++)
		{
			Buttonez[i].image.raycastTarget = true;
		}
	}

	private void OnEnable()
	{
		Custom3DObjects.SetActive(true);
	}

	/// <summary>
	/// Leaving the screen drops any unbought preview. The materials are shared assets, so they are
	/// set back to the equipped textures and the selection is reset to match. The null check covers
	/// only the preview objects, animator and camera calls.
	/// </summary>
	private void OnDisable()
	{
		if (Custom3DObjects != null)
		{
			Custom3DObjects.SetActive(false);
			customAnimator.SetBool("girado", false);
			customCam.Reset();
		}

		piel.mainTexture = textureHolder.skins[currentSkin];
		camiseta.mainTexture = textureHolder.uniforms[currentGear];
		pantalones.mainTexture = textureHolder.pants[currentGear];
		calcetines.mainTexture = textureHolder.socks[currentGear];
		botas.mainTexture = textureHolder.boots[currentBoots];
		pelota.mainTexture = textureHolder.balls[currentBall];

		selectedBall = currentBall;
		selectedSkin = currentSkin;
		selectedBoots = currentBoots;
		selectedGear = currentGear;

		// ResetBarras uses the stat values cached by the last AnimateCurrentBars rather than
		// asking PlayerEquipment again.
		ResetBarras();
		GetSelectedPrice();
		UpdatePrices();
	}

	/// <summary>
	/// Snaps the bars to the equipped values without animation. The add bars are set equal to the
	/// current bars, so no gain shows, and the less bars are emptied.
	/// </summary>
	private void ResetBarras()
	{
		currentPowerFill.fillAmount = currentPower;
		currentAccFill.fillAmount = currentAcc;
		currentEffectFill.fillAmount = currentEffect;

		addPowerFill.fillAmount = currentPowerFill.fillAmount;
		lessPowerFill.fillAmount = 0;

		addAccFill.fillAmount = currentAccFill.fillAmount;
		addEffectFill.fillAmount = currentEffectFill.fillAmount;

		lessAccFill.fillAmount = 0;
		lessEffectFill.fillAmount = 0;

	}

	/// <summary>
	/// Every case follows the same pattern. It sets the model's girado flag (true only for the name
	/// tab), switches currentView and the camera, re-enables all tabs with white icons, then
	/// disables the chosen tab and darkens its icon to 0.8 alpha. Each tab needs an Image on its
	/// first child. NameAndNumber shows only for case 4, and other values change nothing.
	/// </summary>
	public void ClickedButton(int buttonint)
	{

		switch (buttonint)
		{

			case 0:
				customAnimator.SetBool("girado", false);
				ChangeView(VIEWSTATUS.SKIN);
				customCam.ChangeStatus(VIEWSTATUS.SKIN);

				foreach (var button in Buttonez)
				{
					button.interactable = true;
					button.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}
				NameAndNumber.SetActive(false);
				Buttonez[0].interactable = false;
				Buttonez[0].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
				break;
			case 1:
				customAnimator.SetBool("girado", false);
				ChangeView(VIEWSTATUS.UNIFORM);
				customCam.ChangeStatus(VIEWSTATUS.UNIFORM);
				foreach (var button in Buttonez)
				{
					button.interactable = true;
					button.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}
				NameAndNumber.SetActive(false);
				Buttonez[1].interactable = false;
				Buttonez[1].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
				break;
			case 2:
				customAnimator.SetBool("girado", false);
				ChangeView(VIEWSTATUS.BOOTS);
				customCam.ChangeStatus(VIEWSTATUS.BOOTS);
				foreach (var button in Buttonez)
				{
					button.interactable = true;
					button.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}
				NameAndNumber.SetActive(false);
				Buttonez[2].interactable = false;
				Buttonez[2].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
				break;
			case 3:
				customAnimator.SetBool("girado", false);
				ChangeView(VIEWSTATUS.BALL);
				customCam.ChangeStatus(VIEWSTATUS.BALL);
				foreach (var button in Buttonez)
				{
					button.interactable = true;
					button.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}
				NameAndNumber.SetActive(false);
				Buttonez[3].interactable = false;
				Buttonez[3].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
				break;
			case 4:
				customAnimator.SetBool("girado", true);
				ChangeView(VIEWSTATUS.NAME);
				customCam.ChangeStatus(VIEWSTATUS.NAME);
				foreach (var button in Buttonez)
				{
					button.interactable = true;
					button.transform.GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}
				NameAndNumber.SetActive(true);
				Buttonez[4].interactable = false;
				Buttonez[4].transform.GetChild(0).GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
				break;
			default:
				break;
		}


	}

	public void ChangeView(VIEWSTATUS to)
	{
		currentView = to;
	}

	/// <summary>
	/// Requires PlayerEquipment's gear list to be loaded. The uniform index also selects the pants
	/// and socks textures.
	/// </summary>
	public void LoadCurrentCharacterData()
	{
		currentSkin = playerEquipment.GetCurrentSkin();
		currentGear = playerEquipment.GetCurrentUniform();
		currentBoots = playerEquipment.GetCurrentBoots();
		currentBall = playerEquipment.GetCurrentBall();
	}

	public void LoadCharacterTextures()
	{
		piel.mainTexture = textureHolder.skins[currentSkin];
		camiseta.mainTexture = textureHolder.uniforms[currentGear];
		pantalones.mainTexture = textureHolder.pants[currentGear];
		calcetines.mainTexture = textureHolder.socks[currentGear];
		botas.mainTexture = textureHolder.boots[currentBoots];
		pelota.mainTexture = textureHolder.balls[currentBall];

	}

	private void LoadCurrentStatBars()
	{
		StartCoroutine(AnimateCurrentBars());
	}

	/// <summary>
	/// Stops only the previous AnimateAddedBars, so two coroutines never write the same bars and
	/// AnimateCurrentBars runs to its end.
	/// </summary>
	private void LoadAddedStatBars()
	{
		if (addedBars != null)
			StopCoroutine(addedBars);
		addedBars = StartCoroutine(AnimateAddedBars());
	}

	/// <summary>
	/// "n0" adds group separators and drops decimals, so in an English culture 12500 shows as
	/// 12,500.
	/// </summary>
	private void UpdatePrices()
	{
		ballPriceText.text = ballPrice.ToString("n0");
		bootsPriceText.text = bootsPrice.ToString("n0");
		equipPriceText.text = gearPrice.ToString("n0");
		totalPrice = ballPrice + bootsPrice + gearPrice;
		totalPriceText.text = totalPrice.ToString("n0");
	}

	/// <summary>
	/// Grows the equipped-stat bars from 0 to their totals over animDuration. For example, a power
	/// total of 45 gives a target fill of 0.45; totals over 100 fill the bar fully, because
	/// fillAmount is clamped to 0..1. It also refreshes the cached values that AnimateAddedBars
	/// compares against.
	/// </summary>
	IEnumerator AnimateCurrentBars()
	{
		float startTime = Time.time;

		float targetPower = currentPower = playerEquipment.GetCurrentPower() / 100f;
		float targetEffect = currentEffect = playerEquipment.GetCurrentEffect() / 100f;
		float targetAccuracy = currentAcc = playerEquipment.GetCurrentAccuracy() / 100f;

		while (Time.time - startTime < animDuration)
		{
			float evaluation = barsAnimation.Evaluate((Time.time - startTime) / (animDuration));
			currentPowerFill.fillAmount = Mathf.Lerp(0, targetPower, evaluation);
			currentAccFill.fillAmount = Mathf.Lerp(0, targetAccuracy, evaluation);
			currentEffectFill.fillAmount = Mathf.Lerp(0, targetEffect, evaluation);
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator SyncBars(Image barToSync, Image syncedBar, float targetSync)
	{
		barToSync.color = new Color(0, 0.7f, 1f, 1f);
		float startTime = Time.time;
		float baseValue = syncedBar.fillAmount;
		barToSync.fillAmount = syncedBar.fillAmount;

		while (Time.time - startTime < 0.5f)
		{
			float evaluation = barsAnimation.Evaluate((Time.time - startTime) / (0.5f));
			barToSync.fillAmount = Mathf.Lerp(baseValue, targetSync, evaluation);
			yield return new WaitForEndOfFrame();
		}

		syncedBar.fillAmount = 0;
	}

	/// <summary>
	/// Animates the preview bars toward the selected totals over half a second. Each stat is
	/// handled on its own and picks either its add bar or its less bar as the target. The animation
	/// starts from whatever that stat showed last, so switching quickly between items moves
	/// smoothly instead of restarting from zero.
	/// </summary>
	IEnumerator AnimateAddedBars()
	{
		float startTime = Time.time;

		float targetPower = GetSelectedPower() / 100f;
		float targetEffect = GetSelectedEffect() / 100f;
		float targetAccuracy = GetSelectedAccuracy() / 100f;
		float basePower = addPowerFill.fillAmount;
		float baseEffect = addEffectFill.fillAmount;
		float baseAcc = addAccFill.fillAmount;
		Image targetPowerFill, targetEffectFill, targetAccFill;

		// Loss case. Example: equipped 0.6, previous preview 0.7 on the add bar, new selection
		// 0.5. The equipped bar turns red, the less bar lerps from 0.7 to 0.5, and the add bar is
		// emptied.
		if (targetPower < currentPower)
		{
			currentPowerFill.color = Color.red;
			targetPowerFill = lessPowerFill;
			// An empty add bar means the previous preview was already a loss, so the animation
			// continues from the less bar's value instead of from 0.
			if (addPowerFill.fillAmount == 0)
				basePower = lessPowerFill.fillAmount;

			addPowerFill.fillAmount = 0;
		}
		else
		{
			// Gain or equal case: the equipped bar turns blue and the add bar animates, while the
			// less bar is cleared.
			currentPowerFill.color = new Color(0, 0.7f, 1f, 1f);

			targetPowerFill = addPowerFill;
			lessPowerFill.fillAmount = 0;
		}

		if (targetEffect < currentEffect)
		{
			currentEffectFill.color = Color.red;
			targetEffectFill = lessEffectFill;
			if (addEffectFill.fillAmount == 0)
				baseEffect = lessEffectFill.fillAmount;

			addEffectFill.fillAmount = 0;
		}
		else
		{
			currentEffectFill.color = new Color(0, 0.7f, 1f, 1f);

			targetEffectFill = addEffectFill;
			lessEffectFill.fillAmount = 0;
		}

		if (targetAccuracy < currentAcc)
		{
			currentAccFill.color = Color.red;
			targetAccFill = lessAccFill;
			if (addAccFill.fillAmount == 0)
				baseAcc = lessAccFill.fillAmount;

			addAccFill.fillAmount = 0;
		}
		else
		{
			currentAccFill.color = new Color(0, 0.7f, 1f, 1f);

			targetAccFill = addAccFill;
			lessAccFill.fillAmount = 0;
		}

		while (Time.time - startTime < 0.5f)
		{
			float evaluation = barsAnimation.Evaluate((Time.time - startTime) / 0.5f);
			targetPowerFill.fillAmount = Mathf.Lerp(basePower, targetPower, evaluation);
			targetEffectFill.fillAmount = Mathf.Lerp(baseEffect, targetEffect, evaluation);
			targetAccFill.fillAmount = Mathf.Lerp(baseAcc, targetAccuracy, evaluation);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Arrow handler; forward steps to the next item and otherwise to the previous one.
	/// </summary>
	public void ChangeElementTexture(bool forward)
	{
		switch (currentView)
		{
			case VIEWSTATUS.SKIN:
				ChangeSkinTexture(forward);
				break;
			case VIEWSTATUS.UNIFORM:
				ChangeGearTexture(forward);
				break;
			case VIEWSTATUS.BOOTS:
				ChangeBootsTexture(forward);
				break;
			case VIEWSTATUS.BALL:
				ChangeBallTexture(forward);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Wraps in both directions. With 4 skins, forward from 3 goes to 0 and back from 0 goes to 3.
	/// A skin affects neither stats nor price, so bars and prices are not refreshed.
	/// </summary>
	private void ChangeSkinTexture(bool forward)
	{
		if (forward)
		{
			if (selectedSkin + 1 == textureHolder.skins.Length)
				selectedSkin = 0;
			else
				selectedSkin++;

		}
		else
		{
			if (selectedSkin - 1 < 0)
				selectedSkin = textureHolder.skins.Length - 1;
			else
				selectedSkin--;
		}


		piel.mainTexture = textureHolder.skins[selectedSkin];
	}

	/// <summary>
	/// Wraps over uniforms.Length but also indexes pants and socks, so those two arrays need at
	/// least as many entries as uniforms.
	/// </summary>
	public void ChangeGearTexture(bool forward)
	{
		if (forward)
		{
			if (selectedGear + 1 == textureHolder.uniforms.Length)
				selectedGear = 0;
			else
				selectedGear++;

		}
		else
		{
			if (selectedGear - 1 < 0)
				selectedGear = textureHolder.uniforms.Length - 1;
			else
				selectedGear--;
		}

		camiseta.mainTexture = textureHolder.uniforms[selectedGear];
		pantalones.mainTexture = textureHolder.pants[selectedGear];
		calcetines.mainTexture = textureHolder.socks[selectedGear];
		LoadAddedStatBars();
		GetSelectedPrice();
	}

	/// <summary>
	/// Same wrap-around as the skin arrows, bounded by the boots array. The result is also used as
	/// the boots ID for GearManager stats and prices.
	/// </summary>
	public void ChangeBootsTexture(bool forward)
	{
		if (forward)
		{
			if (selectedBoots + 1 == textureHolder.boots.Length)
				selectedBoots = 0;
			else
				selectedBoots++;

		}
		else
		{
			if (selectedBoots - 1 < 0)
				selectedBoots = textureHolder.boots.Length - 1;
			else
				selectedBoots--;
		}

		botas.mainTexture = textureHolder.boots[selectedBoots];
		LoadAddedStatBars();
		GetSelectedPrice();
	}

	public void ChangeBallTexture(bool forward)
	{
		if (forward)
		{
			if (selectedBall + 1 == textureHolder.balls.Length)
				selectedBall = 0;
			else
				selectedBall++;

		}
		else
		{
			if (selectedBall - 1 < 0)
				selectedBall = textureHolder.balls.Length - 1;
			else
				selectedBall--;
		}

		pelota.mainTexture = textureHolder.balls[selectedBall];
		LoadAddedStatBars();
		GetSelectedPrice();
	}

	/// <summary>
	/// Adds up the power of the selected uniform, boots and ball; the skin contributes nothing.
	/// Each lookup has to return a Gear. AnimateAddedBars divides the total by 100 to get a fill.
	/// </summary>
	public int GetSelectedPower()
	{
		int totalpower = 0;
		Gear gear;

		gearManager.GetUniform(selectedGear, out gear);
		totalpower += gear.GetPower();

		gearManager.GetBoots(selectedBoots, out gear);
		totalpower += gear.GetPower();

		gearManager.GetBall(selectedBall, out gear);
		totalpower += gear.GetPower();

		return totalpower;
	}

	public int GetSelectedEffect()
	{
		int totalEffect = 0;
		Gear gear;

		gearManager.GetUniform(selectedGear, out gear);
		totalEffect += gear.GetEffect();

		gearManager.GetBoots(selectedBoots, out gear);
		totalEffect += gear.GetEffect();

		gearManager.GetBall(selectedBall, out gear);
		totalEffect += gear.GetEffect();

		return totalEffect;
	}

	public int GetSelectedAccuracy()
	{
		int totalAccuracy = 0;
		Gear gear;

		gearManager.GetUniform(selectedGear, out gear);
		totalAccuracy += gear.GetAccuracy();

		gearManager.GetBoots(selectedBoots, out gear);
		totalAccuracy += gear.GetAccuracy();

		gearManager.GetBall(selectedBall, out gear);
		totalAccuracy += gear.GetAccuracy();

		return totalAccuracy;
	}


	/// <summary>
	/// Only unowned selections cost anything. For example, unowned boots priced 300 with an owned
	/// uniform and ball give a total of 300. It ends by calling UpdatePrices so the labels match
	/// the fields.
	/// </summary>
	private void GetSelectedPrice()
	{
		Gear gear;
		gearManager.GetUniform(selectedGear, out gear);
		gearPrice = gear.IsOwned() ? 0 : gear.GetPrice();

		gearManager.GetBall(selectedBall, out gear);
		ballPrice = gear.IsOwned() ? 0 : gear.GetPrice();

		gearManager.GetBoots(selectedBoots, out gear);
		bootsPrice = gear.IsOwned() ? 0 : gear.GetPrice();

		totalPrice = gearPrice + ballPrice + bootsPrice;

		UpdatePrices();
	}

	/// <summary>
	/// Reverts only the uniform preview to the equipped uniform and refreshes the bars and prices.
	/// ClearBoots and ClearBall do the same for their own slot.
	/// </summary>
	public void ClearEquip()
	{
		selectedGear = currentGear;

		camiseta.mainTexture = textureHolder.uniforms[selectedGear];
		pantalones.mainTexture = textureHolder.pants[selectedGear];
		calcetines.mainTexture = textureHolder.socks[selectedGear];

		LoadAddedStatBars();
		GetSelectedPrice();
		UpdatePrices();
	}

	public void ClearBoots()
	{
		selectedBoots = currentBoots;

		botas.mainTexture = textureHolder.boots[selectedBoots];

		LoadAddedStatBars();
		GetSelectedPrice();
		UpdatePrices();
	}

	public void ClearBall()
	{
		selectedBall = currentBall;

		pelota.mainTexture = textureHolder.balls[selectedBall];

		LoadAddedStatBars();
		GetSelectedPrice();
		UpdatePrices();
	}

	/// <summary>
	/// Charges totalPrice when the coins cover it, then unlocks, saves and equips each slot whose
	/// selection differs from the equipped item, and refreshes the screen to show the new equipped
	/// state.
	/// </summary>
	public void BuySelected()
	{
		// A total of 0 also passes this check, so selecting owned but unequipped items still runs
		// the equip path without spending anything.
		if (MultiplayerParams.Instance.GetCoins() >= totalPrice)
		{
			MultiplayerParams.Instance.ModifyUserCoins(-totalPrice);

			Gear uniformToEquip;
			// Only slots that differ from the equipped item are unlocked and equipped. An
			// unchanged slot passes null, so EquipNewGear leaves it as it is.
			if (selectedGear != currentGear)
			{
				gearManager.GetUniform(selectedGear, out uniformToEquip);
				// The unlock goes to PlayerPrefs and DataSaveManager, and the Gear is marked
				// owned, so GetSelectedPrice drops its price right away.
				PlayerPrefs.SetInt("UnlockedUniform" + selectedGear, 1);
				uniformToEquip.SetOwned();
				DataSaveManager.UnlockUniform(selectedGear);
			}
			else
				uniformToEquip = null;

			Gear bootsToEquip;
			if (selectedBoots != currentBoots)
			{
				gearManager.GetBoots(selectedBoots, out bootsToEquip);
				PlayerPrefs.SetInt("UnlockedBoots" + selectedBoots, 1);
				bootsToEquip.SetOwned();
				DataSaveManager.UnlockBoots(selectedBoots);
			}
			else
				bootsToEquip = null;

			Gear ballToEquip;
			if (selectedBall != currentBall)
			{
				gearManager.GetBall(selectedBall, out ballToEquip);
				PlayerPrefs.SetInt("UnlockedBall" + selectedBall, 1);
				ballToEquip.SetOwned();
				DataSaveManager.UnlockBall(selectedBall);
			}
			else
				ballToEquip = null;

			DataSaveManager.SaveData();

			playerEquipment.EquipNewGear(uniformToEquip, bootsToEquip, ballToEquip);

			//Animación de compra
			customAnimator.SetTrigger("Compra");

			// The current indices are re-read so they match the purchase, and the equipped bars
			// re-animate from 0 with the new totals.
			LoadCurrentCharacterData();
			LoadCurrentStatBars();
			GetSelectedPrice();
			UpdatePrices();
			ClickedButton(0);

			TopPannelInfo.UpdateCoins();
			PlayerDataUpdater.UpdateUserGearAndCurrency();
			
		}
		else if (totalPrice != 0)
		{
			NoCoinsPopUp.gameObject.SetActive(true);

		}


		// Runs outside the coin check. Skins carry no price in GetSelectedPrice, so a changed skin
		// is equipped whatever happens with the purchase.
		if (selectedSkin != currentSkin)
		{
			playerEquipment.EquipNewSkin(selectedSkin);
			currentSkin = selectedSkin;
		}
	}

}
