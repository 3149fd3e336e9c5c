using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// <para>World is represented as a 2D array of cells with possibility of stacking widths</para>
/// <para>|X|X|X|X|</para>
/// <para>|X|X|X|X|</para>
/// <para>|X|X|1|X|</para>
/// <para>|X|2|1|X|</para>
/// <para>|X|X|X|X|</para>
/// <para>|X|X|X|X|</para>
/// <para>(X - empty space, 1 - element with width 1, 2 - element with width 2)</para>
/// <para>If plane container size is 16x16(width:16cells, height:16cells) then</para>
/// <para>world is divided into 256 (16*16) cells.</para>
/// <para>Each element(or block) can occupy one or more cell(in example from above width 2).</para>
/// </summary>
static public class NavigationGrid
{
    /// <summary>
    /// Occupancy per cell, indexed [x, y]; true means a piece covers the cell.
    /// </summary>
    static private bool[,] m_grid;
    static public Grid2 m_grid_size;
    static public Vector3[,] m_grid_locators;
    static public Renderer[,] m_debug_locator_renderers;
    static public Vector3[] m_gridBounds = new Vector3[4] { Vector3.one, Vector3.one, Vector3.one, Vector3.one };
    /// <summary>
    /// Shared with GetDFSStep, which clears it on every step, so a search and a path step cannot
    /// run interleaved.
    /// </summary>
    static private Queue<Grid2> m_bfs_nodes = new Queue<Grid2>();
    //maximal number of steps in a path
    static private int m_path_iteration_limit = 15;
    //planes are parallel to the cells and orthogonal(same normal) to the x-z plane in this case, so 1d
    static public float m_plane_wall_z;
    static public float m_plane_ground_y;
    /// <summary>
    /// Scratch map shared by the searches: -1 marks an anchor where a block of the current size
    /// would overlap something or leave the grid, 0 a free anchor, and 1 a visited cell in the
    /// nearest-free search.
    /// Path search later overwrites it with distances, so every caller refills it before reading
    /// it.
    /// </summary>
    static private short[,] m_bfs_map;

    /// <summary>
    /// Initializes the grid from XML.
    /// </summary>
    static public void FromXML(XElement xml)
    {
        XElement el;
        el = XMLHelper.GetElement("grid/sizex", xml);
        m_grid_size.x = int.Parse(el.Value);
        el = XMLHelper.GetElement("grid/sizey", xml);
        m_grid_size.y = int.Parse(el.Value);
        el = XMLHelper.GetElement("planes/ground", xml);
        m_plane_ground_y = float.Parse(el.Value, CultureInfo.InvariantCulture);
        el = XMLHelper.GetElement("planes/wall", xml);
        m_plane_wall_z = float.Parse(el.Value, CultureInfo.InvariantCulture);

        // The four corner locators must exist in the loaded scene; GameObject.Find returns null
        // otherwise and the next line throws.
        Vector3 FL_Corner = GameObject.Find("locator_Back_L").transform.position;
        Vector3 FR_Corner = GameObject.Find("locator_Back_R").transform.position;
        Vector3 NL_Corner = GameObject.Find("locator_Front_L").transform.position;
        Vector3 NR_Corner = GameObject.Find("locator_Front_R").transform.position;

        m_gridBounds[(int)BOUNDS.TOP_LEFT] = FL_Corner;
        m_gridBounds[(int)BOUNDS.TOP_RIGHT] = FR_Corner;
        m_gridBounds[(int)BOUNDS.BOTTOM_LEFT] = NL_Corner;
        m_gridBounds[(int)BOUNDS.BOTTOM_RIGHT] = NR_Corner;

        InitializeGrid(m_grid_size, FL_Corner, FR_Corner, NL_Corner, NR_Corner, m_plane_ground_y, m_plane_wall_z);
    }

    /// <summary>
    /// Initializes the grid.
    /// </summary>
    /// <param name="size">Size of grid</param>
    /// <param name="far_left">Far left corner.</param>
    /// <param name="far_right">Far right corner.</param>
    /// <param name="near_left">Near left corner.</param>
    /// <param name="near_right">Near right corner.</param>
    /// <param name="ground_plane">Ground plane height(y-coordinate)</param>
    /// <param name="wall_plane">Wall plane depth(z-coordinate)</param>
    static public void InitializeGrid(Grid2 size, Vector3 far_left, Vector3 far_right, Vector3 near_left, Vector3 near_right, float ground_plane, float wall_plane)
    {
        m_grid_size.x = size.x;
        m_grid_size.y = size.y;
        m_plane_ground_y = ground_plane;
        m_plane_wall_z = wall_plane;

        // Every per-cell array is sized from the same size, so [x, y] indexes all of them alike.
        m_grid = new bool[size.x, size.y];
        m_grid_locators = new Vector3[size.x, size.y];
        m_bfs_map = new short[size.x, size.y];

        GameObject locators_container = new GameObject("Locators");
        m_debug_locator_renderers = new Renderer[size.x, size.y];

        Vector3 far_diag = far_right - far_left;
        Vector3 near_diag = near_right - near_left;
        // Divides by size minus one so that the first and last rows land exactly on the corners.
        // With a y size of 16 the step is 1/15. A size of 1 divides by zero.
        float step_v = 1.0f / ((float)m_grid_size.y - 1);
        float step_h = 1.0f / ((float)m_grid_size.x - 1);

        m_grid_locators = new Vector3[m_grid_size.x, m_grid_size.y];

        for (int i = 0; i < m_grid_size.x; ++i)
        {
            Vector3 far_diag_curr = far_left + far_diag * step_h * i;
            Vector3 near_diag_curr = near_left + near_diag * step_h * i;

            for (int j = 0; j < m_grid_size.y; ++j)
            {
                // Row j blends from the far edge (j = 0) toward the near edge (j = size.y - 1).
                // The corners need not form a rectangle, so each column is interpolated
                // separately.
                m_grid_locators[i, j] = far_diag_curr - (far_diag_curr - near_diag_curr) * j * step_v;

                if (GameManager.DEBUG_ENABLED)
                {
                    GameObject locator = GameObject.Instantiate(ResourceManager.GetResource("Debug/Locator")) as GameObject;
                    locator.transform.position = m_grid_locators[i, j];
                    locator.transform.parent = locators_container.transform;

                    // Renderers are only stored when debugging is on; otherwise the array stays
                    // full of nulls and DebugDrawGridState would throw.
                    Renderer renderer = locator.renderer;
                    renderer.enabled = false;
                    m_debug_locator_renderers[i, j] = renderer;
                }
            }
        }
    }

    static public void RemoveLocators()
    {
        GameObject.Destroy(GameObject.Find("Locators"));
    }

    /// <summary>
    /// Determines if rows are clear
    /// </summary>
    /// <param name="rows">Rows.</param>
    static public bool AreRowsClear(int rows)
    {
        // Clamps the count so that asking for more rows than exist checks the whole grid.
        if (rows > m_grid_size.y)
            rows = m_grid_size.y;

        Grid2 cell = new Grid2(0, 0);
        Grid2 cell_size = new Grid2(1, 1);
        for (int j = 0; j < rows; ++j)
        {
            cell.y = j;
            for (int i = 0; i < m_grid_size.x; ++i)
            {
                cell.x = i;
                if (!IsGridEmpty(cell, cell_size))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gets the locator position
    /// </summary>
    /// <returns>The locator position as Vector3.</returns>
    /// <param name="pos">Position in grid.</param>
    /// <param name="size">Size of plane on grid.</param>
    static public Vector3 GetLocator(Grid2 pos, Grid2 size)
    {
        // Multi-cell blocks are placed at the mean of the locators they cover. Cells past the grid
        // edge are skipped, so a block hanging over the edge is centred on its visible part only.
        if (size.x > 1 || size.y > 1)
        {
            Vector3 loc = Vector3.zero;
            int count = 0;
            for (int i = 0; i < size.x && i + pos.x < m_grid_size.x; ++i)
                for (int j = 0; j < size.y && j + pos.y < m_grid_size.y; ++j)
                {
                    loc += m_grid_locators[pos.x + i, pos.y + j];
                    count++;
                }
            return loc / count;
        }
        else return m_grid_locators[pos.x, pos.y];
    }

    /// <summary>
    /// Determines if is grid empty the specified pos size.
    /// </summary>
    /// <returns><c>true</c> if is grid empty the specified pos size; otherwise, <c>false</c>.</returns>
    /// <param name="pos">Position in grid.</param>
    /// <param name="size">Size of plane on grid.</param>
    static public bool IsGridEmpty(Grid2 pos, Grid2 size)
    {
        // For blocks, pos is the anchor (lowest x and y). The whole dilated map is rebuilt on
        // every call, which costs O(width * height * block area).
        if (size.x > 1 || size.y > 1)
        {
            // The anchor counts as free when the map is not -1. Each occupied cell marks the
            // anchors whose footprint would include it.
            DiluteBFSMap(size);
            if (m_bfs_map[pos.x, pos.y] >= 0)
                return true;
            else
                return false;
        }
        else
            return !m_grid[pos.x, pos.y];
    }

    static private bool IsGridEmptyFast(Grid2 pos, Grid2 size)
    {
        if (size.x > 1 || size.y > 1)
        {
            // Relies on a map that is already dilated. In the nearest-free search, 1 means
            // visited, so only 0 counts as a free anchor that has not been tried.
            if (m_bfs_map[pos.x, pos.y] == 0)
                return true;
        }
        else if (!m_grid[pos.x, pos.y])
            return true;
        return false;
    }

    static public bool IsGridEmptyExclusive(Grid2 pos, Grid2 size, Grid2 my_position)
    {
        if (size.x > 1 || size.y > 1)
        {
            // Lifts the caller's own footprint out of the grid before testing, so the block does
            // not collide with itself, then puts it back. The order matters: the footprint has to
            // be restored before returning.
            FreeGrid(my_position, size);
            DiluteBFSMap(size);
            OccupyGrid(my_position, size);
            if (m_bfs_map[pos.x, pos.y] >= 0)
                return true;
            else
                return false;
        }
        else
            return !m_grid[pos.x, pos.y];
    }
    /// <summary>
    /// Occupies the grid at given position and of given size.
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="size">Size.</param>
    static public void OccupyGrid(Grid2 pos, Grid2 size)
    {
        // When a size is 0, the loop below marks nothing, so this line guarantees the anchor cell
        // is always covered.
        m_grid[pos.x, pos.y] = true; //regardless of size, block must cover at least one cell
        if (size.x == 0 && size.y == 0)
            return;

        for (int i = 0; i < size.x && i + pos.x < m_grid_size.x; ++i)
            for (int j = 0; j < size.y && j + pos.y < m_grid_size.y; ++j)
            {
                m_grid[pos.x + i, pos.y + j] = true;
            }
    }
    /// <summary>
    /// Frees the grid at given position and of given size.
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="size">Size.</param>
    static public void FreeGrid(Grid2 pos, Grid2 size)
    {
        // Mirrors OccupyGrid. Freeing also clears cells that other overlapping blocks may still
        // hold.
        m_grid[pos.x, pos.y] = false; //regardless of size, block must cover at least one cell
        if (size.x == 0 && size.y == 0)
            return;

        for (int i = 0; i < size.x && i + pos.x < m_grid_size.x; ++i)
            for (int j = 0; j < size.y && j + pos.y < m_grid_size.y; ++j)
            {
                m_grid[pos.x + i, pos.y + j] = false;
            }
    }

    /// <summary>
    /// Gets the nearest free location on grid using BFS.
    /// </summary>
    /// <returns>True if found position, false otherwise.</returns>
    /// <param name="pos">Position on grid(center).</param>
    /// <param name="size">Size of container.</param>
    static public bool GetNearestFree(ref Grid2 pos, Grid2 size)
    {
        // IsGridEmpty dilates the map for the block size, and IsGridEmptyFast below depends on
        // that.
        if (IsGridEmpty(pos, size))
            return true;
        // A single cell is tested on the grid alone, so the map still holds the marks of earlier
        // searches and paths; it is cleared for the visited marks below.
        if (size.x <= 1 && size.y <= 1)
            ClearBFSMap();
        m_bfs_nodes = new Queue<Grid2>();
        m_bfs_nodes.Enqueue(pos);
        while (m_bfs_nodes.Count > 0)
        {
            Grid2 curr_point = m_bfs_nodes.Dequeue();
            if (IsGridEmptyFast(curr_point, size))
            {
                pos = curr_point;
                return true;
            }

            // Visited cells are marked 1 in the shared map and are not reset afterwards. A cell
            // can be queued twice before it is marked, which is harmless but repeats work.
            m_bfs_map[curr_point.x, curr_point.y] = 1;
            if (curr_point.x > 0 && m_bfs_map[curr_point.x - 1, curr_point.y] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x - 1, curr_point.y));
            if (curr_point.x < m_grid_size.x - 1 && m_bfs_map[curr_point.x + 1, curr_point.y] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x + 1, curr_point.y));
            if (curr_point.y > 0 && m_bfs_map[curr_point.x, curr_point.y - 1] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x, curr_point.y - 1));
            if (curr_point.y < m_grid_size.y - 1 && m_bfs_map[curr_point.x, curr_point.y + 1] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x, curr_point.y + 1));
        }
        return false;
    }

    /// <summary>
    /// Gets the nearest free location on grid using BFS.
    /// </summary>
    /// <returns>True if found position, false otherwise.</returns>
    /// <param name="pos">Position on grid(center).</param>
    /// <param name="size">Size of container.</param>
    static public bool GetNearestFreeDirection(RelativeDirection direction, ref Grid2 pos, Grid2 size)
    {
        if (IsGridEmpty(pos, size))
            return true;
        // A single cell is tested on the grid alone, so the map still holds the marks of earlier
        // searches and paths; it is cleared for the visited marks below.
        if (size.x <= 1 && size.y <= 1)
            ClearBFSMap();
        m_bfs_nodes = new Queue<Grid2>();
        m_bfs_nodes.Enqueue(pos);
        while (m_bfs_nodes.Count > 0)
        {
            Grid2 curr_point = m_bfs_nodes.Dequeue();
            if (IsGridEmptyFast(curr_point, size))
            {
                pos = curr_point;
                return true;
            }

            m_bfs_map[curr_point.x, curr_point.y] = 1;
            // The named direction is never expanded. For example, LEFT never steps to x - 1.
            if (curr_point.x > 0 && direction != RelativeDirection.LEFT && m_bfs_map[curr_point.x - 1, curr_point.y] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x - 1, curr_point.y));
            if (curr_point.x < m_grid_size.x - 1 && direction != RelativeDirection.RIGHT && m_bfs_map[curr_point.x + 1, curr_point.y] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x + 1, curr_point.y));
            if (curr_point.y > 0 && direction != RelativeDirection.FORWARD && m_bfs_map[curr_point.x, curr_point.y - 1] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x, curr_point.y - 1));
            if (curr_point.y < m_grid_size.y - 1 && direction != RelativeDirection.BACKWARD && m_bfs_map[curr_point.x, curr_point.y + 1] != 1)
                m_bfs_nodes.Enqueue(new Grid2(curr_point.x, curr_point.y + 1));
        }
        return false;
    }

    static public bool GetNextFree(RelativeDirection direction, ref Grid2 pos, Grid2 size)
    {
        if (IsGridEmpty(pos, size))
            return true;

        // Note that LEFT moves to +x and RIGHT moves to -x, while FORWARD moves to +y.
        if (direction == RelativeDirection.FORWARD && pos.y < m_grid_size.y - 1)
        {
            pos.y++;
            // Recursion depth is at most the grid width or height.
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.BACKWARD && pos.y > 0)
        {
            pos.y--;
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.LEFT && pos.x < m_grid_size.x - 1)
        {
            pos.x++;
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.RIGHT && pos.x > 0)
        {
            pos.x--;
            return GetNextFreeStep(direction, ref pos, size);
        }

        return false;
    }

    static private bool GetNextFreeStep(RelativeDirection direction, ref Grid2 pos, Grid2 size)
    {
        // Uses the map dilated by the IsGridEmpty call in GetNextFree.
        if (IsGridEmptyFast(pos, size))
            return true;

        if (direction == RelativeDirection.FORWARD && pos.y < m_grid_size.y - 1)
        {
            pos.y++;
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.BACKWARD && pos.y > 0)
        {
            pos.y--;
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.LEFT && pos.x < m_grid_size.x - 1)
        {
            pos.x++;
            return GetNextFreeStep(direction, ref pos, size);
        }
        if (direction == RelativeDirection.RIGHT && pos.x > 0)
        {
            pos.x--;
            return GetNextFreeStep(direction, ref pos, size);
        }
        return false;
    }

    static public bool GetPathNaive(Grid2 start, Grid2 end, out Queue<Grid2> path, Grid2 size)
    {
        path = new Queue<Grid2>();
        Grid2 curr_pos = start;
        // Moves diagonally until one axis matches, then straight along the other. From (0,0) to
        // (3,1) it visits (1,1), (2,1), (3,1). Occupancy is not checked, only bounds, and the end
        // cell is enqueued a second time at the finish.
        while ((curr_pos.x != end.x || curr_pos.y != end.y))
        {
            if (curr_pos.x < end.x)
                curr_pos.x++;
            if (curr_pos.x > end.x)
                curr_pos.x--;
            if (curr_pos.y < end.y)
                curr_pos.y++;
            if (curr_pos.y > end.y)
                curr_pos.y--;
            if (!IsValid(curr_pos, size))
                return false;
            path.Enqueue(curr_pos);
        }
        path.Enqueue(end);
        return true;
    }

    static public bool GetPath(Grid2 start, Grid2 end, out Queue<Grid2> path, Grid2 size)
    {
        path = new Queue<Grid2>();
        // Only the end anchor cell is tested, not the block's full footprint at the end.
        if (m_grid[end.x, end.y])
            return false;
        // Frees the mover's own cells while dilating so that its current position is not treated
        // as blocked.
        FreeGrid(start, size);
        //init path
        DiluteBFSMap(size);
        OccupyGrid(start, size);
        // After this, each free anchor holds its Chebyshev distance to end, and blocked anchors
        // hold Int16.MaxValue. For example, with end at (5,5), the cell (2,4) gets max(3,1) = 3.
        AnnotateBFSMap(end);

        Grid2 current_step = start;

        // Paths stop after m_path_iteration_limit steps even if end has not been reached. The walk
        // ends early when no neighbour is lower or equal.
        for (int i = 0; GetDFSStep(ref current_step, size) && i < m_path_iteration_limit; ++i)
        {
            path.Enqueue(current_step);
        }
        //remove start as a part of path
        if (path.Count > 0)
        {
            Grid2 first = path.Peek();
            if (first.x == start.x && first.y == start.y)
                path.Dequeue();
        }
        if (path.Count > 0)
            return true;
        else
            return false;
    }
    /// <summary>
    /// Moves step to a random neighbour with a lower distance, or failing that an equal one. Only
    /// +y and sideways moves are considered, never -y. The cell just left is set to MaxValue so
    /// that it is not picked again.
    /// </summary>
    static private bool GetDFSStep(ref Grid2 step, Grid2 size)
    {
        short current_height = m_bfs_map[step.x, step.y];
        m_bfs_map[step.x, step.y] = Int16.MaxValue;
        m_bfs_nodes.Clear();
        //test for exact matches
        if (IsValid(new Grid2(step.x, step.y + 1), size) && m_bfs_map[step.x, step.y + 1] < current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x, step.y + 1));
        }
        if (IsValid(new Grid2(step.x + 1, step.y + 1), size) && m_bfs_map[step.x + 1, step.y + 1] < current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x + 1, step.y + 1));
        }
        if (IsValid(new Grid2(step.x - 1, step.y + 1), size) && m_bfs_map[step.x - 1, step.y + 1] < current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x - 1, step.y + 1));
        }
        if (IsValid(new Grid2(step.x + 1, step.y), size) && m_bfs_map[step.x + 1, step.y] < current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x + 1, step.y));
        }
        if (IsValid(new Grid2(step.x - 1, step.y), size) && m_bfs_map[step.x - 1, step.y] < current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x - 1, step.y));
        }
        if (m_bfs_nodes.Count > 0)
        {
            // Dequeues randomIndex + 1 times, so it lands on the chosen candidate.
            int randomIndex = UnityEngine.Random.Range(0, m_bfs_nodes.Count);
            for (int i = 0; i < randomIndex; ++i)
                step = m_bfs_nodes.Dequeue();
            step = m_bfs_nodes.Dequeue();
            return true;
        }

        //test for ties
        if (IsValid(new Grid2(step.x, step.y + 1), size) && m_bfs_map[step.x, step.y + 1] == current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x, step.y + 1));
        }
        if (IsValid(new Grid2(step.x + 1, step.y + 1), size) && m_bfs_map[step.x + 1, step.y + 1] == current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x + 1, step.y + 1));
        }
        if (IsValid(new Grid2(step.x - 1, step.y + 1), size) && m_bfs_map[step.x - 1, step.y + 1] == current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x - 1, step.y + 1));
        }
        if (IsValid(new Grid2(step.x + 1, step.y), size) && m_bfs_map[step.x + 1, step.y] == current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x + 1, step.y));
        }
        if (IsValid(new Grid2(step.x - 1, step.y), size) && m_bfs_map[step.x - 1, step.y] == current_height)
        {
            m_bfs_nodes.Enqueue(new Grid2(step.x - 1, step.y));
        }

        if (m_bfs_nodes.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, m_bfs_nodes.Count);
            // Dequeues randomIndex + 1 times, as above, so it lands on the chosen candidate.
            for (int i = 0; i < randomIndex; ++i)
                step = m_bfs_nodes.Dequeue();
            step = m_bfs_nodes.Dequeue();
            return true;
        }

        return false;
    }

    static private void GetValidNeighbours(Grid2 point, ref List<Grid2> neighbours, Grid2 size)
    {
        if (point.y - 1 >= 0 && m_bfs_map[point.x, point.y - 1] != -1 && m_bfs_map[point.x, point.y - 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x, point.y - 1));
        if (point.x + 1 < m_grid_size.x - size.x && point.y - 1 >= 0 && m_bfs_map[point.x + 1, point.y - 1] != -1 && m_bfs_map[point.x + 1, point.y - 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x + 1, point.y - 1));
        if (point.x - 1 >= 0 && point.y - 1 >= 0 && m_bfs_map[point.x - 1, point.y - 1] != -1 && m_bfs_map[point.x - 1, point.y - 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x - 1, point.y - 1));
        if (point.x + 1 < m_grid_size.x - size.x && m_bfs_map[point.x + 1, point.y] != -1 && m_bfs_map[point.x + 1, point.y] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x + 1, point.y));
        if (point.x - 1 >= 0 && m_bfs_map[point.x - 1, point.y] != -1 && m_bfs_map[point.x - 1, point.y] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x - 1, point.y));
        if (point.y + 1 < m_grid_size.y && m_bfs_map[point.x, point.y + 1] != -1 && m_bfs_map[point.x, point.y + 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x, point.y + 1));
        if (point.x + 1 < m_grid_size.x - size.x && point.y + 1 < m_grid_size.y && m_bfs_map[point.x + 1, point.y + 1] != -1 && m_bfs_map[point.x + 1, point.y + 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x + 1, point.y + 1));
        if (point.x - 1 >= 0 && point.y + 1 < m_grid_size.y && m_bfs_map[point.x - 1, point.y + 1] != -1 && m_bfs_map[point.x - 1, point.y + 1] < m_bfs_map[point.x, point.y])
            neighbours.Add(new Grid2(point.x - 1, point.y + 1));
    }

    static public bool RelativeToCenter(ref int x, ref int y, Grid2 size)
    {
        // Shifts x from centre-relative to an anchor, so the block sits centred horizontally. In a
        // 16-wide grid a 2-wide block at x = 0 becomes x = 7.
        int center_mod = m_grid_size.x / 2;
        center_mod = center_mod - size.x / 2;
        x = x + center_mod;
        return ClampToGrid(ref x, ref y, size);
    }

    /// <summary>
    /// Returns false if any clamping happened. The position is still moved into range either way.
    /// </summary>
    static public bool ClampToGrid(ref int x, ref int y, Grid2 size)
    {
        bool mod = true;
        if (x + size.x - 1 >= m_grid_size.x)
        {
            x = m_grid_size.x - size.x;
            mod = false;
        }
        if (x < 0)
        {
            x = 0;
            mod = false;
        }
        if (y + size.y - 1 >= m_grid_size.y)
        {
            y = m_grid_size.y - size.y;
            mod = false;
        }
        if (y < 0)
        {
            y = 0;
            mod = false;
        }
        return mod;

    }
    /// <summary>
    /// A block is valid only if its whole footprint lies inside the grid.
    /// </summary>
    static public bool IsValid(Grid2 pos, Grid2 size)
    {
        if (pos.x + size.x - 1 >= m_grid_size.x)
            return false;
        if (pos.x < 0)
            return false;
        if (pos.y + size.y - 1 >= m_grid_size.y)
            return false;
        if (pos.y < 0)
            return false;
        return true;
    }

    /// <summary>
    /// Recursive method used to go from last node to first by just going to nodes with lowest value in BFS map
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="node">Node.</param>
    static private void RebuildPathFromBFSMap(ref Stack<Grid2> path, Grid2 node)
    {
        // Stops at cells valued 1, treated as the origin. Diagonal moves are tried before straight
        // ones.
        if (m_bfs_map[node.x, node.y] == 1)
            return;
        path.Push(node);

        if (node.x > 0 && node.y > 0 && m_bfs_map[node.x - 1, node.y - 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x - 1, node.y - 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y - 1));
            return;
        }
        if (node.x < m_grid_size.x - 1 && node.y < m_grid_size.y - 1 && m_bfs_map[node.x + 1, node.y + 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x + 1, node.y + 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y + 1));
            return;
        }
        if (node.x > 0 && node.y < m_grid_size.y - 1 && m_bfs_map[node.x - 1, node.y + 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x - 1, node.y + 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y + 1));
            return;
        }
        if (node.x < m_grid_size.x - 1 && node.y > 0 && m_bfs_map[node.x + 1, node.y - 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x + 1, node.y - 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y - 1));
            return;
        }
        if (node.x > 0 && m_bfs_map[node.x - 1, node.y] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x - 1, node.y] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x - 1, node.y));
            return;
        }
        if (node.x < m_grid_size.x - 1 && m_bfs_map[node.x + 1, node.y] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x + 1, node.y] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x + 1, node.y));
            return;
        }
        if (node.y > 0 && m_bfs_map[node.x, node.y - 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x, node.y - 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x, node.y - 1));
            return;
        }
        if (node.y < m_grid_size.y - 1 && m_bfs_map[node.x, node.y + 1] < m_bfs_map[node.x, node.y] && m_bfs_map[node.x, node.y + 1] > 0)
        {
            RebuildPathFromBFSMap(ref path, new Grid2(node.x, node.y + 1));
            return;
        }
    }

    static private void ClearBFSMap()
    {
        for (int i = 0; i < m_grid_size.x; ++i)
            for (int j = 0; j < m_grid_size.y; ++j)
                m_bfs_map[i, j] = 0;
    }

    static private void DiluteBFSMap(Grid2 kernel)
    {
        // Every cell is visited, the last kernel - 1 columns and rows too. An anchor whose kernel
        // does not fit in the grid is -1. A cell written here can later be overwritten with -1 by
        // an occupied cell further along.
        for (int i = 0; i < m_grid_size.x; ++i)
            for (int j = 0; j < m_grid_size.y; ++j)
                if (m_grid[i, j])
                {
                    // An occupied cell (i, j) blocks every anchor up to kernel - 1 cells below and
                    // to the left of it, because those footprints would cover it.
                    for (int k = 0; k < kernel.x && i - k >= 0; ++k)
                        for (int r = 0; r < kernel.y && j - r >= 0; ++r)
                            m_bfs_map[i - k, j - r] = -1;
                }
                else
                    m_bfs_map[i, j] = (short)(i + kernel.x > m_grid_size.x || j + kernel.y > m_grid_size.y ? -1 : 0);
    }

    static private void AnnotateBFSMap(Grid2 origin)
    {
        for (int i = 0; i < m_grid_size.x; ++i)
            for (int j = 0; j < m_grid_size.y; ++j)
            {
                // Blocked anchors become the highest distance, so path steps never choose them.
                if (m_bfs_map[i, j] == -1)
                    m_bfs_map[i, j] = Int16.MaxValue;
                if (m_bfs_map[i, j] == 0)
                {
                    int dx = Mathf.Abs(origin.x - i);
                    int dy = Mathf.Abs(origin.y - j);
                    m_bfs_map[i, j] = (short)Mathf.Max(dx, dy);
                }
            }
    }

    static public void DebugDrawGridState()
    {
        for (int i = 0; i < m_grid_size.x; ++i)
            for (int j = 0; j < m_grid_size.y; ++j)
                m_debug_locator_renderers[i, j].material.color = (!m_grid[i, j] ? Color.green : Color.red);
    }

    #region Enums and consts

    public enum BOUNDS
    {
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT
    };

    #endregion

}
