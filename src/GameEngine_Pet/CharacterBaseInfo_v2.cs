using SimpleJSON;

namespace GameEngine_Pet
{
    /// <summary>
    /// Base information of one pet kind; PetSerializedData_v2 builds an owned pet on it. The
    /// constructor hands the node to setupData, which subclasses extend.
    /// </summary>
    public class CharacterBaseInfo_v2
    {
        public string pet_id = "";

        public CharacterBaseInfo_v2(JSONNode node)
        {
            setupData(node);
        }

        public virtual void setupData(JSONNode node = null)
        {
            if (node == null)
            {
                return;
            }
            if (node["pet_id"] != null)
            {
                pet_id = node["pet_id"].Value;
            }
        }
    }
}
