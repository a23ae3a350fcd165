/*
 * Runs WWW requests as coroutines on one scene component and passes each finished request to a
 * callback supplied by the caller. Instance reuses a NetworkHandler already in the scene.
 * Otherwise it creates one on a GameObject that is kept across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using SimpleJSON;
using UniRx;
using UnityEngine.Networking;

public class NetworkHandler : MonoBehaviour {

	private static NetworkHandler _instance;
	public static string HTTP_METHOD_GET = "get";
	public static string HTTP_METHOD_POST = "post";
	public static string HTTP_METHOD_JSON = "json";
		
	public delegate void OnResponse(WWW www);





	public static NetworkHandler Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof (NetworkHandler)) as NetworkHandler;  

				if (_instance == null)
				{
					GameObject obj = new GameObject("_NetworkHandler"); 
					DontDestroyOnLoad(obj);  
					_instance = obj.AddComponent<NetworkHandler>();  
				}
			}

			return _instance;
		}
	}

	public void SendRequest(WWW www, OnResponse response){
		// A null request is only logged, and its callback is never invoked.
		if(www != null){
			StartCoroutine(WaitForRequest(www,response));
		}else{
			Utility.Log("URL not set yet.");	
		}


	}
	/// <summary>
	/// Yielding the WWW suspends until the download ends, so the callback runs after both success
	/// and failure and must inspect the request itself.
	/// </summary>
	private IEnumerator WaitForRequest(WWW www, OnResponse onResponse)
	{
		yield return www;
		onResponse (www);

	}
}
