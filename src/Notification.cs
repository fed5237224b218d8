/*
 * A scene-wide popup that shows one text message. Awake stores the latest instance in the static
 * Instance, and ShowNotification sets the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour {
    public static Notification Instance;
    public GameObject notification;
    public Text notificationText;

    private void Awake() {
        Instance = this;   
    }

    public void ShowNotification (string message) {
        // Turning the popup off before turning it on again makes its components receive OnEnable
        // again, even when it is already visible.
        notification.SetActive(false);
        notificationText.text = message;
        notification.SetActive(true);
    }

    IEnumerator DeactivateAfter (float seconds) {
        yield return new WaitForSeconds(seconds);
        notification.SetActive(false);
    }
}
