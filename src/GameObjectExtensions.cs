using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Whether the object itself is switched on (activeSelf).
    /// </summary>
    public static bool GetActive(this GameObject gameObject)
    {
        return gameObject.activeSelf;
    }
}
