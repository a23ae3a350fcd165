/// <summary>
/// What the store platform the game runs on decides for the whole game: whether adult art is
/// covered with a mosaic, and which currency its real-money prices are in (the server's
/// currency type 0, "USD" by default), whose icon lies under the "/currency/" downloads as
/// "CODE.png".
/// </summary>
public class QTGamePlatformFlowSingleton
{
    static QTGamePlatformFlowSingleton instance;

    public static QTGamePlatformFlowSingleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new QTGamePlatformFlowSingleton();
            }
            return instance;
        }
    }

    /// <summary>Whether the platform wants the mosaic; on unless the platform turns it off.</summary>
    public bool mosaic = true;

    public bool OpenMosaic()
    {
        return mosaic;
    }

    /// <summary>The platform's currency code, e.g. "USD".</summary>
    public string GetCurrencyCode()
    {
        return ServerSetingDefaultValue.GetCurrencyType(0);
    }

    /// <summary>The icon file of the platform's currency, e.g. "USD.png".</summary>
    public string GetCurrencyIconFileName()
    {
        return GetCurrencyCode() + ".png";
    }

    /// <summary>What follows a real-money price: a space and the platform's currency code, e.g. " USD".</summary>
    public string GetCurrencySuffix()
    {
        return " " + GetCurrencyCode();
    }
}
