// Replacement for the A* pathfinding library's Seeker and Path (no registry serves it): own code,
// written from EnemyAI's calls. A* over the one-unit grid cells whose centres lie at half-integers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public bool error;
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public class Seeker : Component
    {
        /// <summary>The layers whose non-trigger colliders block a cell, as the library's graph would set them.</summary>
        public LayerMask obstacles;
        private const int SearchMargin = 10;

        /// <summary>Paths are computed at once, so the seeker is never busy.</summary>
        public bool IsDone() => true;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var blockers = Physics2D.Colliders.Where(c => !c.isTrigger && obstacles.Contains(c.gameObject.layer)).ToList();
            bool Blocked((int x, int y) cell) =>
                blockers.Any(c => c.Overlaps(new Vector2(cell.x, cell.y), new Vector2(cell.x + 1, cell.y + 1)));
            (int x, int y) Cell(Vector3 p) => ((int) Math.Floor(p.x), (int) Math.Floor(p.y));
            Vector3 Centre((int x, int y) cell) => new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0);

            var path = new Path();
            var from = Cell(start);
            var goal = Cell(end);
            if (Blocked(from))
            {
                path.error = true;
                callback(path);
                return path;
            }

            int minX = Math.Min(from.x, goal.x) - SearchMargin, maxX = Math.Max(from.x, goal.x) + SearchMargin;
            int minY = Math.Min(from.y, goal.y) - SearchMargin, maxY = Math.Max(from.y, goal.y) + SearchMargin;
            var cameFrom = new Dictionary<(int, int), (int, int)> {[from] = from};
            var cost = new Dictionary<(int, int), int> {[from] = 0};
            var open = new PriorityQueue<(int x, int y), int>();
            open.Enqueue(from, 0);
            var closest = from;
            while (open.TryDequeue(out var cell, out _) && cell != goal)
            {
                if (Vector2.Distance(Centre(cell), end) < Vector2.Distance(Centre(closest), end))
                {
                    closest = cell;
                }
                foreach (var next in new[] {(cell.x + 1, cell.y), (cell.x - 1, cell.y), (cell.x, cell.y + 1), (cell.x, cell.y - 1)})
                {
                    int nextCost = cost[cell] + 1;
                    if (next.Item1 < minX || next.Item1 > maxX || next.Item2 < minY || next.Item2 > maxY
                        || cost.TryGetValue(next, out var known) && known <= nextCost || Blocked(next))
                    {
                        continue;
                    }
                    cost[next] = nextCost;
                    cameFrom[next] = cell;
                    open.Enqueue(next, cost[next] + Math.Abs(goal.x - next.Item1) + Math.Abs(goal.y - next.Item2));
                }
            }

            bool reached = cameFrom.ContainsKey(goal);
            var last = reached ? goal : closest;
            // The start cell's centre is left out, so that a repath never walks back.
            for (var cell = last; cell != from; cell = cameFrom[cell])
            {
                path.vectorPath.Insert(0, Centre(cell));
            }
            path.vectorPath.Insert(0, start);
            if (reached || last == from)
            {
                path.vectorPath.Add(reached ? end : Centre(from));
            }
            callback(path);
            return path;
        }
    }
}
