/*
 * Moves a camera between fixed poses set in the inspector, one for each customization view, and
 * starts on the skin view. ChangeStatus stores the requested view and starts a one-second
 * coroutine that blends position and rotation toward that view's pose, then calls ActivateRaycasts
 * on the linked PlayerCustomization once the move ends. Reset instead jumps at once to the default
 * equip pose.
 */
using System.Collections;
using UnityEngine;

public class CustomizationCamera : MonoBehaviour
{
    [SerializeField] private Camera camera = null;

    /// <summary>
    /// Read only by LerpToViewPosition, so ChangeStatus must set it before starting the coroutine.
    /// </summary>
    private PlayerCustomization.VIEWSTATUS currentStatus;
    [SerializeField] private Vector3 equipViewPosition;
    [SerializeField] private Vector3 equipViewRotation;
    [SerializeField] private Vector3 ballViewPosition;
    [SerializeField] private Vector3 ballViewRotation;
    [SerializeField] private Vector3 skinViewPosition;
    [SerializeField] private Vector3 skinViewRotation;
    [SerializeField] private Vector3 backViewPosition;
    [SerializeField] private Vector3 backViewRotation;
    [SerializeField] private Vector3 bootViewPosition;
    [SerializeField] private Vector3 bootViewRotation;
    public PlayerCustomization PlayerCustomization;
    

    private bool _moving;
    private bool viewingBall;

    /// <summary>
    /// Copied from the equip pose in Start, so the default view and Reset both use the equip pose.
    /// </summary>
    private Vector3 defaultPosition;
    private Vector3 defaultRotation;

    private void Start()
    {
        currentStatus = PlayerCustomization.VIEWSTATUS.DEFAULT;
        defaultPosition = equipViewPosition;
        defaultRotation = equipViewRotation;
        // The first shown pose is the skin view, not the default equip pose.
        camera.transform.position = skinViewPosition;
        camera.transform.rotation = Quaternion.Euler(skinViewRotation.x, skinViewRotation.y, skinViewRotation.z);
        viewingBall = false;
    }

    public void ChangeStatus(PlayerCustomization.VIEWSTATUS status)
    {
        currentStatus = status;
        StartCoroutine(LerpToViewPosition(1));
    }

    /// <summary>
    /// Places the camera directly, with no blend and no ActivateRaycasts call.
    /// </summary>
    public void Reset()
    {
        camera.transform.position = defaultPosition;
        camera.transform.rotation = Quaternion.Euler(defaultRotation.x, defaultRotation.y, defaultRotation.z);
        viewingBall = false;
        _moving = false;
    }

    private IEnumerator LerpToViewPosition(float seconds)
    {
        _moving = true;

        Vector3 currentPosition = transform.position;
        Quaternion currentRotation = transform.rotation;
        Vector3 targetPosition = currentPosition;
        Quaternion targetRotation = currentRotation;

        // NAME and DORSAL both use the back pose, and DEFAULT or any other status falls to the
        // equip pose.
        switch (currentStatus)
        {
            case PlayerCustomization.VIEWSTATUS.BALL:
                targetPosition = ballViewPosition;
                targetRotation = Quaternion.Euler(ballViewRotation);
                break;
            case PlayerCustomization.VIEWSTATUS.BOOTS:
                targetPosition = bootViewPosition;
                targetRotation = Quaternion.Euler(bootViewRotation);
                break;
            case PlayerCustomization.VIEWSTATUS.SKIN:
                targetPosition = skinViewPosition;
                targetRotation = Quaternion.Euler(skinViewRotation);
                break;
            case PlayerCustomization.VIEWSTATUS.NAME:
                targetPosition = backViewPosition;
                targetRotation = Quaternion.Euler(backViewRotation);
                break;
            case PlayerCustomization.VIEWSTATUS.DORSAL:
                targetPosition = backViewPosition;
                targetRotation = Quaternion.Euler(backViewRotation);
                break;
            default:
                targetPosition = defaultPosition;
                targetRotation = Quaternion.Euler(defaultRotation);
                break;
        }

        float lerp = 0;
        // The blend factor is elapsed time over seconds; with seconds = 1, after 0.25 s the camera
        // is a quarter of the way to the target.
        while (lerp/seconds < 1)
        {
            lerp += Time.deltaTime;
            camera.transform.position = Vector3.Lerp(currentPosition, targetPosition, lerp / seconds);
            camera.transform.rotation = Quaternion.Lerp(currentRotation, targetRotation, lerp / seconds);
            yield return new WaitForEndOfFrame();
        }
        // Sets the exact target pose after the loop has ended.
        camera.transform.position = targetPosition;
        camera.transform.rotation = targetRotation;
        // Raycasts are turned back on only after the camera has reached the target.
        PlayerCustomization.ActivateRaycasts();
        _moving = false;
    }
}
