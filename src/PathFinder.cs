/*
 * Finds the path with the fewest connections between two map points by a breadth-first search. It
 * then rebuilds the path by walking the stored incoming connections back from the goal.
 */
using System.Collections.Generic;
using System.Linq;

public class PathFinder
{
    public List<Connection> FindWay(MapPoint from, MapPoint to, Squad squad = null, bool checkBlocks = true)
    {
        bool forPlayer = squad == null || squad.Player.IsHuman;
        var cameFrom = new Dictionary<MapPoint, Connection> { { from, null } };
        var queue = new Queue<MapPoint>();
        queue.Enqueue(from);
        while (queue.Count > 0 && !cameFrom.ContainsKey(to))
        {
            var point = queue.Dequeue();
            foreach (var connection in point.Connections)
            {
                var next = connection.End;
                // Non-human squads may not use player-only connections. The player, or a call with
                // no squad, avoids movement-blocked stations unless checkBlocks is false.
                if (cameFrom.ContainsKey(next)
                    || (!forPlayer && connection.ConnectionType == ConnectionType.OnlyPlayer)
                    || (forPlayer && checkBlocks && MapCore.StationBlockManager.BlockCheck(next.SysName, StationBlockData.BlockType.MovementBlock)))
                {
                    continue;
                }
                cameFrom.Add(next, connection);
                queue.Enqueue(next);
            }
        }

        var path = new List<Connection>();
        if (!cameFrom.ContainsKey(to))
        {
            // An empty list means there is no route; it is also returned when from equals to.
            return path;
        }
        for (var step = cameFrom[to]; step != null; step = cameFrom[step.Start])
        {
            path.Insert(0, step);
        }
        return path;
    }
}
