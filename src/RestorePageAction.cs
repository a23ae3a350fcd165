using System.Collections;

/// <summary>
/// What page to bring back once the main scene is up again, with the details it needs in Info
/// (e.g. "stage", "battle", "pet_id"). MainGameController.RestorePageActionEnd clears it.
/// </summary>
public class RestorePageAction
{
    public RestorePageId PageId = RestorePageId.Void;
    public Hashtable Info;
}
