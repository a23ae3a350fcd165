/*
 * Shows one pet at a time from the set SceneLoading reports, building one indicator dot per pet at
 * start-up. Every pet change goes through ChangePet(int), which wraps the index, loads the picture
 * and name, lights the matching dot and restarts the timer. Update advances to the next pet when
 * showInterval seconds have passed since the last change.
 */
using System.Collections.Generic;
using UnityEngine;

public class DownloadCover : MonoBehaviour {

    public ImageFromFile petImage;
    public UILabel       petName;

    public  UIGrid     gridDots;
    public List<UISprite> dots;

    public int showIdx;


    private Dictionary<string, string> petDict;
    private List<string> petList;


    public string showPet = string.Empty;
    public float  showInterval = 10;
    public float  showTime;

    [Header("- Prefabs -")]
    public GameObject prefabDot;

    private int nullCount;

    void Awake() {

        petDict = SceneLoading.WhichPetsExist();
        petList = new List<string>(petDict.Keys);

        int petCount = petList.Count;

        // 資料底下的點
        for( int i = 0; i < petCount; i++ ) {

            GameObject inst = Instantiate( prefabDot );
            inst.name = "Dot" + (i + 1).ToString( "00" );
            inst.transform.parent = gridDots.transform;
            inst.transform.Reset();

            dots.Add( inst.GetComponent<UISprite>() );
        }

        // Dots are created in petList order, so dot i stands for petList[i].
        gridDots.repositionNow = true;

        // 隨機的 index
        showIdx = (int) Time.realtimeSinceStartup % petCount;

        // 可能會沒有下載到圖片，改換圖
        while( petImage.tex == null && showIdx < petList.Count && nullCount < 10 ) {
            nullCount++;
            OnClick_Right();
        }

        showTime = Time.time;
    }

    // Update is called once per frame
    void Update() {

        // showTime is reset by every ChangePet call, so paging by hand also restarts the
        // countdown.
        if( ( Time.time - showTime ).CompareTo( showInterval ) >= 0 ) {
            OnClick_Right();
        }
    }

    /// <summary>
    /// 切換到指定 index 的毛寵，並更新下方的點
    /// </summary>
    /// <param name="idx">Index.</param>
    public void ChangePet(int idx) {

        // The index wraps by one step only, which is enough for the ±1 steps from the buttons and
        // the timer.
        if( idx < 0 ) {

            idx = petList.Count - 1;

        } else if( idx >= petList.Count ) {

            idx = 0;
        }

        string key = petList[idx];

        ChangePet( key, petDict[key] );
        showIdx = idx;


        string onSprite = "Dot_On";
        string offSprite = "Dot_Off";

        for( int i = 0; i < dots.Count; i++ ) {

            // 點可能會沒有
            if( dots[i] != null ) {
                dots[i].spriteName = ( i == showIdx ) ? onSprite : offSprite;
            }
        }

        showTime = Time.time;
    }

    /// <summary>
    /// 換毛寵
    /// </summary>
    public void ChangePet(string key, string name) {
        // The key is inserted after a fixed "0" in the file name. The name argument is a
        // localization key, not display text.
        petImage.LoadTex( string.Format( "/loading/pets/BG_Loading_0{0}.jpg", key ) );
        petImage.GetComponent<UITexture>().MakePixelPerfect();
        petName.text = Localization.Get( name );
    }


    /// <summary>
    /// 按鈕：左邊，idx 減 1
    /// </summary>
    public void OnClick_Left() {
        ChangePet( showIdx - 1 );
    }

    /// <summary>
    /// 按鈕：右邊，idx 加 1
    /// </summary>
    public void OnClick_Right() {
        ChangePet( showIdx + 1 );
    }
}
