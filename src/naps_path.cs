/*
 * Holds this object's naps_path_point children as an ordered loop of world positions and answers
 * queries about it. Any accessor fills the array on first use, and indexes wrap by modulo, so
 * get_point(n_points) returns the first point.
 */
using UnityEngine;

public class naps_path : MonoBehaviour {
	
	MeshFilter meshFilter;
	MeshRenderer meshRenderer;
	Mesh mesh;

	naps_path_point[] _points;
	
	// Use this for initialization
	void Start () {
		initialize();
	}

	void initialize () {
		int nc = 0;
		foreach (naps_path_point n in transform.gameObject.GetComponentsInChildren<naps_path_point>()) nc++;
		if (nc <= 0) return;
		_points = new naps_path_point[nc];

		nc = 0;
		foreach (naps_path_point n in gameObject.GetComponentsInChildren<naps_path_point>()) {
			_points[nc] = new naps_path_point();
			_points[nc++] = n;
		}
	}
	
	public void ed_draw () {
		
	}
	
	
	// Update is called once per frame
	void Update () {

	}


	public naps_path_point get_point_info (int n) {
		if (_points == null) initialize();
		return _points[n%_points.Length];
	}

	public Vector3 get_point (int n) {
		if (_points == null) initialize();
		return _points[n%_points.Length].transform.position;
	}

	public int get_n_points () {
		if (_points == null) initialize();
		return _points.Length;
	}

	public Vector3 get_middle () {
		Vector3 ret = new Vector3(0,0,0);
		for (int pp = 0; pp < get_n_points(); pp++) {
			ret+=get_point(pp);
		}

		ret/=get_n_points();


		return ret;
	}

	/// <summary>
	/// Even-odd test on x and z. It walks each edge once, back to point 0, and flips is_in whenever
	/// an edge crosses the line z = pt.z on the -x side of pt. An odd number of crossings means the
	/// point is inside.
	/// </summary>
	public bool is_point_inside_xz (Vector3 pt) {

		if (_points == null) initialize();

		int npoints = get_n_points();
		int i, j, start;
		Vector3 pti, ptj;
		bool is_in = false;

		i = start = 0;
		pti = get_point(i);
		bool above_i = pt.z >= pti.z;
		do {
			j = (i + 1) % npoints;
			ptj = get_point(j);
			bool above_j = pt.z >= ptj.z;
			if (above_i != above_j &&
			    ((ptj.z - pt.z) * (pti.x - ptj.x) >= (ptj.x - pt.x) * (pti.z - ptj.z)) == above_j)
				is_in = !is_in;

			pti = ptj;
			i = j;
			above_i = above_j;
		} while (i != start);

		return is_in;
	}
}
