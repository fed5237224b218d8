/*
 * Static wrappers that send one section of player data to PlayFab only when a user is logged in.
 * When nobody is logged in they do nothing, except UpdateUserData, which falls back to
 * DataBaseManager.
 */
using UnityEngine;

public static class PlayerDataUpdater 
{
    public static void UpdateUserLevels () {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.UpdatePlayerLevels();
        }
    }

    public static void UpdateUserGear () {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.UpdatePlayerGear();
        }
    }

    public static void UpdateUserData () {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.UpdatePlayerData();
        } else {
            // This is the only fallback that does not use PlayFab, and it passes null as its
            // argument.
            DataBaseManager.Instance.UpdateUserData(null);
        }
    }

    public static void UpdateFullData () {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.FullPlayerUpdate();
        }
    }

    internal static void UpdateUserGearAndCurrency() {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.UpdatePlayerGearCurrency();
        }
    }

	internal static void UpdateUserEnergy() {
        if (PlayFabHandler.Instance.IsUserLogged()) {
            PlayFabHandler.Instance.UpdatePlayerEnergy();
        }
    }
}
