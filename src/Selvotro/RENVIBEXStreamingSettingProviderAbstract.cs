namespace Selvotro
{
    /// <summary>
    /// Build settings shipped with the app: the distribution channel and the checkout images of
    /// gem and month-card products, by mall item id.
    /// </summary>
    public abstract class RENVIBEXStreamingSettingProviderAbstract
    {
        public abstract string GetChannel();

        public abstract string GetGemImgPath(string itemId);

        public abstract string GetMonthCardImgPath(string itemId);
    }
}
