using UnityEngine;

/// <summary>
/// A prop player's object. m_velocity follows its movement from frame to frame.
/// </summary>
public class PropController : MonoBehaviour
{
    public Vector3 m_velocity;

    private Vector3 _lastPosition;

    private void Awake()
    {
        _lastPosition = transform.position;
    }

    private void Update()
    {
        if (Time.deltaTime > 0)
        {
            m_velocity = (transform.position - _lastPosition) / Time.deltaTime;
        }
        _lastPosition = transform.position;
    }
}
