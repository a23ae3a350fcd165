namespace GameEngine_Pet
{
    public static class PetConfigDataHelper
    {
        /// <summary>The config of a pet id, or null when there is none.</summary>
        public static PetConfigData toPetConfig(string petId)
        {
            return PetConfigManager.instance.GetPetConfigData(petId);
        }
    }
}
