/*
 * Keeps the player's equipped uniform, boots and ball as a three-slot list, plus a skin index, and
 * saves them in PlayerPrefs. Start reads the saved IDs, resolves them through GearManager and
 * falls back to item 0 for any that come back null or unowned. The stat getters sum over the
 * slots, and EquipNewGear and EquipNewSkin replace entries and save.
 */
using System.Collections.Generic;
using UnityEngine;
public class PlayerEquipment : MonoBehaviour {
	/// <summary>
	/// Holds three entries after Start: uniform at 0, boots at 1 and ball at 2. Every getter and
	/// EquipNewGear index these slots directly.
	/// </summary>
	private List<Gear> playerGear;
	private int currentSkin, currentPower, currentEffect, currentAccuracy;
	private int maxStat = 100;
	[SerializeField]
	private GearManager gearManager;

	private void Start()
	{
		//CURRENTLY EQUIPPED GEAR

		GetEquippedGear(out playerGear);

		//STATS
		currentPower = GetCurrentPower();
		currentEffect = GetCurrentEffect();
		currentAccuracy = GetCurrentAccuracy();
	}

	/// <summary>
	/// A missing PlayerPrefs key counts as item 0. Any slot resolving to null or unowned falls back
	/// to item 0, and that item's ID is written back so the next load agrees; for example, saved
	/// CurrentBoots 5 that is unowned becomes item 0. The skin index is stored unchecked.
	/// </summary>
	private void GetEquippedGear(out List<Gear> playerGear)
	{

		playerGear = new List<Gear>();
		int uniform = 0, boots = 0, ball = 0, skin = 0;
		if (PlayerPrefs.HasKey("CurrentSkin"))
			skin = PlayerPrefs.GetInt("CurrentSkin");
		if (PlayerPrefs.HasKey("CurrentUniform"))
			uniform = PlayerPrefs.GetInt("CurrentUniform");
		if (PlayerPrefs.HasKey("CurrentBoots"))
			boots = PlayerPrefs.GetInt("CurrentBoots");
		if (PlayerPrefs.HasKey("CurrentBall"))
			ball = PlayerPrefs.GetInt("CurrentBall");

		Gear uniformGear;



		gearManager.GetUniform(uniform, out uniformGear);
		Gear bootsGear;
		gearManager.GetBoots(boots, out bootsGear);
		Gear ballGear;
		gearManager.GetBall(ball, out ballGear);
		if (uniformGear == null)
		{

			gearManager.GetUniform(0, out uniformGear);
			PlayerPrefs.SetInt("CurrentUniform", uniformGear.GetID());
		}
		else if (!uniformGear.IsOwned())
		{
			gearManager.GetUniform(0, out uniformGear);
			PlayerPrefs.SetInt("CurrentUniform", uniformGear.GetID());
		}

		if (bootsGear == null)
		{
			gearManager.GetBoots(0, out bootsGear);
			PlayerPrefs.SetInt("CurrentBoots", bootsGear.GetID());
		}
		else if (!bootsGear.IsOwned())
		{
			gearManager.GetBoots(0, out bootsGear);
			PlayerPrefs.SetInt("CurrentBoots", bootsGear.GetID());
		}

		if (ballGear == null)
		{
			gearManager.GetBall(0, out ballGear);
			PlayerPrefs.SetInt("CurrentBall", ballGear.GetID());
		}
		else if (!ballGear.IsOwned())
		{
			gearManager.GetBall(0, out ballGear);
			PlayerPrefs.SetInt("CurrentBall", ballGear.GetID());
		}

		playerGear.Add(uniformGear);
		playerGear.Add(bootsGear);
		playerGear.Add(ballGear);

		PlayerPrefs.Save();

		currentSkin = skin;
	}


	//Functions to get STATS
	public int GetCurrentUniform()
	{
		// Like the other getters, this needs Start to have filled playerGear.
		return playerGear[0].GetID();
	}

	public int GetCurrentBoots()
	{
		return playerGear[1].GetID();
	}
	public int GetCurrentBall()
	{
		return playerGear[2].GetID();
	}

	public int GetCurrentSkin()
	{
		return currentSkin;
	}

	/// <summary>
	/// Sums over all three slots, so the total can exceed 100.
	/// </summary>
	public int GetCurrentPower()
	{
		int currentPower = 0;
		for (int i = 0; i < playerGear.Count; i++)
		{
			currentPower += playerGear[i].GetPower();
		}
		return currentPower;
	}
	public int GetCurrentEffect()
	{
		int currentEffect = 0;
		for (int i = 0; i < playerGear.Count; i++)
		{
			currentEffect += playerGear[i].GetEffect();
		}
		return currentEffect;
	}
	public int GetCurrentAccuracy()
	{
		int currentAccuracy = 0;
		for (int i = 0; i < playerGear.Count; i++)
		{
			currentAccuracy += playerGear[i].GetAccuracy();
		}
		return currentAccuracy;
	}

	/// <summary>
	/// A null argument leaves that slot alone. RemoveAt followed by Insert at the same index
	/// replaces the item in place and keeps the slot order.
	/// </summary>
	public void EquipNewGear(Gear uniform, Gear boots, Gear ball)
	{

		if (uniform != null)
		{
			playerGear.RemoveAt(0);
			playerGear.Insert(0, uniform);
			PlayerPrefs.SetInt("CurrentUniform", uniform.GetID());
		}
		if (boots != null)
		{
			playerGear.RemoveAt(1);
			playerGear.Insert(1, boots);
			PlayerPrefs.SetInt("CurrentBoots", boots.GetID());
		}
		if (ball != null)
		{
			playerGear.RemoveAt(2);
			playerGear.Insert(2, ball);
			PlayerPrefs.SetInt("CurrentBall", ball.GetID());
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Writes to PlayerPrefs only when the skin actually changes.
	/// </summary>
	public void EquipNewSkin(int skin)
	{
		if (skin != currentSkin)
		{
			currentSkin = skin;
			PlayerPrefs.SetInt("CurrentSkin", currentSkin);
			PlayerPrefs.Save();
		}
	}
}
