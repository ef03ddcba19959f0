/*
 * Builds a flat outline mesh for each room in coordinates scaled to this object's BoxCollider.
 * world_to_uvui and generate_map share one mapping: subtract this object's position and the
 * collider centre, drop y, then divide by the larger of the collider's x and z sizes. generate_map
 * creates one child under mesh_map per room and turns each edge of the room's perimeter path into
 * a quad. It hides that child when the room lies outside the collider's bounds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class map_container : MonoBehaviour {
	game_data _gamedata;
	public int floor;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// For a collider sized 200 by 100 in x and z, m is 200, so a point 50 units along x past
	/// position plus centre maps to x=0.25.
	/// </summary>
	public Vector3 world_to_uvui (Vector3 _in) {
		Vector3 local_new_point;
		Vector3 rescale = new Vector3(1,1,1);
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
					
		float m = 0; if (boxCollider.size.x>m) m = boxCollider.size.x;
		if (boxCollider.size.z>m) m = boxCollider.size.z;
		rescale = new Vector3(1/m,1/m,1/m);
		
		local_new_point = _in-gameObject.transform.position;
		local_new_point-= boxCollider.center;
		local_new_point.y=0;
		local_new_point = Vector3.Scale(rescale,local_new_point);
		
		return local_new_point;

	}

	public void generate_map (Transform mesh_map, room[] rooms) {
		_gamedata = game_data.Instance();
		MeshFilter mf;
		MeshRenderer mr;
		Mesh mesh;

		Vector3 rescale = new Vector3(1,1,1);
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
					
		float m = 0; if (boxCollider.size.x>m) m = boxCollider.size.x;
		if (boxCollider.size.z>m) m = boxCollider.size.z;
		rescale = new Vector3(1/m,1/m,1/m);
		

		for (int ij = 0; ij<rooms.Length; ij++) {

			Transform sub_mesh_0 = new GameObject().transform;
			sub_mesh_0.SetParent(mesh_map.transform);
			sub_mesh_0.gameObject.name = rooms[ij].get_island_id()+" "+rooms[ij].gameObject.name;
			sub_mesh_0.transform.localPosition = new Vector3(0,0,0);
			// Rotating -90 about x turns the mesh's xz plane, where the vertices lie, into the
			// parent's xy plane.
			sub_mesh_0.transform.localRotation = Quaternion.Euler(-90,0,0);
			sub_mesh_0.transform.localScale = new Vector3(1,1,1);
			
			
			if (sub_mesh_0.gameObject.GetComponent("MeshFilter") != null) { UnityEngine.Object.DestroyImmediate(sub_mesh_0.gameObject.GetComponent("MeshFilter")); mesh = null; }
			mf = sub_mesh_0.gameObject.AddComponent<MeshFilter>();
			mesh = new Mesh();

			mesh.subMeshCount = 2;


			if (sub_mesh_0.gameObject.GetComponent("MeshRenderer") == null) { 
				mr = sub_mesh_0.gameObject.AddComponent<MeshRenderer>();
			} else {
				mr = sub_mesh_0.gameObject.GetComponent<MeshRenderer>();
			}
			mr.castShadows = false;
			mr.receiveShadows = false;

			
			List<Vector3> newVertices = new List<Vector3>();
			List<Vector2> newUV = new List<Vector2>();
			Dictionary<int,List<int>> newTriangles = new Dictionary<int,List<int>>();
			
			newTriangles.Add(0, new List<int>());
			
			int totalv = newVertices.Count;
			Vector3 local_new_point;

			naps_path perim;
			// A room without a perimeter child holding a naps_path still gets a child object, but
			// with an empty mesh.
			Transform perim_transf = rooms[ij].transform.FindChild("perimeter");
			if (perim_transf!=null) {
				perim = perim_transf.gameObject.GetComponent<naps_path>();
			} else perim = null;
			Vector3 mp_sum = new Vector3(0,0,0);
			Vector3 mp_min = new Vector3(10000,10000,10000);
			Vector3 mp_max = new Vector3(-10000,-10000,-10000);
			
			if (perim!=null)
			for (int a = 0; a<perim.get_n_points()+1; a++) {
				local_new_point = perim.get_point(a);
				local_new_point-= gameObject.transform.position;
				local_new_point-= boxCollider.center;
				
				Vector3 local_new_point2 = perim.get_point(a+1);
				local_new_point2-= gameObject.transform.position;
				local_new_point2-= boxCollider.center;
				
				Vector3 new_point_l = new Vector3(0,0,0);
				Vector3 new_point_r = new Vector3(0,0,0);
				local_new_point.y=0;
				local_new_point = Vector3.Scale(rescale,local_new_point);
				
				local_new_point2.y=0;
				local_new_point2 = Vector3.Scale(rescale,local_new_point2);
				
				// The edge's angle in degrees, as the offsets of 15 and 90 are, turned to radians
				// where the sine and cosine take it.
				float   cur_angle = Mathf.Atan2(local_new_point2.z-local_new_point.z,local_new_point2.x-local_new_point.x)*Mathf.Rad2Deg-15;
				// rescale.magnitude is √3/m, so l is always √3/100, about 0.0173, whatever the
				// collider size.
				float l = m*rescale.magnitude/100;
				// Both ends are pulled back by l, which shortens the quad. The first end moves
				// along a direction 30° off the edge; the second moves straight back along the
				// edge.
				local_new_point.x-=Mathf.Cos((cur_angle-15)*Mathf.Deg2Rad)*(l);
				local_new_point.z-=Mathf.Sin((cur_angle-15)*Mathf.Deg2Rad)*(l);
				local_new_point2.x-=Mathf.Cos((cur_angle+15)*Mathf.Deg2Rad)*(l);
				local_new_point2.z-=Mathf.Sin((cur_angle+15)*Mathf.Deg2Rad)*(l);
				
				
				// The other two corners sit l away on opposite sides of the edge. The quad runs
				// first end, right, second end, left, with UVs going round the unit square in that
				// order.
				new_point_r = local_new_point2;
				new_point_r.x+=Mathf.Cos((cur_angle+90)*Mathf.Deg2Rad)*(l);
				new_point_r.z+=Mathf.Sin((cur_angle+90)*Mathf.Deg2Rad)*(l);
				
				new_point_l = local_new_point;
				new_point_l.x+=Mathf.Cos((cur_angle-90)*Mathf.Deg2Rad)*(l);
				new_point_l.z+=Mathf.Sin((cur_angle-90)*Mathf.Deg2Rad)*(l);
				
				int tv;
					
					tv = newVertices.Count; newVertices.Add(local_new_point); newUV.Add(new Vector2(0,0));
					newVertices.Add(new_point_r); newUV.Add(new Vector2(1,0));
					newVertices.Add(local_new_point2); newUV.Add(new Vector2(1,1));
					newVertices.Add(new_point_l); newUV.Add(new Vector2(0,1));
					
					// The two triangles share the diagonal from the first vertex to the third.
					newTriangles[0].Add(tv+0);
					newTriangles[0].Add(tv+1);
					newTriangles[0].Add(tv+2);
					newTriangles[0].Add(tv+2);
					newTriangles[0].Add(tv+3);
					newTriangles[0].Add(tv+0);

			}
			
			mesh.vertices = newVertices.ToArray();
			mesh.uv = newUV.ToArray();
			mesh.SetTriangles(newTriangles[0].ToArray(), 0);
			mf.mesh = mesh;
			
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			mesh.Optimize();

			// Bounds are in world space, so this tests the room object's world position.
			if (!boxCollider.bounds.Contains(rooms[ij].transform.position)) {
				sub_mesh_0.gameObject.SetActive(false);
			}
			
		}

	}
}
