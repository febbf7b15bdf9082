/*
 * Serializable UnityEvent types that carry a bool or int argument, for wiring in the inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class BooleanEvent : UnityEvent<bool> { }

[Serializable]
public class IntEvent : UnityEvent<int> { }
