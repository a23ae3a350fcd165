using UnityEngine;

/// <summary>The prefabs a battle instantiates or pools: effects, drops, guide hints and the explanation.</summary>
public class BattlePrefabs : MonoBehaviour
{
    public GameObject blockDestroy;
    public GameObject attackParticle;
    public GameObject gameExplain;
    public GameObject guideFinger;
    public GameObject guideTap;
    public GameObject coins;
    public GameObject chest;
}
