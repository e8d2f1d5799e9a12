/*
 * Sits on the camera. Shake moves the camera by up to intensity in x and y every frame for duration
 * seconds, then puts it back where it was; each call replaces the shake that is running.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    public static ScreenShake instance { get; private set; }

    private float _intensity;
    private float _shakeTimer;
    private Vector3 _offset;

    private void Awake()
    {
        instance = this;
    }

    public void Shake(float intensity, float duration)
    {
        _intensity = intensity;
        _shakeTimer = duration;
    }

    private void LateUpdate()
    {
        // Taking back the last offset first keeps any other move of the camera.
        transform.position -= _offset;
        _offset = Vector3.zero;
        if (_shakeTimer <= 0) return;

        _shakeTimer -= Time.deltaTime;
        _offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * _intensity;
        transform.position += _offset;
    }
}
