using UnityEngine;

/// <summary>
/// Removes its GameObject timeUntilDestroyed seconds after Start runs, which happens on first
/// activation.
/// </summary>
public class DestroyAfter : MonoBehaviour
{
    public float timeUntilDestroyed;
    void Start()
    {
        Destroy(gameObject, timeUntilDestroyed);   // destroys particle gameObject after timeUntilDestroyed seconds
    }

}
