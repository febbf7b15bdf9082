/*
 * Concrete UnityEvent taking a Weapons argument, serializable for the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public class WeaponsEvent : UnityEvent<Weapons> { }
