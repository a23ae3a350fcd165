using UnityEngine;

namespace SyneNia
{
    /// <summary>
    /// Mosaic over the parts of a Spine figure whose slot names hold a keyword ("mosaic" by
    /// default): while OpenMosaic is on, those slots draw with MosaicMaterial. The platform decides
    /// whether it is on (QTGamePlatformFlowSingleton.OpenMosaic).
    /// </summary>
    public class SpineAniMosaicWithSlotNameKeyWord : MonoBehaviour
    {
        public Material MosaicMaterial;
        public string SlotNameKeyWord = "mosaic";
        public bool OpenMosaic;

        /// <summary>True when slotName is covered now: the mosaic is on, has a material and the name holds the keyword.</summary>
        public bool IsMosaicSlot(string slotName)
        {
            return OpenMosaic && MosaicMaterial != null && !string.IsNullOrEmpty(slotName)
                && slotName.ToLowerInvariant().Contains(SlotNameKeyWord.ToLowerInvariant());
        }
    }
}
