/*
 * Defines the event kinds that go through NotificationCenter and the note objects that carry them.
 * The base note holds only its type. Each subclass adds one payload that a listener reads after
 * checking the note's runtime class, as Scene.Posted does with pattern matching.
 * BulletNotification carries a shooter's tag, speed, damage and two points.
 */
using UnityEngine;

public enum NotificationType
{
    OnPlayerReceiveDamage,
    OnPlayerHitFromBack,
    OnPlayerHitFromSide,
    OnSpawnBullets,
    OnTouchedScreenAccel,
    OnTouchedScreenFire,
    OnPressedPlayAgain,
    OnIntroDone,
    OnPlayerDestroyed
}

public class Notification
{
    /// <summary>
    /// Listeners are keyed on this value, so the type, not the class, decides who hears a note. The
    /// class only decides which payload fields come with it.
    /// </summary>
    public NotificationType type;

    public Notification(NotificationType type)
    {
        this.type = type;
    }
}

public class BoolNotification : Notification
{
    public bool varBool;

    public BoolNotification(NotificationType type, bool varBool) : base(type)
    {
        this.varBool = varBool;
    }
}

public class FloatNotification : Notification
{
    public float varFloat;

    public FloatNotification(NotificationType type, float varFloat) : base(type)
    {
        this.varFloat = varFloat;
    }
}

public class Vector3Notification : Notification
{
    public Vector3 varVector3;

    public Vector3Notification(NotificationType type, Vector3 varVector3) : base(type)
    {
        this.varVector3 = varVector3;
    }
}

public class BulletNotification : Notification
{
    public string shooterTag;
    public float speed;
    public float damage;
    /// <summary>
    /// The game test expects OnSpawnBullets to carry the left gun's position here and the right
    /// gun's in secondPoint.
    /// </summary>
    public Vector3 firstPoint;
    public Vector3 secondPoint;

    public BulletNotification(NotificationType type, string shooterTag, float speed, float damage, Vector3 firstPoint, Vector3 secondPoint) : base(type)
    {
        this.shooterTag = shooterTag;
        this.speed = speed;
        this.damage = damage;
        this.firstPoint = firstPoint;
        this.secondPoint = secondPoint;
    }
}
