/*
 * Moves a background layer horizontally to its start x plus multiplier times the camera's x, so
 * 0.5 moves it half as far as the camera; its height is unchanged.
 */
using UnityEngine;

public class BackgroundParallax : MonoBehaviour
{
    [SerializeField] private float multiplier = 0.5f;
    [SerializeField] private Transform cameraTransform;
    private Vector2 _startPos;
    
    void Start()
    {
        _startPos = transform.position;
    }

    private void Update()
    {
        transform.position = new Vector2(_startPos.x + multiplier * cameraTransform.position.x, transform.position.y);
    }
}
