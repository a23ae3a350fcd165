/// <summary>
/// Loads assets (episode backgrounds, button art) from a companion's bundle,
/// "/bundles/companion" + lower-cased companion id.
/// </summary>
public class LoadCompanionAB : LoadFromABAbstract
{
    public LoadCompanionAB(bool keepBundles) : base(keepBundles)
    {
    }

    protected override string BundlePath(string key)
    {
        return "/bundles/companion" + key.ToLower();
    }
}
