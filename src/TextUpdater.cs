/*
 * Counts a label from one integer to another over a duration while pulsing its scale, then writes
 * the exact final value and removes this component.
 */
using UnityEngine;

public class TextUpdater : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	private int _initialValue;

	private int _finalValue;

	private string _format;

	private float _duration;

	private float timeElapsed;

	private bool _withSpace;

	public void Set(UILabel label, int initialValue, int finalValue, float duration, string format = "N0", bool withSpace = false)
	{
		_label = label;
		_initialValue = initialValue;
		_finalValue = finalValue;
		_duration = duration;
		_format = format;
		_withSpace = withSpace;
		_label.text = ((!_withSpace) ? _initialValue.ToString(_format) : string.Format(" {0} ", _initialValue.ToString(_format)));
		// The scale rises to 1.5 over the first half of the duration and, in the finish callback,
		// returns to 1 over the second half.
		float num = duration / 2f;
		CommonMethod.scaleTo(label.gameObject, new Vector3(1.5f, 1.5f, 1.5f), num, 0f, UITweener.Style.Once, UITweener.Method.Linear, delegate
		{
			float num2 = duration / 2f;
			CommonMethod.scaleTo(label.gameObject, Vector3.one, num2);
		});
	}

	private void Update()
	{
		timeElapsed += Time.deltaTime;
		if (timeElapsed > _duration)
		{
			_label.text = ((!_withSpace) ? _finalValue.ToString(_format) : string.Format(" {0} ", _finalValue.ToString(_format)));
			Object.Destroy(this);
		}
		else if (_initialValue != _finalValue)
		{
			// Example: 100 to 200 over 1 s shows 125 at 0.25 s; the float is formatted with
			// _format, so "N0" shows whole numbers.
			float num = Mathf.Lerp(_initialValue, _finalValue, timeElapsed / _duration);
			_label.text = num.ToString(_format);
		}
	}
}
