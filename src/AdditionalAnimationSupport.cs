using UnityEngine;

/// <summary>
/// Marks the local racer's model for its extra animations; Niveau removes it from the AI and
/// remote racers. Nothing reads it.
/// </summary>
public class AdditionalAnimationSupport : MonoBehaviour
{
}
