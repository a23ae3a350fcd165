/*
 * Runs scene-owned widgets and effects on their own, either by cloning their prefab from Resources
 * or by adding the component to a new GameObject. Each test then wires up whatever the scene would
 * have set, steps the engine loop for a set time and checks the resulting state. Make loads a
 * prefab, clones it and returns its T. ToleranceComparer lets pairs of floats compare equal within
 * 1e-4.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shared widgets that no code of the game opens: each is a scene's component, run by the
    /// engine through its own Awake/Update, and each test does the scene's part.
    /// </summary>
    [Collection("engine")]
    public class SharedWidgetTests : EngineTest
    {
        /// <summary>
        /// Resources.Load finds the prefab by its path under a Resources folder; GetComponent gives
        /// null when the clone's root has no T.
        /// </summary>
        static T Make<T>(string prefab) where T : Component
        {
            return Object.Instantiate(Resources.Load(prefab) as GameObject).GetComponent<T>();
        }

        [Fact]
        public void AStoryBackgroundCrossFadesToItsNewPictureAndAMaterialBackgroundScrolls()
        {
            BGController bg = Make<BGController>("Prefabs/Story/BGController");
            UITexture first = bg.currentBG;
            Texture2D picture = new Texture2D(2000, 1000);
            // Passing a new texture starts the cross-fade; 1.3 seconds of loop are expected to
            // cover it.
            bg.changeBG(picture);
            EngineLoop.RunFor(1.3f);
            // The old current widget becomes the temp one, the new picture sits on the current
            // widget, and depth 2 over 1 draws it above the old one.
            Assert.Same(first, bg.tempBG);
            Assert.Same(picture, bg.currentBG.mainTexture);
            Assert.Equal((2, 1), (bg.currentBG.depth, bg.tempBG.depth));

            BackgroundTransition scroll = Make<BackgroundTransition>("Prefabs/Story/BackgroundTransition");
            // A material with a known shader is given so that mainTextureOffset can be read back
            // afterwards.
            scroll.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
            scroll._speed = 0.5f;
            scroll._go = true;
            EngineLoop.RunFor(0.3f);
            // Stopping before the read keeps the offset from moving between the two values
            // compared below.
            scroll.stop();
            float offset = scroll.GetComponent<MeshRenderer>().material.mainTextureOffset.x;
            // The offset has moved forward, and the renderer's offset equals the component's own
            // offsetX field.
            Assert.True(offset > 0f && offset == scroll.offsetX);
        }

        [Fact]
        public void ASwitchFlipsItsThumbAFadeEndsAtItsTargetAndACarouselScalesByDistance()
        {
            SwitchButton toggle = Make<SwitchButton>("Prefabs/Common/SwitchButton");
            Transform thumb = toggle.transform.Find("_thumb");
            // The thumb starts on the left, at -30.
            thumb.localPosition = new Vector3(-30f, 0f, 0f);
            SwitchButton changed = null;
            toggle.OnValueChanged = s => changed = s;
            // The callback fires inside OnSwitchStatus itself and receives the switch; On flips to
            // false and the button stays disabled while the thumb moves.
            toggle.OnSwitchStatus();
            Assert.Same(toggle, changed);
            Assert.False(toggle.On);
            Assert.False(toggle.GetComponent<UIButton>().isEnabled);
            EngineLoop.RunFor(0.4f);
            // After 0.4 seconds the thumb has reached +30, checked to 3 decimal places, and the
            // button is enabled again.
            Assert.Equal(30f, thumb.localPosition.x, 3);
            Assert.True(toggle.GetComponent<UIButton>().isEnabled);

            SpineFadeComponent fade = new GameObject("Pet").AddComponent<SpineFadeComponent>();
            GameObject finished = null;
            float lastRatio = 0f;
            // Fade sets the start scale at once, before any frame runs.
            fade.Fade(0.2f, 0f, 1f, 0.3f, 0.5f, 1f, 0.2f, 0.5f, 2f, r => lastRatio = r, go => finished = go);
            Assert.Equal(new Vector3(0.5f, 0.5f, 1f), fade.transform.localScale);
            EngineLoop.RunFor(0.6f);
            Assert.Same(fade.gameObject, finished);
            // At the end the ratio callback last gave 1, the scale is 1 by 2, the finished
            // callback got the component's GameObject, and the component has disabled itself.
            Assert.Equal((1f, 1f, 2f), (lastRatio, fade.transform.localScale.x, fade.transform.localScale.y));
            Assert.False(fade.enabled);

            UIScrollView view = new GameObject("Catalog").AddComponent<UIPanel>().gameObject.AddComponent<UIScrollView>();
            ScaleChild scale = view.gameObject.AddComponent<ScaleChild>();
            // Cells are 100 wide; a child at x 0 stays at full size, and one at x 50, half a cell
            // off, is expected at 0.85.
            scale.m_Grid = NGUITools.AddChild<UIGrid>(view.gameObject);
            scale.m_Grid.cellWidth = 100f;
            Transform near = NGUITools.AddChild(scale.m_Grid.gameObject).transform, half = NGUITools.AddChild(scale.m_Grid.gameObject).transform;
            half.localPosition = new Vector3(50f, 0f, 0f);
            // Called directly, since no scroll input happens to trigger the resize.
            view.UpdateChildSize();
            // Compared with a tolerance because the scales are computed in float.
            Assert.Equal((1f, 0.85f), (near.localScale.x, half.localScale.x), new ToleranceComparer());
        }

        [Fact]
        public void ABannerSliderReportsTheCentredAndTappedBannerAndBadgesThoseWithNews()
        {
            SliderModule slider = new GameObject("Slider").AddComponent<SliderModule>();
            slider.scrollViewPanel = NGUITools.AddChild<UIPanel>(slider.gameObject);
            slider.scrollView = slider.scrollViewPanel.gameObject.AddComponent<UIScrollView>();
            // Both wrap-content fields point to the one UIWrapContent, standing in for the scene's
            // single grid.
            slider.wrapContent = slider.gridWrapContent = NGUITools.AddChild<UIWrapContent>(slider.scrollViewPanel.gameObject);
            slider.gridTransform = slider.wrapContent.transform;
            slider.centerOnChild = slider.wrapContent.gameObject.AddComponent<UICenterOnChild>();
            slider.bannerPrefab = Resources.Load("Prefabs/Pages UI/SliderBanner") as GameObject;
            int selected = -1;
            // Two banner paths; the callback records the chosen index, and the predicate marks
            // banner 1 as having news.
            slider.SetUpBanner(new System.Collections.Generic.List<string> { "/menu/a.png", "/menu/b.png" }, 160, 100, i => selected = i, i => i == 1);
            EngineLoop.RunFor(0.2f);
            // The reported index is the centred banner's index reduced modulo the two banners.
            Assert.Equal(slider.centerOnChild.centeredObject.GetComponent<SliderBanner>().bannerIndex % 2, selected);
            Assert.Equal(new[] { false, true }, slider.bannerList.Take(2).Select(b => b.noticeIcon.activeSelf));
            selected = -1;
            // Tapping banner 1 reports index 1 and centres that banner.
            slider.bannerList[1].BannerOnClick();
            Assert.Equal((1, slider.bannerList[1].gameObject), (selected, slider.centerOnChild.centeredObject));
        }

        [Fact]
        public void EffectsSpinAndEndThemselves()
        {
            CFX_AutoRotate spin = new GameObject("Spin").AddComponent<CFX_AutoRotate>();
            spin.rotation = new Vector3(0f, 0f, 90f);
            EventClickParticle click = new GameObject("Click").AddComponent<EventClickParticle>();
            TouchBlockMask mask = new GameObject("Mask").AddComponent<TouchBlockMask>();
            CFX_AutoDestructShuriken burst = new GameObject("Burst").AddComponent<CFX_AutoDestructShuriken>();
            // The burst is set to deactivate rather than destroy itself, and its particle system
            // is stopped so nothing is left to play.
            burst.OnlyDeactivate = true;
            burst.GetComponent<ParticleSystem>().Stop();
            EngineLoop.RunFor(0.7f);
            Assert.True(mask == null && mask.GetComponent<UISprite>() == null);
            // The stopped burst was deactivated rather than destroyed.
            Assert.False(burst.gameObject.activeSelf);
            // The click particle outlives 0.7 seconds but is gone by 1.2; Unity's overloaded ==
            // reports a destroyed object as null.
            Assert.True(click != null);
            EngineLoop.RunFor(0.5f);
            Assert.True(click == null);
            // Any rotation away from identity shows that the z spin ran.
            Assert.NotEqual(Quaternion.identity, spin.transform.localRotation);
        }

        sealed class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
        {
            /// <summary>
            /// Both parts must differ by less than 1e-4.
            /// </summary>
            public bool Equals((float, float) a, (float, float) b) => System.Math.Abs(a.Item1 - b.Item1) < 1e-4 && System.Math.Abs(a.Item2 - b.Item2) < 1e-4;
            /// <summary>
            /// A constant hash keeps values that are equal within the tolerance from hashing apart,
            /// which no hash derived from the values could promise.
            /// </summary>
            public int GetHashCode((float, float) v) => 0;
        }

        [Fact]
        public void ASecretValueReadsBackThroughAChangedDisplayAndFlagsAChangedSecret()
        {
            // FindShark is static, so it is cleared before and after to keep other tests
            // unaffected.
            DataContainer.FindShark = false;
            // Built from an int, then incremented through the type's own operators.
            SecretInt hp = 41;
            hp++;
            Assert.Equal(42, (int)hp);
            // The two private fields are reached by reflection on DataContainer.
            System.Reflection.FieldInfo display = typeof(DataContainer).GetField("display", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            System.Reflection.FieldInfo secret = typeof(DataContainer).GetField("secret", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Overwriting the display field leaves the read value at 42 and does not set the flag.
            display.SetValue(hp, "99");
            Assert.Equal(42, (int)hp);
            Assert.False(DataContainer.FindShark);
            // Replacing the first two characters of the secret keeps its length; the value still
            // reads 42, but the flag is now set.
            secret.SetValue(hp, "99" + ((string)secret.GetValue(hp)).Substring(2));
            Assert.Equal(42, (int)hp);
            Assert.True(DataContainer.FindShark);
            DataContainer.FindShark = false;
        }

        [Fact]
        public void TheCurrencyIconLoadsThePlatformsPictureAndTheItemLocationPopupPoolsItsRows()
        {
            CurrencyIconLoader icon = new GameObject("Currency").AddComponent<CurrencyIconLoader>();
            EngineLoop.RunFor(0.1f);
            // After a tenth of a second, the icon's file path is the platform's currency file name
            // under /currency/.
            Assert.Equal("/currency/" + QTGamePlatformFlowSingleton.Instance.GetCurrencyIconFileName(), icon.GetComponent<ImageFromFile>().filePath);

            ItemLocationPopup popup = Make<ItemLocationPopup>("Prefabs/Pages UI/ItemLocationPopup");
            EngineLoop.RunFor(0.2f);
            // The popup's scroll module has pooled 6 elements; it is found with includeInactive
            // set to true.
            Assert.Equal(6, popup.GetComponentInChildren<UIScrollModule>(true).elementPool.Count);
            popup.OnClose();
            EngineLoop.RunFor(0.1f);
            // OnClose destroys the popup, which Unity's == then reports as null.
            Assert.True(popup == null);
        }
    }
}
