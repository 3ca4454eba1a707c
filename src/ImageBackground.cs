using UnityEngine;

/// <summary>
/// A background that scrolls to the left at MoveSpeed units a second and wraps around after
/// Width, for the walking scenes (despatch, recruit).
/// </summary>
public class ImageBackground : MonoBehaviour
{
    public float MoveSpeed;
    public float Width;

    private Vector3 _startPosition;

    void Awake()
    {
        _startPosition = transform.localPosition;
    }

    void Update()
    {
        Vector3 position = transform.localPosition;
        position.x -= MoveSpeed * Time.deltaTime;
        if (Width > 0f && _startPosition.x - position.x >= Width)
        {
            position.x += Width;
        }
        transform.localPosition = position;
    }
}
