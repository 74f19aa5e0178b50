using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raised by a ghost effect when it reaches its target cube: (start cube, target cube).
/// </summary>
[System.Serializable]
public class OnGhostReachedTargetEvent : UnityEvent<Transform, Transform>
{
}
