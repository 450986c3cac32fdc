/*
 * Moves the object each frame along its local z axis at a random speed, and returns it to its
 * start position with a new speed once world x drops below -5.
 */
using UnityEngine;

public class BackgroundPlanes : MonoBehaviour
{
    private float randomVelocity;
    private Vector3 initialPosition;

    #region Mono

    void Start()
    {
        randomVelocity = Random.Range(0.05f, 0.1f);

        initialPosition = transform.position;
    }

    void Update()
    {
        // The step is per frame and not scaled by Time.deltaTime, so speed follows frame rate.
        transform.Translate(0 ,0 , randomVelocity);
        if(transform.position.x < -5)
            RestartPlane();
    }

    #endregion

    private void RestartPlane()
    {
        transform.position = initialPosition;
        randomVelocity = Random.Range(0.05f, 0.1f);
    }
}
