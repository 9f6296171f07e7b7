// Stands in for NGUI's tweens (UITweener, TweenAlpha, TweenScale): they step with the frame loop between from and to.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	private float _factor;
	private float _direction = 1f;

	public Style style = Style.Once;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	private float AmountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * _direction; } }

	private void Update()
	{
		_factor += AmountPerDelta * (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
		if (style == Style.Loop)
		{
			if (_factor > 1f) _factor -= Mathf.Floor(_factor);
		}
		else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
		{
			_factor = _factor > 1f ? 1f - (_factor - Mathf.Floor(_factor)) : -_factor - Mathf.Floor(-_factor);
			_direction = -_direction;
		}
		// On finishing, this stub only clamps, samples and disables itself; NGUI's tweener also
		// invokes its onFinished callbacks.
		if (style == Style.Once && (duration == 0f || _factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
		}
		else
		{
			Sample(_factor, false);
		}
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		_factor = _direction < 0f ? 1f : 0f;
		Sample(_factor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		// The factor goes to OnUpdate unshaped here; NGUI's Sample also applies its easing method
		// and animation curve.
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	private float _value = 1f;

	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { return _value; }
		set
		{
			_value = value;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}
