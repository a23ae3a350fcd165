using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The story background: a still image loaded from the downloaded assets (pathFormat with the
/// background name), changed through the bgTransition when one is set, or a movie prefab from
/// moviePrefabs whose name matches. movie is the movie being shown, null for a still image.
/// </summary>
public class StoryBackground : StoryRider
{
    public UITexture bg;

    public bgTransition transition;

    public List<StoryMovie> moviePrefabs = new List<StoryMovie>();

    public string pathFormat = "/story/bg/{0}";

    [System.NonSerialized]
    public StoryMovie movie;

    private string current;

    private readonly List<Texture2D> loaded = new List<Texture2D>();

    StoryMovie FindMovie(string name)
    {
        foreach (StoryMovie m in moviePrefabs)
        {
            if (m != null && m.name == name) return m;
        }
        return null;
    }

    public bool hasMovieBG(string name)
    {
        return FindMovie(name) != null;
    }

    public IEnumerator ChangeBG(string name, List<int> effects)
    {
        if (name == current) yield break;
        current = name;

        StoryMovie prefab = FindMovie(name);
        if (prefab != null)
        {
            DropMovie();
            movie = Instantiate(prefab, transform);
            movie.name = prefab.name;
            yield break;
        }

        DropMovie();
        Texture2D tex = AssetsManager.CreateTextureFromDocumentPath(string.Format(pathFormat, name), TextureWrapMode.Clamp, FilterMode.Bilinear, 4);
        if (tex != null) loaded.Add(tex);

        if (transition != null && bg.mainTexture != null && gameObject.activeInHierarchy)
        {
            transition.Begin(bg, tex);
            while (transition.isPlaying) yield return null;
        }
        else
        {
            bg.mainTexture = tex;
            bg.alpha = 1f;
        }
        FreeUnused();
    }

    void DropMovie()
    {
        if (movie != null)
        {
            Destroy(movie.gameObject);
        }
        movie = null;
    }

    void FreeUnused()
    {
        for (int i = loaded.Count - 1; i >= 0; i--)
        {
            if (loaded[i] != bg.mainTexture)
            {
                Destroy(loaded[i]);
                loaded.RemoveAt(i);
            }
        }
    }

    public void UnloadBG()
    {
        DropMovie();
        bg.mainTexture = null;
        current = null;
        FreeUnused();
    }
}
