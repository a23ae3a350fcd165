/*
 * Lazily creates one mask panel from a Resources prefab under the object named "Camera", and
 * exposes the hole texture's size and local position.
 */
using UnityEngine;

public class TipsHoleMask : MonoBehaviour
{
	private static TipsHoleMask _sharedInstance;

	private Vector2 _holeSize = new Vector2(200f, 200f);

	private Vector2 _holePosition = new Vector2(0f, 0f);

	[SerializeField]
	private UITexture _holeTexture;

	public Vector2 HoleSize
	{
		get
		{
			return _holeSize;
		}
		set
		{
			_holeSize = value;
			// Sizes are truncated to whole pixels, so 200.7 becomes 200.
			_holeTexture.width = (int)_holeSize.x;
			_holeTexture.height = (int)_holeSize.y;
		}
	}

	public Vector2 HolePosition
	{
		get
		{
			return _holePosition;
		}
		set
		{
			_holePosition = value;
			// The Vector2 converts with z set to 0.
			_holeTexture.transform.localPosition = _holePosition;
		}
	}

	public static TipsHoleMask SharedHoleMask()
	{
		if (_sharedInstance == null)
		{
			GameObject gameObject = GameObject.Find("Camera");
			// With no "Camera" object this returns null and caches nothing, so the next call tries
			// again; a destroyed instance compares equal to null and is rebuilt.
			if (gameObject != null)
			{
				GameObject gameObject2 = Object.Instantiate(Resources.Load("Prefabs/Common/TipsHoleMaskPanel") as GameObject);
				gameObject2.transform.parent = gameObject.transform;
				gameObject2.transform.localScale = Vector3.one;
				gameObject2.transform.localPosition = Vector3.zero;
				_sharedInstance = gameObject2.GetComponent<TipsHoleMask>();
				return _sharedInstance;
			}
			return null;
		}
		return _sharedInstance;
	}
}
