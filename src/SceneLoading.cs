using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class SceneLoading : MonoBehaviour {

	public UIPanel panel;
	public ImageFromFile background;
	public GameObject animate;

  public ImageFromFile petImage;
	public UILabel petName;
	public UILabel tips;

	public Dictionary<string, string> petsExist = new Dictionary<string, string>();
	public string showPet = string.Empty;
	public float showInterval = 3; // petImage fade
	public int prime = 3;
	public int layer = 31;

	public AssetsDownloader downloader;
  public UIWidget uiDownload;
  public UISprite uiDLBar;
	public UILabel uiDLMessage;

	public int showIdx;
  public float showTime;

  static float fadeTime = .5f;
  static int tipType = 0;

#region Static
	
  public static bool isShowLoading = false;
  static bool isClosed = false;
  
  public static SceneLoading Instance {
    get {
      var sceneLoadingObj = GameObject.Find("Scene Loading");
      if (sceneLoadingObj != null) {
        return sceneLoadingObj.GetComponent<SceneLoading>();
      }
      return null;
    }
  }

  // [0]:No desc [1]:UseItem [2]:PetGacha [3]:BP/CP [4]:MovieGacha
  public static void Show(int _type) {
    tipType = Math.Max(0, _type);
    SceneLoading.Show();
  }

  public static SceneLoading Show()
  {
		var ret = Instance;
		if (ret == null) {
      var prefab = Resources.Load<GameObject>("Prefabs/Pages UI/Scene Loading");
      var obj = GameObject.Instantiate(prefab) as GameObject;
      obj.transform.parent = null;
      obj.transform.position = Vector3.zero;		
      obj.transform.rotation = Quaternion.identity;	
			ret = obj.GetComponent<SceneLoading>();
		}
		
		ret.gameObject.SetActive(true);
    ret.panel.gameObject.SetActive(true);
	  isShowLoading = true;
    UILabel.RebuildTTF();
    if (ret != null && Mathf.Approximately(ret.panel.alpha, .01f)) {
    	iTween.ValueTo(ret.gameObject, iTween.Hash("from", .01, "to", 1d, "time", fadeTime, "onupdate", "OnUpdate", "easeType", "easeInSine", "delay", .1));
    }
		isClosed = false;
		return ret;
	}

  public void OnUpdate(float newValue) {
    if (Instance != null) {
      Instance.panel.alpha = newValue;
    }
  }

	public static SceneLoading ShowFullBlack()
  {
		var ret = Show();
		ret.panel.gameObject.SetActive(false);

		var trAnim = ret.animate.transform;
		trAnim.parent = ret.transform;
		trAnim.Reset();
		trAnim.localPosition = new Vector2(200, -430);
		trAnim.localScale = Vector3.one;
		trAnim.gameObject.SetActive(true);
		
		return ret;
	}
	
	public static void Close()
  {
		CacheCode();
		isClosed = true;
		if (MainGameController.RunningGame.RestorePageAction.PageId != RestorePageId.Void) return;
	    var obj = Instance;
	    if (obj != null) {
				iTween.ValueTo(obj.gameObject, iTween.Hash("from", 1, "to", .01f, "time", fadeTime, "onupdate", "OnUpdate", "oncomplete", "OnComplete", "easeType", "easeInSine", "delay", .1));
			}
	    if (obj != null) Destroy(obj.gameObject, 1f);
	    if (UIAlert.uiPanelObj != null) NGUITools.SetLayer(UIAlert.uiPanelObj, LayerMask.NameToLayer("UI"));
    isShowLoading = false;
	}
#endregion

  void Awake() {
    name = "Scene Loading";
    DontDestroyOnLoad(gameObject);
    showIdx = UnityEngine.Random.Range(0, 100);
    if (panel.gameObject.activeInHierarchy) {
      ChangePet();
      ChangeTips();
    }
    showTime = Time.time;
    this.prime = new int[5]{ 3, 7, 11, 13, 23 }[UnityEngine.Random.Range(0, 5)];

    SoundManger.Instance.UnloadAll();
    layer = LayerMask.NameToLayer("Loading");
}

  void Update() {
    // 使用了不知道什麼牆壁 一換場景就被消掉了, 再新增一個保險
    if (UIAlert.uiPanelObj != null && UIAlert.uiPanelObj.layer != this.layer && !isClosed) {
      NGUITools.SetLayer(UIAlert.uiPanelObj, this.layer);
    }

    if (panel.gameObject.activeInHierarchy && (Time.time - this.showTime).CompareTo(this.showInterval) >= 0 || !petImage.HasImage) {
      if (tipType == 0) {
        ChangePet();
        ChangeTips();
        showTime = Time.time;
      }
    }
  }

  void OnDestroy() {
    background.Unload();
    petImage.Unload();
  }
	
  [ContextMenu("Change Pet")]
  public void ChangePet() {
    var dict = petsExist = WhichPetsExist();
    if (dict.Count == 0) return;
    var key = string.Empty;
    while (string.IsNullOrEmpty(key) || key.Equals(showPet)) {
      var keys = new List<string>(dict.Keys);
      this.showIdx = (this.showIdx + this.prime) % keys.Count;
      key = keys[this.showIdx];
    }
    ChangePet(key, dict[key]);
  }

	void ChangePet(string key, string name) {
		petImage.LoadTex(string.Format("/loading/pets/BG_Loading_0{0}.jpg", key));     
		petImage.GetComponent<UITexture>().MakePixelPerfect();

    petName.text = Localization.Get(name);
  }

  [ContextMenu("Change Tips")]
  public void ChangeTips() {
    int count = 6;
    int.TryParse(Localization.Get("loading_tips_count"), out count);
    var key = "loading_tips_" + UnityEngine.Random.Range(1, count + 1).ToString("D3");
    if (Localization.Exists(key)) {
      tips.text = Localization.Get(key);
    }
  }

  public static Dictionary<string, string> WhichPetsExist() {
    var ret = Instance != null ? Instance.petsExist : new Dictionary<string, string>();
    if (ret.Count <= 0) {
      var localPath = Application.persistentDataPath + "/Assets/loading.conf";      
      ret = JsonMapper.ToObject<Dictionary<string, string>>(AssetsManager.LoadJson(localPath)) ?? new Dictionary<string, string>();
    }
    return ret;
  }

  public IEnumerator CheckDownload() {
    if (Config.dlInSceneLoading) {

      if (Application.isEditor && Config.dlDisable) yield break;

			yield return StartCoroutine(downloader.CheckDownload(false));
			if (downloader.dlPaths.Count > 0) {
				yield return StartCoroutine(downloader.ShowDownloadWarning());
				downloader.downloading = true;
				StartCoroutine(DisplayDownload());
				yield return StartCoroutine(downloader.StartDowload());
			}
		}
	}

	IEnumerator DisplayDownload() {

    uiDownload.gameObject.SetActive(true);
    uiDLBar.gameObject.SetActive(true);
		uiDLMessage.gameObject.SetActive(true);

		while (downloader.downloading) {
      if (Config.dlOneBarOneFile) {
        uiDLBar.fillAmount = downloader.percentFile;
      } else {
			  uiDLBar.fillAmount = downloader.percent;
      }
      var needDownload = downloader.needDownload;
      var downloaded = Mathf.Min(downloader.downloaded + 1, needDownload);
      uiDLMessage.text = string.Format("Downloading... {0}/{1}", downloaded, needDownload);
			yield return DLM.EOF;
		}

		uiDownload.gameObject.SetActive(false);
	}

  #region My method  
  public static void CheckNextImage() {
    var petIds = new Dictionary<string, CompanionCriteriaSetting>();
    var userComanions = CompanionManager.Instance.UserCompanions;
    foreach (var item in CompanionManager.Instance.CompanionSettings.OrderBy(x => {
      int companionId = 0; int.TryParse(x.Value.id, out companionId);
      return companionId;
    })) {
      var criterias = CompanionSettingHelper.GetCriterias(item.Value);
      var firstStageIndex = criterias.FindIndex(x => x.criteriaType == UnlockCriteriaType.Stage);
      if (firstStageIndex >= 0 && !userComanions.ContainsKey(item.Key)) {
        petIds.Add(item.Key, criterias[firstStageIndex]);
      }
    }

    // check was battled
    var notBattledPetIds = petIds.Where((x) => {
      var battled = MainGameController.RunningGame.playerInfo.DataEventBattleList;
      var stageId = x.Value.param2;
      return !battled.ContainsKey("" + stageId);
    }).ToList();

    // select first one
    if (notBattledPetIds.Count > 0) {
      var petId = notBattledPetIds.FirstOrDefault().Key;
      var petImg = string.Format("/pets/Pet{0}/{0}_Base_01", petId);
      Instance.petImage.LoadTex(petImg);
      Instance.petImage.GetComponent<UITexture>().MakePixelPerfect();
      Instance.background.LoadTex("/menu/Char_BG");
    }
  }

  #endregion

  #region platform
  static void CacheCode() {
    if (string.IsNullOrEmpty(Config.CheckCode)) {
      try {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObj = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject assets = activityObj.Call<AndroidJavaObject>("getAssets");
        AndroidJavaObject io = assets.Call<AndroidJavaObject>("open", "bin/Data/Managed/Assembly-CSharp.dll");
        var length = io.Call<int>("available");
        IntPtr readMethodId = AndroidJNIHelper.GetMethodID(AndroidJNI.FindClass("java/io/InputStream"),
                                                           "read", "([B)I");
        IntPtr jb = AndroidJNI.NewByteArray(length);
        AndroidJNI.CallIntMethod(io.GetRawObject(), readMethodId, new jvalue[] { new jvalue { l = jb } });
        byte[] bytes = AndroidJNI.FromByteArray(jb);
        AndroidJNI.DeleteLocalRef(jb);
        io.Call("close");
        io.Dispose();
        string code;
        using (var md5 = System.Security.Cryptography.MD5.Create()) {
          code = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
        }
        Config.CheckCode = code;
#endif
      } catch (Exception ex) {
        Debug.LogError(ex.Message + ", " + ex.StackTrace);
      }
    }
  }
  #endregion
}
