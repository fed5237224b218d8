/*
 * Samples a Bézier curve whose control points are the input array, using repeated linear
 * interpolation (de Casteljau's method).
 */
using UnityEngine;
using System.Collections.Generic;

public class Curver : MonoBehaviour {

    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
    {
        List<Vector3> output = new List<Vector3>();
        List<Vector3> points = new List<Vector3>();


        int pointsLength = 0;
        int curvedLength = 0;

        // smoothness is clamped to at least 1 and rounded. For example, 4 points with smoothness 2
        // give curvedLength 7, so 8 samples are taken at t = 0, 1/7 … 1.
        if (smoothness < 1.0f)
        {
            smoothness = 1.0f;
        }

        pointsLength = arrayToCurve.Length;

        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        output = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // Each sample works on a fresh copy, so the input array is never changed.
            points = new List<Vector3>(arrayToCurve);

            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    // Each pass replaces every point with a blend toward its neighbour and uses
                    // one fewer point. After all passes points[0] is the curve point at t, which
                    // equals the first input at t = 0 and the last at t = 1.
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            output.Add(points[0]);
        }

        return output.ToArray();
    }
}
