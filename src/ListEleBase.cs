using UnityEngine;

/// <summary>
/// Base of the rows that a list page fills one by one (donation options, shop items, item
/// locations); each row has its own SetupEleData.
/// </summary>
public class ListEleBase : MonoBehaviour
{
}
