using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What a station buys: a building or a technology.
/// </summary>
public abstract class Purchasable
{
    public string SysName;
    public string LocalKey;
    public ResourcesContainer ResourceReq;
    /// <summary>
    /// Buildings that the station must have; an upgrade names the building it upgrades first.
    /// </summary>
    public List<string> ConstructionReq;

    public bool CheckResourceReq(Player player)
    {
        return player.Resources.Money >= ResourceReq.Money && player.Resources.Food >= ResourceReq.Food;
    }

    public virtual bool CheckConstrunctionReq(Station station, bool useOnlyActiveBuildings)
    {
        return ConstructionReq.All(x => station.Buildings.Any(y => y.Original.SysName == x && (!useOnlyActiveBuildings || y.IsActive)));
    }

    public virtual bool AvailableForPurchase(Station station)
    {
        return CheckConstrunctionReq(station, true);
    }

    public virtual bool IsVisible(Station station)
    {
        return CheckConstrunctionReq(station, false);
    }
}
