#region using 和 using static

using System;
using System.Collections;
using System.Collections.Generic;
using Coroutine = System.Collections.IEnumerator;
#if UNITY_5_3_OR_NEWER || UNITY_5
using system = System;
#else
using system = UnityEngine;
#endif

using UnityEngine;
#if UNITY_5_3_OR_NEWER || UNITY_5
using Object = UnityEngine.Object;
#elif UNITY_4_6_OR_NEWER || UNITY_4_5
using Object = UnityEngine.Object;
#endif

using Beebyte.Obfuscator;

#endregion

public class StoryStage : MonoBehaviour
{
	public UIPanel panel;

	#region 舞台們

	#region 舞台位置
	[Header("- 舞台位置 -")]
	/// <summary>地板設置點</summary>
	public Transform floor;

	/// <summary>左舞台落腳地</summary>
	public Transform floorLeft;

	/// <summary>中舞台落腳地</summary>
	public Transform floorMiddle;

	/// <summary>右舞台落腳地</summary>
	public Transform floorRight;

	/// <summary>天花板設置點</summary>
	public Transform ceiling;

	/// <summary>左舞台 Effect 對位地</summary>
	public Transform ceilingLeft;

	/// <summary>中舞台 Effect 對位地</summary>
	public Transform ceilingMiddle;

	/// <summary>右舞台 Effect 對位地</summary>
	public Transform ceilingRight;
	#endregion
	#region 軌道車
	/// <summary>左軌道車</summary>
	public StageRail railcarL;

	/// <summary>中軌道車</summary>
	public StageRail railcarM;

	/// <summary>右軌道車</summary>
	public StageRail railcarR;
	#endregion
	#endregion

	/// <summary>背景</summary>
	public UIWidget bg;

	public float Width
	{
		get {
			return floor.GetComponent<UIWidget>().width;
		}
	}

	public float Height
	{
		get {
			return Mathf.Abs(ceiling.localPosition.y - floor.localPosition.y);
		}
	}
}
