/*
 * Picks a squad's next map target from its behaviour definition. Attack takes the first parsed
 * point, Patrol cycles through the parsed points, and Hunt takes the human player's nearest
 * reachable visible squad or station by path length. Only the patrol position carries over between
 * calls, and Save and Load keep it.
 */
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;

public class SquadAILogic
{
    private Squad _squad;
    private int _patrolIndex;

    public SquadAILogic(Squad squad)
    {
        _squad = squad;
    }

    public MapPoint GetTarget()
    {
        var definition = _squad.SquadBehaviour;
        List<MapPoint> targets = string.IsNullOrEmpty(definition.Target)
            ? new List<MapPoint>()
            : GlobalParser.ParseMapPoints(definition.Target);

        switch (definition.Behaviour)
        {
            case SquadBehaviour.Attack:
                return targets.FirstOrDefault();
            case SquadBehaviour.Patrol:
                if (targets.Count == 0)
                {
                    return null;
                }
                // The index advances only when the squad stands on its current patrol point.
                // Example: with points A, B, C, index 0 and the squad at A, the index becomes 1
                // and B is returned; after C the index wraps to A.
                if (targets[_patrolIndex % targets.Count] == _squad.CurrentPoint)
                {
                    _patrolIndex = (_patrolIndex + 1) % targets.Count;
                }
                return targets[_patrolIndex % targets.Count];
            case SquadBehaviour.Hunt:
                var human = MapCore.Map.HumanPlayer;
                // Each candidate's path is found twice, once to order by length and once to
                // filter. A point with no path has count 0 and would sort first, so the filter
                // skips it; with no reachable point the result is null.
                return human.Squads.Where(x => x.IsVisible).Select(x => x.CurrentPoint)
                    .Concat(human.Stations.Select(x => x.Position))
                    .OrderBy(x => MapCore.Map.PathFinder.FindWay(_squad.CurrentPoint, x, _squad).Count)
                    .FirstOrDefault(x => MapCore.Map.PathFinder.FindWay(_squad.CurrentPoint, x, _squad).Count > 0);
        }
        return null;
    }

    public SquadLogicSaveData Save()
    {
        return new SquadLogicSaveData { PatrolIndex = _patrolIndex };
    }

    public void Load(SquadLogicSaveData data)
    {
        _patrolIndex = data.PatrolIndex;
    }
}
