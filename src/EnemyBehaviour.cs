using UnityEngine;

public class EnemyBehaviour : MonoBehaviour
{
    public Transform ExplosionPrefab;
    public float PushSpeed = 10;
    public float DestroyDelay = 1;

    private Vector3 push = Vector3.zero;

    void Update()
    {
        transform.position = transform.position + push * Time.deltaTime;
    }

    /// <summary>
    /// Throws the enemy toward the road's edge on its own side of x = 0.
    /// </summary>
    public void ForceSide()
    {
        push.x = transform.position.x < 0 ? -PushSpeed : PushSpeed;
    }

    /// <summary>
    /// It rammed the player from behind, so it is thrown back as well.
    /// </summary>
    public void HitPlayer()
    {
        push.z = -PushSpeed;
    }

    /// <summary>
    /// The wreck keeps moving off until it is removed after DestroyDelay.
    /// </summary>
    public void Destroyed()
    {
        Instantiate(ExplosionPrefab, transform.position, transform.rotation);
        Destroy(gameObject, DestroyDelay);
    }
}
