/*
 * Caches the main orthographic camera's visible size in world units, plus a width ratio against
 * 19.2. Every getter returns 0 until Initialize has run.
 */
using UnityEngine;

public class MainCamera
{
    public static void Initialize()
    {
        halfHeight = Camera.main.orthographicSize;
        height = halfHeight * 2;
        halfWidth = Camera.main.aspect * halfHeight;
        width = halfWidth * 2;
        // For example, orthographic size 5.4 at 16:9 gives halfWidth 9.6 and width 19.2, so the
        // scale is 1.
        widthScale = width / 19.2f;
    }

    public static float GetHalfWidth()
    {
        return halfWidth;
    }

    public static float GetHalfHeight()
    {
        return halfHeight;
    }

    public static float GetWidth()
    {
        return width;
    }

    public static float GetHeight()
    {
        return height;
    }

    public static float GetWidthScale()
    {
        return widthScale;
    }

    private static float halfWidth;
    private static float halfHeight;
    private static float width;
    private static float height;
    private static float widthScale;
}
