using UnityEngine;

/// <summary>A pooled attack particle of the link-match battle; it knows the core it flies for.</summary>
public class ParticleDot : MonoBehaviour
{
    public CoreGameSystem core;
}
