/*
 * Holds colour tables set in the inspector and looks up colours by relation or metro line, falling
 * back to white when no entry matches. Each lookup takes the first matching entry, so any
 * duplicates after it are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Colours of the map and its screens: factions, relations, metro lines and resource changes.
/// </summary>
public class MapColorPalette : MonoBehaviour
{
	[Serializable]
	public class FactionColor
	{
		public Faction Faction;
		public Color Color;
	}

	[Serializable]
	public class RelationColor
	{
		public FactionRelation Relation;
		public Color Color;
	}

	[Serializable]
	public class LineColor
	{
		public string Line;
		public Color Color;
	}

	[Serializable]
	public class InterfaceColorSet
	{
		/// <summary>
		/// These defaults hold only until serialized inspector values replace them.
		/// </summary>
		public Color ResourcePositive = new Color(0.3f, 0.8f, 0.3f);
		public Color ResourceNegative = new Color(0.9f, 0.2f, 0.2f);
	}

	public List<FactionColor> FactionColors = new List<FactionColor>();
	public List<RelationColor> RelationColors = new List<RelationColor>();
	public List<RelationColor> SquadRelationColors = new List<RelationColor>();
	public List<LineColor> MetroLineColors = new List<LineColor>();
	public InterfaceColorSet InterfaceColors = new InterfaceColorSet();

	public Color GetRelationColor(FactionRelation relation)
	{
		return Pick(RelationColors, relation);
	}

	public Color GetSquadRelationColor(FactionRelation relation)
	{
		// An empty squad table falls back to the general relation table. A non-empty squad table
		// without the relation gives white, not the general colour.
		return Pick(SquadRelationColors.Count > 0 ? SquadRelationColors : RelationColors, relation);
	}

	public Color GetMetroLineColor(string line)
	{
		// Line names match ignoring case, so "Red" and "red" find the same entry.
		LineColor color = MetroLineColors.FirstOrDefault(x => string.Equals(x.Line, line, StringComparison.OrdinalIgnoreCase));
		return color != null ? color.Color : Color.white;
	}

	private static Color Pick(List<RelationColor> colors, FactionRelation relation)
	{
		RelationColor color = colors.FirstOrDefault(x => x.Relation == relation);
		return color != null ? color.Color : Color.white;
	}
}
