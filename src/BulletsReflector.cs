using UnityEngine;

/// <summary>
/// Marks a collider that melee triggers ignore.
/// </summary>
public class BulletsReflector : MonoBehaviour
{
}
