/*
 * Plain value type holding four float offsets, a minimum and maximum for X and for Y, copied
 * unchanged from the constructor's arguments.
 */
using UnityEngine;

public struct MovementLimitation
{

    public float minXOffset;
    public float maxXOffset;
    public float minYOffset;
    public float maxYOffset;

    public MovementLimitation(float minX, float maxX, float minY, float maxY)
    {
        minXOffset = minX;
        maxXOffset = maxX;
        minYOffset = minY;
        maxYOffset = maxY;
    }

}
