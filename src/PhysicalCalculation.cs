using UnityEngine;

/// <summary>
/// Arena geometry on the ground (XZ) plane for the enemy AI and the tutorial. Heights are ignored:
/// distances are horizontal and returned points lie at y = 0, except LocationNear, which returns a
/// transform's own position. Angles are in degrees, counter-clockwise from +x as seen from above
/// (0 is +x, 90 is +z); DirectionAngle gives 0 to 360, signed angles -180 to 180.
/// </summary>
public static class PhysicalCalculation
{
    static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    static float Wrap360(float angle)
    {
        angle %= 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    static float Wrap180(float angle)
    {
        angle = Wrap360(angle);
        return angle > 180f ? angle - 360f : angle;
    }

    public static float Distance(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x, dz = b.z - a.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    public static float Distance(Transform a, Transform b)
    {
        return Distance(a.position, b.position);
    }

    /// <summary>
    /// Direction from one point to another: 0 toward +x, 90 toward +z.
    /// </summary>
    public static float DirectionAngle(Vector3 from, Vector3 to)
    {
        return Wrap360(Mathf.Atan2(to.z - from.z, to.x - from.x) * Mathf.Rad2Deg);
    }

    public static float DirectionAngle(Transform from, Transform to)
    {
        return DirectionAngle(from.position, to.position);
    }

    /// <summary>
    /// Angle at b from the direction toward a to the direction toward c, counter-clockwise
    /// positive: a at +x and c at +z of b give 90.
    /// </summary>
    public static float ThreePointAngle(Transform a, Transform b, Transform c)
    {
        return Wrap180(DirectionAngle(b.position, c.position) - DirectionAngle(b.position, a.position));
    }

    /// <summary>
    /// A transform's yaw (euler y, clockwise from +z) as a direction angle: yaw 0 faces +z, 90.
    /// </summary>
    public static float TransformEuler2Angle(float eulerY)
    {
        return Wrap360(90f - eulerY);
    }

    /// <summary>
    /// A ground vector of this length along a direction angle.
    /// </summary>
    public static Vector3 SpeedAssign(float length, float angle)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(rad), 0f, Mathf.Sin(rad)) * length;
    }

    /// <summary>
    /// A random value from start to end (the two halves of an "a~b" cell). scale weights the draw:
    /// 0.5 is even, above it leans toward end, below toward start; 0 gives start and 1 gives end.
    /// </summary>
    public static float ScaleAssignation(float start, float end, float scale)
    {
        if (scale <= 0f)
            return start;
        if (scale >= 1f)
            return end;
        return start + (end - start) * Mathf.Pow(Random.value, (1f - scale) / scale);
    }

    /// <summary>
    /// The point of the circle nearest to the transform (dir 1) or farthest from it (dir -1).
    /// </summary>
    public static Vector3 Cricle2PointFindOutPoint(Transform point, Cricle cricle, int dir = 1)
    {
        Vector3 centre = cricle.Point;
        Vector3 away = Flat(point.position) - centre;
        if (away.sqrMagnitude < 1e-8f)
            away = Vector3.right;
        return centre + away.normalized * cricle.radius * (dir < 0 ? -1f : 1f);
    }

    /// <summary>
    /// Whether the edges of the two circles cross.
    /// </summary>
    public static bool TwoCricleTFCross(Cricle a, Cricle b)
    {
        float d = Distance(a.Point, b.Point);
        return d > 0f && d <= a.radius + b.radius && d >= Mathf.Abs(a.radius - b.radius);
    }

    /// <summary>
    /// The crossing point of the two circles nearer to the transform; when the edges don't cross,
    /// the point of a nearest to the transform.
    /// </summary>
    public static Vector3 TwoCricleCross(Cricle a, Cricle b, Transform near)
    {
        if (!TwoCricleTFCross(a, b))
            return Cricle2PointFindOutPoint(near, a);
        Vector3 ca = a.Point, cb = b.Point;
        float d = Distance(ca, cb);
        float along = (a.radius * a.radius - b.radius * b.radius + d * d) / (2f * d);
        float half = Mathf.Sqrt(Mathf.Max(0f, a.radius * a.radius - along * along));
        Vector3 u = (cb - ca) / d;
        Vector3 side = new Vector3(-u.z, 0f, u.x) * half;
        Vector3 p1 = ca + u * along + side, p2 = ca + u * along - side;
        return Distance(p1, near.position) <= Distance(p2, near.position) ? p1 : p2;
    }

    /// <summary>
    /// Whether circle a holds all of circle b.
    /// </summary>
    public static bool CricleATFContainCricleB(Cricle a, Cricle b)
    {
        return Distance(a.Point, b.Point) + b.radius <= a.radius;
    }

    /// <summary>
    /// Of the two points where a line from the transform touches the circle, the one on the side
    /// of goal: the way around the circle toward goal. Inside the circle, its nearest edge point.
    /// </summary>
    public static Vector3 Point2CricleTangent(Transform point, Cricle cricle, Vector3 goal)
    {
        Vector3 centre = cricle.Point, p = Flat(point.position);
        float d = Distance(p, centre);
        if (d <= cricle.radius)
            return Cricle2PointFindOutPoint(point, cricle);
        float toPoint = DirectionAngle(centre, p);
        float spread = Mathf.Acos(cricle.radius / d) * Mathf.Rad2Deg;
        Vector3 t1 = centre + SpeedAssign(cricle.radius, toPoint + spread);
        Vector3 t2 = centre + SpeedAssign(cricle.radius, toPoint - spread);
        return Distance(t1, goal) <= Distance(t2, goal) ? t1 : t2;
    }

    /// <summary>
    /// Where the line from the transform toward goal leaves the circle; goal itself when the line
    /// misses the circle.
    /// </summary>
    public static Vector3 Point2CricleSecant(Transform point, Cricle cricle, Vector3 goal)
    {
        Vector3 p = Flat(point.position), g = Flat(goal);
        Vector3 dir = g - p;
        float length = dir.magnitude;
        if (length < 1e-6f)
            return g;
        dir /= length;
        Vector3 f = p - cricle.Point;
        float b = Vector3.Dot(f, dir);
        float disc = b * b - (f.sqrMagnitude - cricle.radius * cricle.radius);
        if (disc < 0f)
            return g;
        float t = -b + Mathf.Sqrt(disc);
        return t < 0f ? g : p + dir * t;
    }

    /// <summary>
    /// Distance of point from the segment lineStart to lineEnd.
    /// </summary>
    public static float Point2LineDistance(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 a = Flat(lineStart), ab = Flat(lineEnd) - a, p = Flat(point);
        float lengthSq = ab.sqrMagnitude;
        if (lengthSq < 1e-8f)
            return Distance(a, p);
        return Distance(a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSq), p);
    }

    /// <summary>
    /// Keeps point inside the bound: a point beyond it is moved back to where the way from the
    /// transform to it crosses the edge (to the edge toward it when the transform is outside too).
    /// </summary>
    public static Vector3 OutBoundaryCorrect(Cricle bound, Transform from, Vector3 point)
    {
        if (Distance(bound.Point, point) <= bound.radius)
            return point;
        if (Distance(bound.Point, from.position) > bound.radius)
            return bound.Point + (Flat(point) - bound.Point).normalized * bound.radius;
        return Point2CricleSecant(from, bound, point);
    }

    /// <summary>
    /// The position of b or c, whichever is nearer to a (b on a tie).
    /// </summary>
    public static Vector3 LocationNear(Transform a, Transform b, Transform c)
    {
        return Distance(a, b) <= Distance(a, c) ? b.position : c.position;
    }
}
