/*
 * A benchmark overlay that spawns unit prefabs on button presses. It shows the running unit,
 * vertex and triangle totals next to a frame time sampled every tenth frame.
 */
using UnityEngine;
using System.Diagnostics;

public class BenchTest : MonoBehaviour 
{
	public GameObject pref_lego;
    public GameObject pref_cent;
	
	private int units = 0;
	private int verts = 0;
    private int tris = 0;
	
	Stopwatch watch;
	
	long last_frame;
	long elapsed;
	long elapsed_snapshot;
	
	private long c_frame;
    private float fps;
	
	void Start () 
	{
		watch = new Stopwatch();
		watch.Start();
		last_frame = watch.ElapsedMilliseconds;
	}
	
	void Update () 
	{
		// Milliseconds between the previous Update and this one.
		elapsed = (watch.ElapsedMilliseconds - last_frame);
		c_frame++;
		
		if (c_frame % 10 == 0)
		{
            if (elapsed > 0)
            {
                // Integer division: a 16 ms frame gives 62, and 0 ms frames leave the previous
                // value.
                fps = 1000 / elapsed;
            }
			elapsed_snapshot = elapsed;
		}
		
		last_frame = watch.ElapsedMilliseconds;
	}

	void OnGUI () 
	{
		GUI.Label(new Rect(10, 10, 400, 40), "FPS: " + fps);
        GUI.Label(new Rect(10, 25, 400, 40), "Frame(ms): " + elapsed_snapshot);
		GUI.Label(new Rect(10, 50, 400, 40), "Watch(ms): " + watch.ElapsedMilliseconds);
		GUI.Label(new Rect(10, 70, 400, 40), "Units: " + units);
		GUI.Label(new Rect(10, 85, 400, 40), "Verts: " + verts);
		GUI.Label(new Rect(10, 100, 400, 40), "Tris: " + tris);

		if (GUI.Button(new Rect(10, 130, 100, 40), "Add Legionary"))
		{
			AddUnit(pref_lego);
		}

        if (GUI.Button(new Rect(10, 180, 100, 40), "Add Centurion"))
        {
            AddUnit(pref_cent);
        }


	}

	private void AddUnit(GameObject orig)
	{
		GameObject clone = Instantiate(orig) as GameObject;
		// Random spot in a 20 by 50 area at ground level.
		clone.transform.position = new Vector3(Random.Range(-10.0f, 10.0f), 0, Random.Range(0.0f, 50.0f));
		
		MeshFilter[] mshf = clone.GetComponentsInChildren<MeshFilter>();
		
		foreach (MeshFilter m in mshf)
		{
			verts += m.mesh.vertexCount;
            // Triangles holds three indices per triangle.
            tris += m.mesh.triangles.Length / 3;
		}
		
		units++;
	}
}
