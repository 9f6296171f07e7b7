// Stands in for NGUI's layout helpers (NGUITools.AddChild, UIGrid, UITable): children are created and placed by their local positions.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = Object.Instantiate(prefab);
		if (child != null && parent != null)
		{
			Transform t = child.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			child.layer = parent.layer;
		}
		return child;
	}
}

public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool hideInactive = true;

	/// <summary>
	/// Places the children once at Start; NGUI's grid and table also place them again later
	/// whenever repositionNow is set.
	/// </summary>
	private void Start()
	{
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	public abstract void Reposition();
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// Places the children in transform order with no pivot offset, whereas NGUI's grid can sort
	/// them and shifts them by its pivot.
	/// </summary>
	public override void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform child in GetChildList())
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : UIWidgetContainer
{
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;

	public override void Reposition()
	{
		List<Transform> children = GetChildList();
		int perRow = columns > 0 ? columns : Mathf.Max(1, children.Count);
		var mins = new Vector2[children.Count];
		var maxs = new Vector2[children.Count];
		var columnWidths = new float[perRow];
		var rowHeights = new float[children.Count / perRow + 1];
		for (int i = 0; i < children.Count; i++)
		{
			WidgetBounds(children[i], out mins[i], out maxs[i]);
			columnWidths[i % perRow] = Mathf.Max(columnWidths[i % perRow], maxs[i].x - mins[i].x);
			rowHeights[i / perRow] = Mathf.Max(rowHeights[i / perRow], maxs[i].y - mins[i].y);
		}
		float xOffset = 0f, yOffset = 0f;
		for (int i = 0; i < children.Count; i++)
		{
			float y = direction == Direction.Down ? -yOffset - maxs[i].y - padding.y : yOffset - mins[i].y + padding.y;
			children[i].localPosition = new Vector3(xOffset - mins[i].x + padding.x, y, children[i].localPosition.z);
			xOffset += columnWidths[i % perRow] + padding.x * 2f;
			if ((i + 1) % perRow == 0)
			{
				xOffset = 0f;
				yOffset += rowHeights[i / perRow] + padding.y * 2f;
			}
		}
	}

	private void WidgetBounds(Transform child, out Vector2 min, out Vector2 max)
	{
		min = max = Vector2.zero;
		bool first = true;
		foreach (UIWidget widget in child.GetComponentsInChildren<UIWidget>(!hideInactive))
		{
			foreach (Vector3 corner in widget.localCorners)
			{
				Vector3 point = child.InverseTransformPoint(widget.transform.TransformPoint(corner));
				point = Vector3.Scale(point, child.localScale);
				min = first ? (Vector2)point : new Vector2(Mathf.Min(min.x, point.x), Mathf.Min(min.y, point.y));
				max = first ? (Vector2)point : new Vector2(Mathf.Max(max.x, point.x), Mathf.Max(max.y, point.y));
				first = false;
			}
		}
	}
}
