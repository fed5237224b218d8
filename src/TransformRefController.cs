/*
 * Keeps this object at a fixed world offset from the main camera, but at the ball's height. It
 * snaps back to that spot whenever CameraManager.EventReset fires while the component is enabled.
 */
using UnityEngine;

public class TransformRefController : MonoBehaviour
{
    private Transform _transform;
    private Transform _target;
    private Transform _ball;
    private Vector3 originalDiff;

    private void Awake()
    {
        // Locate ball
        _ball = GameObject.FindGameObjectWithTag("Ball").transform;
        _transform = transform;
        _target = GameObject.FindGameObjectWithTag("MainCamera").transform;
        // El problema del doble reset es que la diferencia original cambiaba
        // por lo tanto arrodillaba a la camara
        originalDiff = (transform.position - _target.position);
        // Detaches only after measuring the offset, so later parent movement cannot shift the
        // object or change the stored difference.
        _transform.SetParent(null);
    }

    private void ReturnToOriginal()
    {
        _transform.position = _target.position;
        _transform.Translate(originalDiff, Space.World);
        // Overrides the offset's vertical part with the ball's current height.
        _transform.position = new Vector3(transform.position.x,
                                          _ball.position.y,
                                          transform.position.z);
    }

    private void OnEnable()
    {
        CameraManager.EventReset += ReturnToOriginal;
    }

    private void OnDisable()
    {
        // Unsubscribes to pair with OnEnable, so a disabled or destroyed object is not moved by
        // later resets.
        CameraManager.EventReset -= ReturnToOriginal;
    }
}
