using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Abilities as XmlSerializer writes a List&lt;AbilityData&gt;. Each lookup reads a fresh copy:
/// an AbilityInfo fills the pickers of its own copy with its units and parameters.
/// </summary>
public class AbilityDataBase : EntityDataBase<AbilityData>
{
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(AbilityData), new[] { typeof(MovementAbilityData) });

    private Dictionary<string, string> _sources;

    public AbilityDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Abilities;

    public override AbilityData this[string key]
    {
        get
        {
            string source;
            if (key == null || !_sources.TryGetValue(key, out source))
            {
                return null;
            }
            using (var reader = new StringReader(source))
            {
                return (AbilityData)Serializer.Deserialize(reader);
            }
        }
    }

    protected override void Initialize(int campaignIndex)
    {
        TextAsset asset = Resources.Load(Path) as TextAsset;
        _sources = XDocument.Parse(asset.text).Root.Elements()
            .ToDictionary(x => (string)x.Element("SystemName"), x => x.ToString());
    }
}
