/*
 * Drives the player vehicle in three phases: an intro glide from StartPosition to
 * GamePlayPosition, tilt-steered play, and a destroyed state that can be reset. It hears touch and
 * play-again events through NotificationCenter and posts intro-done, damage, hit, bullet-spawn and
 * destroyed notifications back. Update's intro reads PlayerOriginPos and step, which only Init
 * sets, so Init has to run before the intro can move. The flags carOnIntro, carDestroyed, dead and
 * restartCar decide which branch Update takes and are flipped by the collision, damage and restart
 * handlers. Notification objects are built once in Start and reused, with their fields overwritten
 * before each post.
 */
using System.Collections;
using UnityEngine;

public class PlayerControls : MonoBehaviour 
{
    /// <summary>
    /// Seconds of invulnerability after a restart; it sets both the collider re-enable timer in
    /// Update and the Blink duration, so the two run together.
    /// </summary>
    private const float INVULNERABLE_MAX_TIME = 6;

    public bool CameraFollowPlayer = true;
    public float MaxYawAngle = 30;
    public float MaxRollAngle = 40;
    public float PlayerLife = 100;
    public float Oscillation = .02f;
    public bool PlayerExplodeWhenDead = false;
    public bool CharacterRoll = false;
    /// <summary>
    /// Only read when CharacterRoll is true.
    /// </summary>
    public GameObject character;

    public ParticleEmitter Engine;
    public ParticleEmitter SecondEngine;

    public ParticleSystem LeftFire;
    public ParticleSystem RightFire;
    public GameObject ShadowTexture = null;

    public ParticleEmitter Fire;

    public Camera GameCamera;
    public Transform StartPosition;
    public Transform GamePlayPosition;

    public Transform ExplosionPrefab;
    public Transform HitSoundPrefab;

    /// <summary>
    /// Collision damage: 25 for a hit from behind, 10 from the side, so four rear hits empty the
    /// default 100 life.
    /// </summary>
    public int DamageAmountBack = 25;
    public int DamageAmountSide = 10;

    public float BulletSpeed = 15;
    public float BulletDamage = 5;

    public AnimationCurve Curve;

    public GameObject WaterSplashPrefab = null;

    /// <summary>
    /// Converts tilt into sideways units per second; the ±14 clamp in Update caps it, so any tilt
    /// beyond 0.35 moves at the same speed.
    /// </summary>
    private float xSpeed = 40.0f;

    private Vector3 PlayerOriginPos;

    //Player 
    private Vector3 hitPosition;
    /// <summary>
    /// totalSteps is the intro's progress, fed to Curve; step is how much it grows per second.
    /// </summary>
    private float totalSteps;
    private float step;
    private float invulnerableTimer;
    private bool carDestroyed;
    private bool carOnIntro;
    private bool dead;
    private bool restartCar;
    private Rigidbody PlayerRigidbody;

    /// <summary>
    /// Created once in Start and reused; callers overwrite the payload and type before every post.
    /// </summary>
    private FloatNotification receiveHitMessage;
    private Vector3Notification receiveDamageParticle;
    private BulletNotification bulletMessageBullets;
    private Vector3Notification bulletDamageNotification;

    private bool waterSplash = false;

    void Start() 
    {
        hitPosition = Vector3.zero;
        totalSteps = 0;
        carDestroyed = false;
        carOnIntro = true;
        dead = false;

        // hitPosition is still zero here; the real point is written into the notification before
        // each post.
        receiveDamageParticle = new Vector3Notification(NotificationType.OnPlayerReceiveDamage, hitPosition);
        receiveHitMessage = new FloatNotification(NotificationType.OnPlayerHitFromBack, 0);
        PlayerRigidbody = gameObject.GetComponent<Rigidbody>();

        if (LeftFire)
        {
            // Holds the two muzzle positions; OnTouchedScreenFire refreshes them before posting
            // because the player moves after Start.
            bulletMessageBullets = new BulletNotification(NotificationType.OnSpawnBullets, "Player",
                                                BulletSpeed, BulletDamage, LeftFire.transform.position, RightFire.transform.position);
        }

        bulletDamageNotification = new Vector3Notification(NotificationType.OnPlayerReceiveDamage, hitPosition);

        // The same delegates are removed in OnDestroy, so the two lists have to stay in step.
        NotificationCenter.defaultCenter.addListener(OnTouchedScreenAccel, NotificationType.OnTouchedScreenAccel);
        NotificationCenter.defaultCenter.addListener(OnTouchedScreenFire, NotificationType.OnTouchedScreenFire);
        NotificationCenter.defaultCenter.addListener(OnPressedPlayAgain, NotificationType.OnPressedPlayAgain);
    }

    public void Init()
    {
        PlayerOriginPos = GamePlayPosition.position;

        transform.position = StartPosition.position;

        // Example: a 30-unit gap gives step 0.05, so totalSteps reaches 1 after 20 seconds; how
        // soon the intro ends depends on when Curve's output reaches 1.
        step = 1.5f / Vector3.Distance(PlayerOriginPos, StartPosition.position);
    }

    void OnDestroy()
    {
        NotificationCenter.defaultCenter.removeListener(OnTouchedScreenAccel, NotificationType.OnTouchedScreenAccel);
        NotificationCenter.defaultCenter.removeListener(OnTouchedScreenFire, NotificationType.OnTouchedScreenFire);
        NotificationCenter.defaultCenter.removeListener(OnPressedPlayAgain, NotificationType.OnPressedPlayAgain);
    }

    void Update() 
    {
        if ( !carDestroyed)
        {
            if (carOnIntro)
            {
                totalSteps += step * Time.deltaTime;
                float smoothstep = Curve.Evaluate(totalSteps);
                
                transform.position = Vector3.Lerp(StartPosition.position, PlayerOriginPos, smoothstep);
                // Writes the sine wobble straight into the quaternion's z component, with
                // amplitude Oscillation and a period of about 2.1 seconds (2π/3).
                transform.rotation = new Quaternion(transform.rotation.x, transform.rotation.y , Mathf.Sin(Time.time * 3.0f) * Oscillation, transform.rotation.w);

                // Clearing carOnIntro means OnIntroDone is posted once; a restart does not set it
                // again, so the intro never replays.
                if (smoothstep  >= 1)
                {
                    NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnIntroDone));
                    carOnIntro = false;
                }
            }      
            else
                { 
                    // YAW
                    float tiltAroundZ = Input.acceleration.x;
                    
                    // A ±0.004 dead zone ignores sensor noise. Example: tilt 0.2 moves 8 units per
                    // second, while 0.5 would give 20 and is clamped to 14.
                    if (tiltAroundZ > 0.004f || tiltAroundZ < -0.004f)
                    {
                        transform.position = transform.position + new Vector3(Mathf.Clamp(xSpeed * tiltAroundZ, -14.0f, 14.0f)  * Time.deltaTime, 0, 0);
                    }
                    
                    // Y 
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(transform.eulerAngles.x, MaxYawAngle * Mathf.Clamp(tiltAroundZ, -1.0f, 1.0f) , 
                                                                                              transform.eulerAngles.z), Time.deltaTime * 12.0f);
                    
                    // Rolls the character model opposite to the tilt, up to MaxRollAngle, eased at
                    // the same rate as the yaw above, which turns MaxYawAngle times the clamped
                    // tilt (tilt 0.5 gives 15 degrees).
                    if (CharacterRoll)
                    { 
                        //Roll in the player

                        character.transform.rotation = Quaternion.Lerp(character.transform.rotation , Quaternion.Euler(character.transform.eulerAngles.x,  character.transform.eulerAngles.y, 
                                                                                                    -MaxRollAngle * Mathf.Clamp(tiltAroundZ, -1.0f, 1.0f) ), Time.deltaTime * 12.0f);
                    }
                    
                    // Clamping after the move keeps the car within x -6..6 whatever the tilt was.
                    float leftXPosLimit = -6;
                    float rightLimitXPosition = 6;
                    
                    transform.position = new Vector3(Mathf.Clamp(transform.position.x, leftXPosLimit, rightLimitXPosition), transform.position.y, transform.position.z);

                    // The timer only advances in this branch, so it pauses while the car is
                    // destroyed; after 6 seconds the collider comes back on.
                    if ( restartCar)
                    {
                        invulnerableTimer += Time.deltaTime;

                        if ( invulnerableTimer >= INVULNERABLE_MAX_TIME)
                        {
                            invulnerableTimer = 0;
                            transform.GetComponent<Collider>().enabled = true;
                            restartCar = false;
                        }
                    }

                    // Only x follows the player, eased at 8 per second; camera height and depth
                    // stay fixed.
                    if ( CameraFollowPlayer)
                    {
                        GameCamera.gameObject.transform.position = new Vector3(Mathf.Lerp(GameCamera.gameObject.transform.position.x, 
                                                                           transform.position.x, Time.deltaTime * 8.0f), 
                                                                           GameCamera.gameObject.transform.position.y,
                                                                           GameCamera.gameObject.transform.position.z);
                    }

                }
            }

        // This sits outside the carDestroyed check, so a car falling after an explosion still
        // splashes; the splash spawns once at y -6 until a restart clears waterSplash.
        if ( transform.position.y <= -6 && !waterSplash)
        {
            Instantiate(WaterSplashPrefab, new Vector3(transform.position.x, -6, transform.position.z), Quaternion.identity);
            waterSplash = true;
        }
        
    }

    void OnTouchedScreenAccel(Notification note)
    {
        // The sender is expected to post a BoolNotification; true starts engine emission, false
        // stops it.
        BoolNotification notification = note as BoolNotification;

        if ( notification.varBool)
        { 
            if ( Engine != null)
                Engine.emit = true;
            if (SecondEngine != null)
                SecondEngine.emit = true;
        }

        else
        { 
            if ( Engine != null)
                Engine.emit = false;

            if (SecondEngine != null)
                SecondEngine.emit = false;
        }
    }

    void OnTouchedScreenFire(Notification note)
    {
        BoolNotification notification = note as BoolNotification;

        // One OnSpawnBullets post per true notification, after turning on both muzzle systems and
        // their children; false only turns emission off.
        if ( notification.varBool )
        { 
            LeftFire.enableEmission = true;
            ParticleSystem[] systems = LeftFire.GetComponentsInChildren<ParticleSystem>();
            
            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = true;
            }

            RightFire.enableEmission = true;
            systems = RightFire.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = true;
            }

            bulletMessageBullets.firstPoint = LeftFire.transform.position;
            bulletMessageBullets.secondPoint = RightFire.transform.position;

            NotificationCenter.defaultCenter.postNotification(bulletMessageBullets);
        }
        
        else
        { 
            LeftFire.enableEmission = false;
            ParticleSystem[] systems = LeftFire.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = false;
            }

            RightFire.enableEmission = false;
            systems = RightFire.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = false;
            }
        }
    }

    /// <summary>
    /// Only objects tagged Enemy count, and nothing happens once carDestroyed is set.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    { 
        if ( collision.gameObject.tag == "Enemy" && dead && !carDestroyed )
        {
            Destroyed(collision.gameObject);
        }
        else if ( collision.gameObject.tag == "Enemy" && !carDestroyed )
        {
            // Only the last contact point survives the loop and becomes the damage-particle
            // position.
            foreach(ContactPoint point in collision.contacts)
            {
                hitPosition =point.point;
            }

            receiveDamageParticle.varVector3 = hitPosition;
            NotificationCenter.defaultCenter.postNotification(receiveDamageParticle);
            
            // The side test uses the first contact: a normal pointing against world forward counts
            // as a rear hit, which costs more and also calls the enemy's HitPlayer.
            Vector3 normal = collision.contacts[0].normal;
            
            collision.gameObject.GetComponent<EnemyBehaviour>().ForceSide();
            
            if ( Vector3.Dot(normal, Vector3.forward) < 0)
            {
                ReceiveDamage(DamageAmountBack, NotificationType.OnPlayerHitFromBack, collision.gameObject);
                collision.gameObject.GetComponent<EnemyBehaviour>().HitPlayer();
            } 
            else
            {
                ReceiveDamage(DamageAmountSide, NotificationType.OnPlayerHitFromSide, collision.gameObject);
            }

        }

    }
    
    /// <summary>
    /// Plays the hit sound, posts the amount and hit type, then subtracts it. At zero or below the
    /// player is destroyed along with the enemy; otherwise only the enemy is destroyed and its
    /// BoxCollider turned off so it cannot hit again.
    /// </summary>
    void ReceiveDamage(int damage, NotificationType type, GameObject enemy)
    {
        Instantiate(HitSoundPrefab, transform.position, transform.rotation);
        receiveHitMessage.varFloat = damage;
        receiveHitMessage.type = type;
        NotificationCenter.defaultCenter.postNotification(receiveHitMessage);
        PlayerLife -= damage;

        if ( PlayerLife <= 0)
        {
            dead = true;
            Destroyed(enemy);
        }
        
        else
        {
            enemy.gameObject.GetComponent<EnemyBehaviour>().Destroyed();
            enemy.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Public entry for bullet hits: the bullet position drives the damage particle and the hit is
    /// always reported as a side hit. Life can go below zero, and later bullets still post
    /// notifications, but Destroyed runs only while the car is intact.
    /// </summary>
    public void ReceiveDamageByBullet(float damage, Vector3 bulletPosition)
    {
        PlayerLife -= damage;

        bulletDamageNotification.varVector3 = bulletPosition;
        NotificationCenter.defaultCenter.postNotification(bulletDamageNotification);

        receiveHitMessage.varFloat = damage;
        receiveHitMessage.type = NotificationType.OnPlayerHitFromSide;
        NotificationCenter.defaultCenter.postNotification(receiveHitMessage);

        if ( !carDestroyed && PlayerLife <= 0)
            Destroyed(null);
    }

    /// <summary>
    /// Setting carDestroyed stops Update's steering and makes further collisions a no-op. enemy is
    /// null for bullet deaths, so that step is skipped.
    /// </summary>
    void Destroyed(GameObject enemy)
    {
        if (ShadowTexture)
        {
            ShadowTexture.SetActive(false); 
        }

        carDestroyed = true;

        if (Engine != null)
            Engine.emit = false;

        if (SecondEngine != null)
            SecondEngine.emit = false;

        if ( enemy)
            {
                enemy.GetComponent<EnemyBehaviour>().Destroyed();
        }

        // The second constraints assignment replaces the first, leaving only z position frozen.
        // Gravity plus an off-centre impulse sends the car tumbling up and sideways.
        if (PlayerExplodeWhenDead)
        {
                transform.Rotate(Vector3.up, 0, Space.Self);
        
                PlayerRigidbody.constraints = RigidbodyConstraints.None;
                PlayerRigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
                PlayerRigidbody.useGravity = true;
                PlayerRigidbody.AddForceAtPosition(new Vector3(15, 25, 0), new Vector3(25, 0, 0), ForceMode.Impulse);
                
                Fire.emit = true;
        
        }

        // The explosion spawns whether or not the car is set to explode, and the engine sound
        // stops.
        Instantiate(ExplosionPrefab, transform.position, transform.rotation);
        GetComponent<AudioSource>().Stop();

        if ( LeftFire)
        {
            LeftFire.enableEmission = false;

            ParticleSystem[] systems = LeftFire.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = false;
            }
        }
        
        if ( RightFire)
        { 
            RightFire.enableEmission = false;
            
            ParticleSystem[] systems = RightFire.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem system in systems)
            {
                system.enableEmission = false;
            }
        }

        // Posted last, after all local state has changed, so listeners see the car already
        // destroyed.
        NotificationCenter.defaultCenter.postNotification(new Notification(NotificationType.OnPlayerDestroyed));
    }

    /// <summary>
    /// Resets the player in place: life goes back to 100 rather than any inspector value, and the
    /// collider stays off until Update's timer has counted INVULNERABLE_MAX_TIME.
    /// </summary>
    void OnPressedPlayAgain(Notification note)
    {
        carDestroyed = false;
        dead = false;

        transform.GetComponent<Collider>().enabled = false;
        restartCar = true;
        PlayerLife = 100;
        // Freezing all position and rotation undoes the physics left over from an explosion.
        PlayerRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
        transform.rotation = Quaternion.identity;
        transform.position = PlayerOriginPos;

        if (ShadowTexture)
        {
            ShadowTexture.SetActive(true);
        }

        GetComponent<AudioSource>().Play();

        if (Fire != null)
            Fire.emit = false;
        waterSplash = false;

        // Started by name, so renaming Blink would silently break the blinking.
        StartCoroutine("Blink", INVULNERABLE_MAX_TIME);
    }

    /// <summary>
    /// Each loop hides and then shows every child renderer and lens flare for 0.2 seconds each, a
    /// 0.4-second cycle, so 6 seconds gives about 15 blinks. Time is only checked at the top of a
    /// cycle, so the last one can run past endTime, but every cycle ends visible.
    /// </summary>
    IEnumerator Blink(float duration)
    {
        // blink every 0.2 seconds
        float endTime = Time.time + duration;

        while(Time.time < endTime)
        {
            // Fetched every cycle, so children added during the blink are also toggled.
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

            for ( int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = false;

            LensFlare[] flares = gameObject.GetComponentsInChildren<LensFlare>();

            for ( int i = 0; i < flares.Length; i++)
                    flares[i].enabled = false;

            yield return new WaitForSeconds(0.2f);

            for ( int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = true;

            for ( int i = 0; i < flares.Length; i++)
                flares[i].enabled = true;

            yield return new WaitForSeconds(0.2f);
        }
    }

}
