// Stand-in for the engine (Unity is not to be had here): the components, physics body and
// collision that the scripts call. Particles, sound, flares and rendering are plain state.
namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class LensFlare : Behaviour { }

    public class ParticleEmitter : Component
    {
        public bool emit;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotation = 112
    }

    public enum ForceMode { Impulse }

    // Moved by its velocity in each frame step; the axes that its constraints freeze hold still.
    // Turning is not simulated.
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public bool useGravity = true;
        public RigidbodyConstraints constraints = RigidbodyConstraints.None;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            // The position and the mode are ignored: the force goes straight into velocity and
            // gives no torque. Unity also turns the body when the force acts off its centre of
            // mass.
            velocity = velocity + force;
        }

        internal void Move(float deltaTime)
        {
            if (useGravity)
                velocity = velocity + new Vector3(0, -9.81f, 0) * deltaTime;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
                velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
                velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
                velocity.z = 0;
            transform.position = transform.position + velocity * deltaTime;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;

        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;

        public Collision(GameObject gameObject, params ContactPoint[] contacts)
        {
            this.gameObject = gameObject;
            this.contacts = contacts;
        }
    }
}
