/*
 * Editor tool, run from the context menu, that replaces runs of adjacent floor and wall colliders
 * with single merged box colliders. OptimizeScene removes any previously generated colliders. It
 * then sorts floors by height and then x, sorts walls by x and then height, and passes each list
 * to DoOptimization with a merge test for that axis. DoOptimization grows one bounds over each run
 * of mergeable neighbours, disables the absorbed colliders and creates a tagged BoxCollider for
 * each merged run. RevertOptimization destroys those objects and re-enables every floor and wall
 * collider.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlatformCollidersOptimizator : MonoBehaviour
{
    [ContextMenu("Optimize Scene")]
    public void OptimizeScene()
    {
        // Clearing earlier results first stops repeated runs from piling up duplicate merged
        // colliders.
        foreach (var platform in GameObject.FindGameObjectsWithTag("PlatformCollider"))
        {
            DestroyImmediate(platform);
        }

        var floors = new List<GameObject>(GameObject.FindGameObjectsWithTag("Floor"));
        floors.Sort(new PlatformPositionXComparer());
        DoOptimization(floors, MergeHorizontal);


        var walls = new List<GameObject>(GameObject.FindGameObjectsWithTag("Wall"));
        walls.Sort(new PlatformPositionYComparer());
        DoOptimization(walls, MergeVertical);

    }

    /// <summary>
    /// Items are popped from the end of the sorted list, so a run merges only entries that are
    /// consecutive in sort order. The first neighbour that fails the test stays in the list and
    /// starts the next run. A final lone item is not visited.
    /// </summary>
    private void DoOptimization(List<GameObject> objsList, MergeDelegate mergeDelegate)
    {
        while (objsList.Count >= 2)
        {
            var platform = objsList[objsList.Count - 1];
            objsList.RemoveAt(objsList.Count - 1);

            Collider collider = platform.GetComponent<Collider>();
            if (collider != null)
            {
                // Re-enabled because an earlier optimization may have disabled it.
                collider.enabled = true;
                Bounds b1 = collider.bounds;

                while (objsList.Count > 0)
                {
                    Collider collider2 = objsList[objsList.Count - 1].GetComponent<Collider>();

                    if (collider2 != null)
                    {
                        collider2.enabled = true;

                        if (!mergeDelegate(b1, collider2.bounds, out Bounds b3))
                        {
                            break;
                        }

                        b1 = b3;

                        objsList.RemoveAt(objsList.Count - 1);
                        collider2.enabled = false;
                    }
                    else
                    {
                        // An object without a collider is dropped without ending the run.
                        objsList.RemoveAt(objsList.Count - 1);
                    }
                }

                // A platform that absorbed no neighbour keeps its own collider. Otherwise its
                // collider is disabled too, and one box covering the whole run replaces the group.
                if (b1 != collider.bounds)
                {
                    collider.enabled = false;

                    GameObject collidersHolder = new GameObject("Platform Collider") { tag = "PlatformCollider" };
                    BoxCollider bCollider = collidersHolder.AddComponent<BoxCollider>();
                    // The holder has no parent and its box is centered on it, so the box matches
                    // the merged world bounds.
                    collidersHolder.transform.position = b1.center;
                    bCollider.size = b1.size;
                }
            }
        }
    }

    private bool MergeHorizontal(Bounds b1, Bounds b2, out Bounds b3)
    {
        // Floors merge when they touch or overlap along x, allowing a 0.1 gap, and share center
        // height and thickness within 0.05. For example, centers at x 0 and 2.05 with half-widths
        // of 1 give 2.05 <= 2.1, so they merge. Depth along z is not compared.
        if (Mathf.Abs(b1.center.x - b2.center.x) <= b1.extents.x + b2.extents.x + 0.1f
            && Mathf.Abs(b1.center.y - b2.center.y) <= 0.05f
            && Mathf.Abs(b1.extents.y - b2.extents.y) <= 0.05f)
        {
            b3 = DoMerge(b1, b2);
            return true;
        }

        // This default value is never used, because the caller breaks on false.
        b3 = new Bounds();
        return false;
    }

    private bool MergeVertical(Bounds b1, Bounds b2, out Bounds b3)
    {
        // Same test as for floors, but along y: walls must line up in x and share thickness within
        // 0.05.
        if (Mathf.Abs(b1.center.y - b2.center.y) <= b1.extents.y + b2.extents.y + 0.1f
            && Mathf.Abs(b1.center.x - b2.center.x) <= 0.05f
            && Mathf.Abs(b1.extents.x - b2.extents.x) <= 0.05f)
        {
            b3 = DoMerge(b1, b2);
            return true;
        }

        b3 = new Bounds();
        return false;
    }

    private Bounds DoMerge(Bounds b1, Bounds b2)
    {
        // Setting the center first stops the default zero-size box at the origin from stretching
        // the result. The result is the smallest box that encloses both inputs.
        Bounds result = new Bounds();

        Vector3 min = Vector3.Min(b1.min, b2.min);
        Vector3 max = Vector3.Max(b1.max, b2.max);
        result.center = min + (max - min) / 2;

        result.Encapsulate(b1);
        result.Encapsulate(b2);

        return result;
    }

    [ContextMenu("Revert Optimization")]
    public void RevertOptimization()
    {
        var collidersObjs = GameObject.FindGameObjectsWithTag("PlatformCollider");

        foreach (var platform in collidersObjs)
        {
            DestroyImmediate(platform);
        }

        var floors = GameObject.FindGameObjectsWithTag("Floor");
        var walls = GameObject.FindGameObjectsWithTag("Wall");

        foreach (var platform in floors.Concat(walls))
        {
            Collider collider = platform.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Orders floors by height, then by x, and treats nearly equal values as equal. This keeps each
    /// row's platforms next to each other in x order.
    /// </summary>
    private class PlatformPositionXComparer : IComparer<GameObject>
    {
        public int Compare(GameObject a, GameObject b)
        {
            float y1 = a.transform.position.y;
            float y2 = b.transform.position.y;

            int result = Mathf.Approximately(y1, y2) ? 0 : y1.CompareTo(y2);

            if (result == 0)
            {
                float x1 = a.transform.position.x;
                float x2 = b.transform.position.x;
                result = Mathf.Approximately(x1, x2) ? 0 : x1.CompareTo(x2);
            }

            return result;
        }
    }

    /// <summary>
    /// Orders walls by x, then by height, so each column's pieces sit next to each other from
    /// bottom to top.
    /// </summary>
    private class PlatformPositionYComparer : IComparer<GameObject>
    {
        public int Compare(GameObject a, GameObject b)
        {
            float x1 = a.transform.position.x;
            float x2 = b.transform.position.x;

            int result = Mathf.Approximately(x1, x2) ? 0 : x1.CompareTo(x2);

            if (result == 0)
            {
                float y1 = a.transform.position.y;
                float y2 = b.transform.position.y;
                result = Mathf.Approximately(y1, y2) ? 0 : y1.CompareTo(y2);
            }

            return result;
        }
    }

    /// <summary>
    /// Lets DoOptimization use either merge test. b3 holds the merged bounds only when the test
    /// returns true.
    /// </summary>
    delegate bool MergeDelegate(Bounds b1, Bounds b2, out Bounds b3);
}
