/*
 * A Projectile subclass adding nothing of its own, so it behaves exactly as the base Projectile.
 */
using UnityEngine;

public class PistolProjectile : Projectile
{
}
