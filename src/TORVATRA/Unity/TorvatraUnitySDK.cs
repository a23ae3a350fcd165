using System;
using System.Collections.Generic;
using System.Linq;
using TORVATRA.Unity.Api;
using TORVATRA.Unity.Json;
using UnityEngine;

namespace TORVATRA.Unity
{
	/// <summary>
	/// TORVATRA Unity SDK multiplatform plugin api class.
	/// </summary>
	[Obsolete("use TORVATRA.Unity.SdkPlugin instead.")]
	public class Torvatra : MonoBehaviour
	{
		/// <summary>
		/// Raised when TorvatraSdkPlugin instance has been initialized.
		/// </summary>
		public static event EventHandler Initialized
		{
			// The handler is never stored: it is invoked at once with the current instance,
			// because IsInitialized is always true. Remove has nothing to undo for the same
			// reason.
			add
			{
				value(Torvatra.Instance, EventArgs.Empty);
			}
			remove
			{
			}
		}

		/// <summary>
		/// Whether the TorvatraSdkPlugin instance has been initialized.
		/// </summary>
		public static bool IsInitialized
		{
			// always initialize (for everything to behave in the same way across platforms)
			get { return true; }
		}

		/// <summary>
		/// The ApiRequest associated with TorvatraSdkPlugin.
		/// </summary>
		public static TorvatraRequestApi RequestApi
		{
			get
			{
				// Created on first access and reused afterwards.
				if (requestApi == null)
				{
					requestApi = new TorvatraRequestApi();
				}
				return requestApi;
			}
		}

		/// <summary>
		/// The ApiRequest of a static instance to be associated with TorvatraSdkPlugin.
		/// </summary>
		private static TorvatraRequestApi requestApi { get; set; }

		/// <summary>
		/// ApiBatch associated with TorvatraSdkPlugin.
		/// </summary>
		public static TorvatraBatchApi BatchApi
		{
			get
			{
				if (batchApi == null)
				{
					batchApi = new TorvatraBatchApi();
				}
				return batchApi;
			}
		}

		/// <summary>
		/// ApiBatch of static instance to be associated with TorvatraSdkPlugin.
		/// </summary>
		private static TorvatraBatchApi batchApi { get; set; }

		/// <summary> Get the property of the plugin in the settings. </summary>
		public static TorvatraSdkSettings Settings
		{
			get
			{
				// A new snapshot is built on every read, so setting IsAdult, UserId or ExploitId
				// on the returned object changes only that copy.
				return new TorvatraSdkSettings(SdkPlugin.settings,
										  SdkPlugin.loginInfo,
										  SdkPlugin.socialApiPath);
			}
		}

		// own instance of Java plugin
		private AndroidJavaObject _sdkPlugin;

		/// <summary>
		/// Method to register in Awake.
		/// </summary>
		private void Awake()
		{
			// SdkPlugin is initialized before Instance is set and before the Java object exists.
			// Until the constructor below returns, Log and LogException drop their messages.
			SdkPlugin.Initialize();

			Instance = this;

			// The GameObject name is passed so the Java side can address its messages to this
			// object by name. ReceiveNetwork, ReceiveTaskEvent and ReceiveWidgetLayout are reached
			// only that way.
			_sdkPlugin = new AndroidJavaObject("com.torvatra.asdk.unity.TorvatraSdkPlugin", this.gameObject.name);
		}

		/// <summary>
		/// OnDestroy Method
		/// </summary>
		private void OnDestroy()
		{
			// This destroys the plugin owned by this object, and clears Instance only if it is this one.
			_sdkPlugin.Call("destroy");
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// an instance of Torvatra class
		/// </summary>
		private static Torvatra Instance { get; set; }

		#region Task event listener
		/// <summary>
		/// task event handler
		/// </summary>
		private static event TaskEventHandler _TaskEventListener;
		#endregion

		#region Properties

		/// <summary>
		/// ST API更新日時. (UTC)
		/// </summary>
		public static DateTime StUpdateTime
		{
			get
			{
				return _StUpdateTime;
			}
			set
			{
				_StUpdateTime = value;
			}
		}
		/// <summary>
		/// ST API更新日時. (UTC)
		/// </summary>
		private static DateTime _StUpdateTime;
		#endregion Properties
		#region Methods

		#region for native java plugin

		/// <summary> Method for receiving inquiries from network state. </summary>
		private void ReceiveNetwork(string json)
		{
			// The payload is expected as {"connected": bool}, and the explicit cast requires a
			// boolean there.
			JsonData json_data = JsonMapper.ToObject(json);
			Torvatra._IsNetworkAvailable = (bool)json_data["connected"];

			// The flag is updated before listeners run, so handlers that read IsNetworkAvailable
			// see the new state.
			if (NetworkConnectionChanged != null)
			{
				NetworkConnectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary> Raised when network connection is changed. </summary>
		public static event EventHandler NetworkConnectionChanged;

		/// <summary> Network state flag. (getter only) </summary>
		public static bool IsNetworkAvailable
		{
			get
			{
				return Torvatra._IsNetworkAvailable;
			}
		}

		/// <summary> Flag for network state. </summary>
		private static bool _IsNetworkAvailable;

		/// <summary>
		/// Display the network error dialog.
		/// </summary>
		public static void ShowNetworkErrorDialog(string title, string message)
		{
			Torvatra.Instance._sdkPlugin.Call("showNetworkErrorDialog", title, message);
		}

		/// <summary>
		/// Receive task event.
		/// </summary>
		private void ReceiveTaskEvent(string json)
		{
			Log(json);
			var json_data = JsonMapper.ToObject(json);
			// Both types arrive as integers and are cast without a range check, so an unknown
			// number becomes an undefined enum value rather than an error.
			var classType = (TaskEventClassType)(int)json_data["classType"];
			var eventType = (TaskEventType)(int)json_data["eventType"];
			var result_data = json_data["result"];
			var error = (string)json_data["error"];

			TaskEventArgs args = new TaskEventArgs(classType, eventType);

			// The kind of Result follows the JSON kind: string, int, double, bool, the raw
			// JsonData for objects, or string[] for arrays. Any other kind still sets the "result"
			// key, with null.
			if (result_data != null)
			{
				object result = null;
				if (result_data.IsString)
				{
					result = (string)result_data;
				}
				else if (result_data.IsInt)
				{
					result = (int)result_data;
				}
				else if (result_data.IsDouble)
				{
					result = (double)result_data;
				}
				else if (result_data.IsBoolean)
				{
					result = (bool)result_data;
				}
				else if (result_data.IsObject)
				{
					result = result_data;
				}
				else if (result_data.IsArray)
				{
					// Each array element is converted with ToString, so nested objects arrive as
					// their string form.
					result = result_data.Cast<JsonData>().Select(d => d.ToString()).ToArray();
				}

				args.Parameters["result"] = result;
			}
			// The error key is added only when the payload has one. TaskEventArgs.Error wraps it
			// in an Exception on each read.
			if (error != null)
			{
				args.Parameters["error"] = error;
			}
			if (_TaskEventListener != null)
			{
				_TaskEventListener(this, args);
			}
		}

		/// <summary>
		/// Register task event listener.
		/// </summary>
		/// <param name="listener">Event listener.</param>
		public static void RegisterTaskEventListener(TaskEventHandler listener)
		{
		  _TaskEventListener += listener;
		}

		/// <summary>
		/// Unregister task event listener.
		/// </summary>
		/// <param name="listener">Event listener.</param>
		public static void UnregisterTaskEventListener(TaskEventHandler listener)
		{
		  _TaskEventListener -= listener;
		}

		#endregion


		#region Menu button.

		/// <param name="isShow">Whether to show the menu button.</param>
		public static void ShowMenuButton(bool isShow)
		{
			if(_menuButton == null)
				_menuButton = GameObject.Find ("MenuButton");
			if(_menuButton == null)
				return;
			_menuButton.SetActive (isShow);
		}

		private static GameObject _menuButton;

		/// <summary>
		/// Sets the flick position.
		/// </summary>
		/// <param name="pos">Position.</param>
		public static void SetFlickPosition(FlickPosition pos)
		{
			// This does nothing when no TouchScript is attached to the same GameObject as this
			// instance.
			if(Torvatra.Instance.gameObject.GetComponent<TouchScript>() == null)
				return;
			Torvatra.Instance.gameObject.GetComponent<TouchScript>().setFlickPosition(pos);
		}

		/// <summary>
		/// On the click menu button.
		/// </summary>
		public void OnClickMenuButton()
		{
			// Unless an Animator is assigned in the inspector, it is taken from the object named
			// "Container" on first click.
			if(animator == null){
				GameObject cont = GameObject.Find ("Container");
				animator = cont.GetComponent<Animator>();
			}
			// This is a local toggle of "isCenter". TouchScript keeps its own isShowMenu and
			// drives the same parameter.
			if(isShowingMenu == false)
			{
				animator.SetBool("isCenter", true);
				isShowingMenu = true;
			}
			else
			{
				animator.SetBool("isCenter", false);
				isShowingMenu = false;
			}
		}

		[SerializeField] Animator animator;
		private bool isShowingMenu = false;
		#endregion

		#region Invite

		/// <summary>
		/// 招待ダイアログを表示する.
		/// このメソッドは <see cref="TorvatraSdkPlugin.AuthState.Authorized"/>
		/// 状態でのみ実行できます。
		/// サンドボックス環境では実行できません。
		/// </summary>
		public static void OpenInviteDialog()
		{
			Instance._sdkPlugin.Call("openInviteDialog");
		}
		#endregion

		#region WebView

		/// <summary>
		/// URLを指定して、WebViewを開く.
		/// URLがアプリケーションに関連づいていない場合は、開くブラウザを確認するダイアログが表示されます。
		/// </summary>
		/// <param name="page">Page.</param>
		/// <param name="url">Url.</param>
		internal static void OpenWebView(WebViewPage page, string url)
		{
      // The Java side receives the numeric value of page, so WebViewPage values must match what it
      // expects.
      Instance._sdkPlugin.Call("openWebView", (int)page, url);
		}
		#endregion

		internal static void OpenUpgradeDialogForGuest()
		{
			Instance._sdkPlugin.Call("openUpgradeDialogForGuest");
		}

		#region Widget
		/// <summary> Receive index to display the widget. </summary>
		private void ReceiveWidgetLayout(string json)
		{
			JsonData json_data = JsonMapper.ToObject(json);
			// The native side sends edges, and they are turned into position and size. Example:
			// left 10, top 20, right 110, bottom 70 gives Rect(10, 20, 100, 50).
			int left = (int)json_data["left"];
			int top = (int)json_data["top"];
			int right = (int)json_data["right"];
			int bottom = (int)json_data["bottom"];
			_WidgetRect = new Rect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Get and set information for display widget.
		/// </summary>
		public static Rect WidgetRect
		{
			get
			{
				return _WidgetRect;
			}
		}
		/// <summary> Widget display position. </summary>
		private static Rect _WidgetRect;

		/// <summary> Method to show the widget.</summary>
		public static void showTorvatraUIWidget()
		{
		}

		/// <summary> Method to hide the widget.</summary>
		/// <param name="isGone">Trueの場合は非表示、Falseの場合は表示.</param>
		public static void hideTorvatraUIWidget(bool isGone)
		{
		}
		#endregion
		#region Utility
		/// <summary> Output debug message. </summary>
		public static void Log(string log)
		{
			// Logging before Awake has created the Java object is silently dropped.
			if (Instance != null && Instance._sdkPlugin != null)
			{
				Instance._sdkPlugin.CallStatic("log", log);
			}
		}

		/// <summary> Output exception information. </summary>
		public static void LogException(Exception ex)
		{
			if (Instance != null && Instance._sdkPlugin != null)
			{
				Instance._sdkPlugin.CallStatic("logException", ex.ToString());
			}
		}

		/// <summary>
		/// ネイティブレイヤーで処理するためのメソッド.
		/// 外部から触れないようにしてください。
		/// </summary>
		public static AndroidJavaObject getAndroidObj()
		{
			return Instance._sdkPlugin;
		}
		#endregion
        #endregion Methods

        /// <summary> Configuration information held by the plugin. </summary>
        [Obsolete("use TORVATRA.Unity.SdkPlugin instead.")]
        public class TorvatraSdkSettings
        {
            /// <summary> Application ID. </summary>
            public string AppId { get; internal set; }

            /// <summary> Game Name. </summary>
            public string GameName { get; internal set; }

            /// <summary> Execution Environment. </summary>
            public DevelopmentMode DevelopmentMode { get; internal set; }

            /// <summary> Adult Flag. </summary>
            public bool IsAdult { get; set; }

            /// <summary> User ID. </summary>
            public string UserId { get; set; }

            /// <summary> OpenID ExploitID. </summary>
            public string ExploitId { get; set; }

            /// <summary> Constructor. </summary>
            internal TorvatraSdkSettings() { }

            /// <summary> Constructor. </summary>
            internal TorvatraSdkSettings(
                SdkSettings settings,
                LoginInfo loginInfo,
                SocialApiInfo socialApiInfo)
            {
                this.AppId = settings.appId;
                this.GameName = settings.gameName;
                // Any unrecognized mode string, or null, falls back to Sandbox.
                switch (settings.developmentMode)
                {
                    case "sandbox":
                        this.DevelopmentMode = DevelopmentMode.Sandbox;
                        break;
                    case "release":
                        this.DevelopmentMode = DevelopmentMode.Release;
                        break;
                    case "guest_sandbox":
                        this.DevelopmentMode = DevelopmentMode.GuestSandbox;
                        break;
                    case "guest_release":
                        this.DevelopmentMode = DevelopmentMode.GuestRelease;
                        break;
                    default:
                        this.DevelopmentMode = DevelopmentMode.Sandbox;
                        break;
                }
                // IsAdult comes from the social API info, while the user fields come from the
                // login info.
                this.IsAdult = socialApiInfo.adult;
                this.UserId = loginInfo.userId;
                this.ExploitId = loginInfo.exploitId;
            }
        }

        /// <summary> IP address and port information to be used to communicate with the social API. </summary>
        [Obsolete("use TORVATRA.Unity.SdkPlugin instead.")]
        internal class SocialApiEndpointConfig
        {
            /// <summary> Destination host. </summary>
            public string Host { get; set; }

            /// <summary> Destination endpoint. </summary>
            public string Endpoint { get; set; }

            /// <summary> Schema. </summary>
            public string Scheme { get; set; }
        }
    }

	/// <summary>
	/// クライアントシステムからプラグインに対して投げられた任意のタスクに対するイベントを処理するイベント引数.
	/// </summary>
	[Obsolete("use TORVATRA.Unity.SdkPlugin instead.")]
	public class TaskEventArgs : EventArgs
	{
		/// <summary>
		/// イベント発行元クラス種別
		/// </summary>
		public TaskEventClassType ClassType { get; private set; }

		/// <summary>
		/// イベント種別
		/// </summary>
		public TaskEventType EventType { get; private set; }

		/// <summary>
		/// プラグイン独自のイベントパラメータ.
		/// </summary>
		internal IDictionary<string, object> Parameters { get; private set; }

		/// <summary>
		/// イベント結果.
		/// </summary>
		public object Result
		{
			get
			{
				object ret;
				// A missing key reads as null. The key may also be present holding null.
				if (Parameters.TryGetValue("result", out ret))
				{
					return ret;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// エラー内容
		/// </summary>
		public Exception Error
		{
			get
			{
				object error;
				if (Parameters.TryGetValue("error", out error))
				{
					// A new Exception is created on every read, so two reads never return the same
					// instance.
					return new Exception((string)error);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// イベント引数の生成.
		/// </summary>
		/// <param name="classType">クラス種別.</param>
		/// <param name="eventType">イベント種別.</param>
		public TaskEventArgs(TaskEventClassType classType, TaskEventType eventType)
		{
			ClassType = classType;
			EventType = eventType;
			Parameters = new Dictionary<string, object>();
		}
	}
}
