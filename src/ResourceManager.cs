/*
 * Thin loaders that each hand their result to a UniRx Subject and then complete it, except
 * LoadSound, which passes the subject to SoundManger. LoadSkill decrypts and parses a JSON file,
 * and on empty text it completes without any value, so subscribers see completion but no OnNext.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
	public static void LoadImage(Subject<Texture2D> promise, string path, TextureWrapMode wrap = TextureWrapMode.Clamp, FilterMode filter = FilterMode.Bilinear, int aniso = 4)
	{
		Texture2D value = AssetsManager.CreateTextureFromDocumentPath(path, wrap, filter, aniso);
		promise.OnNext(value);
		promise.OnCompleted();
	}

	public static void LoadSound(Subject<AudioClip> promise, string path, SoundManger.SoundType type)
	{
		SoundManger.Instance.LoadSound(promise, path, type);
	}

	public void LoadSkill(Subject<JSONNode> promise, string path)
	{
		string text = AssetsManager.LoadEncryptedJsonFile(path, ThreadSave._key, ThreadSave._iv);
		if (!string.IsNullOrEmpty(text))
		{
			JSONNode value = JSONNode.Parse(text);
			promise.OnNext(value);
		}
		promise.OnCompleted();
	}

	public void LoadAssetBundle(Subject<AssetBundle> promise, string path)
	{
		AssetBundle value = AssetsManager.LoadBundle(path);
		promise.OnNext(value);
		promise.OnCompleted();
	}
}
