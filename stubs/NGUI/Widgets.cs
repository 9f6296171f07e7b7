// Stands in for NGUI's widgets and panel (UIRect, UIWidget, UILabel, UISprite, UIPanel): they keep their state and anchors; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public struct AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor;
	public AnchorPoint rightAnchor;
	public AnchorPoint bottomAnchor;
	public AnchorPoint topAnchor;

	public abstract float alpha { get; set; }
	public abstract Vector3[] localCorners { get; }
	protected abstract void SetRect(float left, float bottom, float right, float top);

	public void UpdateAnchors()
	{
		Vector3[] corners = localCorners;
		Vector3 position = transform.localPosition;
		SetRect(AnchorEdge(leftAnchor, true, position.x + corners[0].x), AnchorEdge(bottomAnchor, false, position.y + corners[0].y),
			AnchorEdge(rightAnchor, true, position.x + corners[2].x), AnchorEdge(topAnchor, false, position.y + corners[2].y));
	}

	private float AnchorEdge(AnchorPoint anchor, bool horizontal, float current)
	{
		if (anchor.target == null) return current;
		UIRect rect = anchor.target.GetComponent<UIRect>();
		Vector3[] corners = rect != null ? rect.localCorners : new[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
		Vector3 min = ToParentSpace(anchor.target.TransformPoint(corners[0]));
		Vector3 max = ToParentSpace(anchor.target.TransformPoint(corners[2]));
		return horizontal ? Mathf.Lerp(min.x, max.x, anchor.relative) + anchor.absolute : Mathf.Lerp(min.y, max.y, anchor.relative) + anchor.absolute;
	}

	private Vector3 ToParentSpace(Vector3 world)
	{
		return transform.parent == null ? world : transform.parent.InverseTransformPoint(world);
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	private Pivot _pivot = Pivot.Center;

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Pivot pivot
	{
		get { return _pivot; }
		set
		{
			Vector3 before = localCorners[0];
			_pivot = value;
			Vector3 shift = Vector3.Scale(before - localCorners[0], transform.localScale);
			transform.localPosition = transform.localPosition + new Vector3(shift.x, shift.y, 0f);
		}
	}

	public Vector2 pivotOffset
	{
		get
		{
			int index = (int)_pivot;
			return new Vector2((index % 3) * 0.5f, 1f - (index / 3) * 0.5f);
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * width, y0 = -offset.y * height;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y0 + height), new Vector3(x0 + width, y0 + height), new Vector3(x0 + width, y0) };
		}
	}

	protected override void SetRect(float left, float bottom, float right, float top)
	{
		Vector2 offset = pivotOffset;
		// The size is stored as computed, even zero or negative; NGUI's widget raises width and
		// height to its minimum size.
		width = Mathf.RoundToInt(right - left);
		height = Mathf.RoundToInt(top - bottom);
		transform.localPosition = new Vector3(Mathf.Lerp(left, right, offset.x), Mathf.Lerp(bottom, top, offset.y), transform.localPosition.z);
	}
}

public class UILabel : UIWidget
{
	/// <summary>
	/// This is a plain field, so null stays null; NGUI's UILabel.text setter stores an empty string
	/// for null.
	/// </summary>
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	private float _fillAmount = 1f;

	public string spriteName;

	public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
}

public class UIPanel : UIRect
{
	private float _alpha = 1f;

	public int depth;
	public Vector4 baseClipRegion = new Vector4(0f, 0f, Screen.width, Screen.height);

	public override float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

	public override Vector3[] localCorners
	{
		get
		{
			float x0 = baseClipRegion.x - baseClipRegion.z * 0.5f, y0 = baseClipRegion.y - baseClipRegion.w * 0.5f;
			float x1 = x0 + baseClipRegion.z, y1 = y0 + baseClipRegion.w;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	protected override void SetRect(float left, float bottom, float right, float top)
	{
		Vector3 position = transform.localPosition;
		baseClipRegion = new Vector4((left + right) * 0.5f - position.x, (bottom + top) * 0.5f - position.y, right - left, top - bottom);
	}
}
