/*
 * Base for string-keyed data stores; subclasses give a path template filled with MenuLoader's
 * campaign index, and load their data in Initialize during construction.
 */
using System.Xml.Serialization;

public abstract class EntityDataBase<T>
{
	protected abstract string FormatPath { get; }

	protected string Path => string.Format(FormatPath, MenuLoader.CampaignIndex);

	public abstract T this[string key] { get; }

	protected EntityDataBase(int campaignIndex)
	{
		campaignIndex = MenuLoader.CampaignIndex;
		Initialize(campaignIndex);
	}

	protected abstract void Initialize(int campaignIndex);
}
