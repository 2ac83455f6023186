// A small working replacement for the 2D navigation package's NavMesh2D. The walkable area is the
// map rectangle that LittleEmojiBehaviour.StartMove draws its targets from; no obstacles are known,
// since the scene is not written.
using System.Collections.Generic;
using UnityEngine;

public static class NavMesh2D
{
    /// <summary>The straight line to the end as a one-point path, or no path to an end off the map.</summary>
    public static List<Vector2> GetSmoothedPath(Vector2 start, Vector2 end)
    {
        bool walkable = end.x >= -7 && end.x <= 39 && end.y >= -1 && end.y <= 27;
        return walkable ? new List<Vector2> { end } : new List<Vector2>();
    }
}
