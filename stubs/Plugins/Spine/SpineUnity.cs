// Stand-in for spine-unity: SkeletonRenderer/SkeletonAnimation components whose AnimationState advances by Time.deltaTime * timeScale each frame; they draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAssetBase : ScriptableObject
    {
        public virtual IEnumerable<Material> Materials => new Material[0];
        public virtual void Clear() { }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public void Clear() { }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        SkeletonData data;
        Skeleton skel;
        SkeletonDataAsset asset;
        // No asset is loaded here: a blank one stands where the prefab's would be.
        public SkeletonDataAsset skeletonDataAsset
        {
            get => asset ??= ScriptableObject.CreateInstance<SkeletonDataAsset>();
            set => asset = value;
        }
        internal SkeletonData SkeletonData => data ??= new SkeletonData();
        public Skeleton skeleton => skel ??= new Skeleton(SkeletonData);
        public Skeleton Skeleton => skeleton;
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        Spine.AnimationState st;
        public float timeScale = 1f;
        public Spine.AnimationState state => st ??= new Spine.AnimationState(new AnimationStateData(SkeletonData));
        public Spine.AnimationState AnimationState => state;
        public bool loop;
        public string AnimationName
        {
            get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; }
            // Setting the name that is already playing restarts it here; spine-unity returns early
            // when the name equals the one last set and track 0's entry has the same loop flag.
            set { if (string.IsNullOrEmpty(value)) state.ClearTrack(0); else state.SetAnimation(0, value, loop); }
        }

        public void ClearState()
        {
            if (st != null) st.ClearTracks();
        }

        void Update()
        {
            if (st != null) st.Update(Time.deltaTime * timeScale);
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; skeleton.A = color.a;
        }
    }
}
