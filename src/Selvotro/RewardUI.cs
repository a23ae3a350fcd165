using UnityEngine;
using UnityEngine.UI;

namespace Selvotro
{
    /// <summary>
    /// One reward cell of the end-of-battle screen: the reward's icon and its amount.
    /// </summary>
    public class RewardUI : MonoBehaviour
    {
        public Image icon;
        public Text number;
    }
}
