/// <summary>
/// Key and IV handed to AssetsManager.LoadEncryptedJsonFile. The game's key is a hidden resource
/// and is not kept here: both stay empty.
/// </summary>
public class ThreadSave
{
    public static string _key = string.Empty;
    public static string _iv = string.Empty;
}
