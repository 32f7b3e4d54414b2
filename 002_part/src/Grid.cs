/*
 * Maps between a 100 by 100 grid of sheared cells and screen coordinates. The shared Grid lays
 * each cell's top-left corner on an unsheared 14 by 10 lattice offset by position, then shears
 * every corner, and gridSpace derives each center from its corner with the same shear. The static
 * To/From methods reach the same points by formula and negate y, so ToScreenSpace of a whole cell
 * index equals that cell's GetScreenCenterPosition. Optional debug lines trace the cell borders.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one cell's top-left corner and center; the center is recomputed whenever the corner is
/// set, so the two stay consistent.
/// </summary>
public class gridSpace
{
    public gridSpace()
    {
    }

    public gridSpace(Vector2 p, float h, float w)
    {
        mTopLeftPos = p;

        // Half-cell offsets: half a width to the right and half a height downward, downward being
        // negative y.
        gridSpaceWidth = new Vector2(w / 2, 0);
        gridSpaceHeight = new Vector2(0, -h / 2);
        UpdateCenterPos();
    }

    public Vector2 GetTopLeftPosition()
    {
        return mTopLeftPos;
    }

    public Vector2 GetCenterPosition()
    {
        return mCenterPos;
    }

    public void SetPosition(Vector2 p)
    {
        mTopLeftPos = p;
        UpdateCenterPos();
    }

    private void UpdateCenterPos()
    {
        Vector2 adjustment = new Vector2();
        adjustment = gridSpaceWidth + gridSpaceHeight;
        // The half-diagonal is sheared like the corners, e.g. a 14 by 10 cell gives (7,-5), which
        // becomes (4.5,-5.72) and is added to the corner.
        adjustment = Grid.ShearCoordinate(adjustment);

        mCenterPos = mTopLeftPos + adjustment;
    }

    private Vector2 gridSpaceWidth;
    private Vector2 gridSpaceHeight;
    private Vector2 mTopLeftPos = new Vector2();
    private Vector2 mCenterPos = new Vector2();
}

public class Grid
{
    private static float width = 1400;
    private static float height = 1000;
    private static Vector2 position = new Vector2(-146, 192);
    private const float xShearFactor = 0.5f;
    private const float yShearFactor = -0.16f;
    private static Grid mInstance = null;
    
    public const int GRID_HEIGHT_DIVISION_FACTOR = 100;
    public const int GRID_WIDTH_DIVISION_FACTOR = 100;

    private static List<GameObject> rendererList = new List<GameObject>();

    public static int GetMaxBoundX()
    {
        return GRID_WIDTH_DIVISION_FACTOR - 1;
    }

    public static int GetMaxBoundY()
    {
        return GRID_HEIGHT_DIVISION_FACTOR - 1;
    }

    /// <summary>
    /// Lazily creates one shared grid on the first call and returns it afterwards.
    /// </summary>
    public static Grid Instance()
    {
        if (mInstance == null)
        {
            mInstance = new Grid();
        }


        return mInstance;
    }

    public Grid()
    {
        // ShearGrid reads the corners BuildGrid wrote, so this order is required; mGrid is already
        // allocated by its field initializer.
        BuildGrid();
        ShearGrid();

        if (DisplayGrid)
        {
            ShowDebugLines();
        }
    }

    private static Vector2 ShearX(Vector2 p)
    {
        Vector2 newPoint = new Vector2();
        newPoint.x = p.x + xShearFactor * p.y;
        newPoint.y = p.y;
        return newPoint;
    }

    private static Vector2 UnshearX(Vector2 p)
    {
        Vector2 newPoint = new Vector2();
        newPoint.x = p.x - xShearFactor * p.y;
        newPoint.y = p.y;
        return newPoint;
    }

    private static Vector2 ShearY(Vector2 p)
    {
        Vector2 newPoint = new Vector2();
        newPoint.x = p.x;
        newPoint.y = p.y + yShearFactor * p.x;
        return newPoint;
    }

    private static Vector2 UnshearY(Vector2 p)
    {
        Vector2 newPoint = new Vector2();
        newPoint.x = p.x;
        newPoint.y = p.y - yShearFactor * p.x;
        return newPoint;
    }

    /// <summary>
    /// X shear runs first and the Y shear uses the moved x, e.g. (14,-10) gives x = 14 + 0.5 *
    /// (-10) = 9, then y = -10 - 0.16 * 9 = -11.44.
    /// </summary>
    public static Vector2 ShearCoordinate(Vector2 p)
    {
        p = ShearX(p);
        p = ShearY(p);
        return p;
    }

    /// <summary>
    /// Reverse order is needed because the Y shear used the sheared x: (9,-11.44) gives y = -11.44
    /// + 0.16 * 9 = -10, then x = 9 + 0.5 * 10 = 14.
    /// </summary>
    public static Vector2 UnshearCoordinate(Vector2 p)
    {
        p = UnshearY(p);
        p = UnshearX(p);
        return p;
    }

    /// <summary>
    /// For displacements rather than points: no position or half-cell shift, only unshear and scale
    /// to cell units, the inverse of ScaleToScreenSpace.
    /// </summary>
    public static Vector2 ScaleFromScreenSpace(Vector2 vector)
    {
        vector.y *= -1;

        Vector2 adjustment = UnshearCoordinate(vector);
        adjustment.x *= Grid.GRID_WIDTH_DIVISION_FACTOR / width;                            // width x
        adjustment.y *= -Grid.GRID_HEIGHT_DIVISION_FACTOR / height;                         // height y

        return adjustment;
    }

    public static Vector2 FromScreenSpace(Vector2 coord)
    {
        coord.y *= -1;
        // Screen points refer to cell centers, so the sheared half-cell offset is removed before
        // unshearing; a cell's center then maps back to its whole index.
        Vector2 originShift = ShearCoordinate(new Vector2(width / GRID_WIDTH_DIVISION_FACTOR, -height / GRID_HEIGHT_DIVISION_FACTOR) * 0.5f);
        Vector2 adjustment = UnshearCoordinate(coord - originShift) - position;

        // Scaling by 100/1400 and -100/1000 turns pixel distances into cell counts, with y counted
        // positive downward.
        adjustment.x *= Grid.GRID_WIDTH_DIVISION_FACTOR / width;                 // width x
        adjustment.y *= -Grid.GRID_HEIGHT_DIVISION_FACTOR / height;              // height y

        return adjustment;
    }

    public static Vector2 ScaleToScreenSpace(Vector2 vector)
    {
        vector.x *= width / GRID_WIDTH_DIVISION_FACTOR;
        vector.y *= -height / GRID_HEIGHT_DIVISION_FACTOR;

        Vector2 adjustment = ShearCoordinate(vector);
        adjustment.y *= -1;
        return adjustment;
    }

    public static Vector2 ToScreenSpace(Vector2 coord)
    {
        Vector2 originShift = ShearCoordinate(new Vector2(width / GRID_WIDTH_DIVISION_FACTOR, -height / GRID_HEIGHT_DIVISION_FACTOR) * 0.5f);
        coord.x *= width / GRID_WIDTH_DIVISION_FACTOR;
        coord.y *= -height / GRID_HEIGHT_DIVISION_FACTOR;
        // Position is added before shearing, matching BuildGrid, whose corners already included
        // position when they were sheared.
        Vector2 adjustment = ShearCoordinate(coord + position) + originShift;
        adjustment.y *= -1;

        return adjustment;
    }


    public gridSpace GetGridSpace(int x, int y)
    {
        // Arrays are indexed row first, so y selects the row and x the column; out-of-range
        // indices throw.
        return mGrid[y][x];
    }
    public Vector2 GetGridSpaceTopLeftPosition(int x, int y)
    {
        return mGrid[y][x].GetTopLeftPosition();
    }

    public Vector2 GetScreenTopLeftPosition(int x, int y)
    {
        // Vector2 is a struct, so negating y here leaves the stored corner unchanged.
        Vector2 p = mGrid[y][x].GetTopLeftPosition();
        p.y = -p.y;
        return p;
    }

    public Vector2 GetScreenCenterPosition(int x, int y)
    {
        Vector2 p = mGrid[y][x].GetCenterPosition();
        p.y = -p.y;
        return p;
    }

    private void BuildGrid()
    {
        float w = width / GRID_WIDTH_DIVISION_FACTOR;
        float h = height / GRID_HEIGHT_DIVISION_FACTOR;

        float sx = 0;
        float sy = 0;

        // Row i moves down as sy drops by the cell height, column j moves right as sx grows, so
        // cell (j,i) starts at (14j, -10i) plus position before shearing.
        for (int i = 0; i < GRID_HEIGHT_DIVISION_FACTOR; ++i)
        {
            mGrid[i] = new gridSpace[GRID_WIDTH_DIVISION_FACTOR];

            for (int j = 0; j < GRID_WIDTH_DIVISION_FACTOR; ++j)
            {
                Vector2 pos = new Vector2(sx, sy) + position;
                gridSpace g = new gridSpace(pos, h, w);
                mGrid[i][j] = g;
                sx += w;
            }

            sx = 0;
            sy -= h;
        }
    }

    private void ShearGrid()
    {
        foreach (gridSpace[] columns in mGrid)
        {
            foreach (gridSpace column in columns)
            {
                // Same X-then-Y order as ShearCoordinate; each SetPosition also recomputes the
                // cell center.
                column.SetPosition(ShearX(column.GetTopLeftPosition()));
                column.SetPosition(ShearY(column.GetTopLeftPosition()));
            }
        }
    }

    private bool DisplayGrid = false;

    private void ShowDebugLines()
    {
        float w = width / GRID_WIDTH_DIVISION_FACTOR;
        float h = height / GRID_HEIGHT_DIVISION_FACTOR;

        // Sheared edge vectors; only top-left corners are stored, so far borders are reached by
        // adding one edge to the last row or column.
        Vector3 XDiff = new Vector3(w, 0, 0);
        Vector3 YDiff = new Vector3(0, -h, 0);

        XDiff = ShearX(XDiff);
        XDiff = ShearY(XDiff);
        YDiff = ShearX(YDiff);
        YDiff = ShearY(YDiff);

        GameObject renderer = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;

        LineRenderer lr = renderer.GetComponent<LineRenderer>();
        lr.SetVertexCount(2);
        // Right border, from the grid's top-right corner down past the last row.
        Vector3 start = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, 0).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, 0).y, -719);
        lr.SetPosition(0, start + XDiff);
        Vector3 end = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -719);
        lr.SetPosition(1, end + XDiff + YDiff);

        rendererList.Add(renderer);

        // One line per column along its left edge, extended one cell below the last row.
        for (int i = 0; i < GRID_WIDTH_DIVISION_FACTOR; ++i)
        {
            GameObject rendererVertical = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
            rendererVertical.transform.parent = renderer.transform;
            LineRenderer lrv = rendererVertical.GetComponent<LineRenderer>();
            lrv.SetVertexCount(2);
            start = new Vector3(GetGridSpaceTopLeftPosition(i, 0).x, GetGridSpaceTopLeftPosition(i, 0).y, -719);
            lrv.SetPosition(0, start);
            end = new Vector3(GetGridSpaceTopLeftPosition(i, GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(i, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -719);
            lrv.SetPosition(1, end + YDiff);
            rendererList.Add(rendererVertical);
        }

        // One line per row along its top edge, extended one cell past the last column.
        for (int i = 0; i < GRID_HEIGHT_DIVISION_FACTOR; ++i)
        {
            GameObject rendererHorizontal = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
            rendererHorizontal.transform.parent = renderer.transform;
            LineRenderer lrh = rendererHorizontal.GetComponent<LineRenderer>();
            lrh.SetVertexCount(2);
            start = new Vector3(GetGridSpaceTopLeftPosition(0, i).x, GetGridSpaceTopLeftPosition(0, i).y, -719);
            lrh.SetPosition(0, start);
            end = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, i).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, i).y, -719);
            lrh.SetPosition(1, end + XDiff);
            rendererList.Add(rendererHorizontal);
        }

        // Bottom border along the lower edge of the last row, closing the outline.
        GameObject vert = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
        vert.transform.parent = renderer.transform;
        LineRenderer vrt = vert.GetComponent<LineRenderer>();
        vrt.SetVertexCount(2);
        start = new Vector3(GetGridSpaceTopLeftPosition(0, GRID_WIDTH_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(0, GRID_WIDTH_DIVISION_FACTOR - 1).y, -719);
        vrt.SetPosition(0, start + YDiff);
        end = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -719);
        vrt.SetPosition(1, end + YDiff + XDiff);
        rendererList.Add(vert);
    }

    public static void DestroyDebugLines()
    {
        foreach (GameObject item in rendererList)
        {
            Object.Destroy(item);
        }
    }

    public void ToggleGrid()
    {
        DisplayGrid = !DisplayGrid;
        if (DisplayGrid)
        {
            ShowDebugLines();
        }
        else
        {
            DestroyDebugLines();
        }
    }

    private gridSpace[][] mGrid = new gridSpace[GRID_HEIGHT_DIVISION_FACTOR][];
}
