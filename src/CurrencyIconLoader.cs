/*
 * On Start, points the required ImageFromFile component at the platform's currency icon inside the
 * currency folder and asks it to load the texture.
 */
using UnityEngine;

[RequireComponent(typeof(ImageFromFile))]
public class CurrencyIconLoader : MonoBehaviour
{
    private ImageFromFile img;
    
    private void Start()
    {
        this.img = GetComponent<ImageFromFile>();
        if(this.img != null)
        {
            string ieconFilename = QTGamePlatformFlowSingleton.Instance.GetCurrencyIconFileName();
            
            string iconPath = "/currency/" + ieconFilename;
            this.img.filePath = iconPath;
            this.img.LoadTex();
        }
    }
}
