/*
 * Draws a sagging ribbon between two points as a generated mesh, and gives the ribbon and its two
 * end caps an active or inactive material. Start creates the mesh, so SetLine can only run after
 * it. SetLineWidth should come before SetLine because the width is read while the vertices are
 * built.
 */
using UnityEngine;

public class Line : MonoBehaviour {

	public Transform capStart;
	public Transform capEnd;

	public Material activeMaterial;
	public Material inactiveMaterial;

	int index;

	Mesh mesh;
	Vector3[] vertices;
	Vector3[] normals;
	int[] triangles;
	Color[] colors;
	Vector2[] uvs;
	MeshFilter meshFilter;
	float lineWidth;
	
	void Start () {
		
		meshFilter = GetComponent<MeshFilter>();
		mesh = new Mesh();
		meshFilter.mesh = mesh;
		
		renderer.material = inactiveMaterial;
		capStart.renderer.material = inactiveMaterial;
		capEnd.renderer.material = inactiveMaterial;
	}

	public void SetLine(Vector3 startPoint, Vector3 endPoint, int index){

		// Eight points per world unit of straight-line distance; a distance of 2 gives 16 points,
		// 32 vertices and room for 96 triangle indices.
		int segmentCount = (int)(Vector3.Distance(startPoint, endPoint)*8);
		vertices = new Vector3[segmentCount*2];
		normals = new Vector3[segmentCount*2];
		colors = new Color[segmentCount*2];
		uvs = new Vector2[segmentCount*2];
		triangles = new int [segmentCount*6];
		colors = new Color[segmentCount*2];

		Vector3[] line = new Vector3[segmentCount];
		Vector3 fromVerticesVector = Vector3.zero;
		Vector3 perpendicularV = Vector3.zero;
		Vector3 normal = Vector3.zero;

		// The sag depth is half the horizontal gap between the endpoints.
		float amp = Mathf.Abs(startPoint.x-endPoint.x)*0.5f;

		//create the line
		float[] widthMods = new float[segmentCount];
		for (int i=0; i<segmentCount; i++){
			line[i] = ((float)(segmentCount-1-i)/(segmentCount-1))*startPoint + ((float)i/(segmentCount-1))*endPoint;

			//create a sin wave between start and endpoint
			float sinAt = Mathf.Sin(Mathf.PI*i/(segmentCount-1));
			// The sine is 0 at both ends and 1 in the middle. The line therefore dips by amp at
			// its centre, its z goes from -0.5 to -1, and its vertex colour goes from black to
			// white.
			line[i].y -= sinAt*amp;
			line[i].z = -0.5f-sinAt*0.5f;

			//colors
			colors[i*2] = new Color(sinAt,sinAt,sinAt,sinAt); 
			colors[i*2+1] = new Color(sinAt,sinAt,sinAt,sinAt);

			widthMods[i] = 1f;
		}

		//calculate polygon normals
		for (int i=0; i<segmentCount; i++){

			// calculate normal to vertices[i] and vertices[i+1]
			if (i != segmentCount-1){
				// The last point has no successor, so it reuses the previous segment's direction.
				fromVerticesVector = line[i+1]-line[i];
			}
			// Crossing the direction with forward gives a perpendicular in the xy plane; its
			// length is half the ribbon width.
			normal = Vector3.Cross(fromVerticesVector,Vector3.forward).normalized * lineWidth * widthMods[i];

			// set the points
			vertices[i*2] = line[i]+normal;
			vertices[i*2+1] = line[i]-normal;	
			// light the triangles
			normals[i*2] = normal;
			normals[i*2+1] = normal;
			// set texture uv values
			uvs[i*2] = new Vector2(i,0);
			uvs[i*2+1] = new Vector2(i,1);

		}
	
		//set mesh triangles
		for(int i=0; i<vertices.Length-2; i+=2){	
			// Each step of two vertices joins two neighbouring point pairs into a quad of two
			// triangles, using six indices per quad.
			triangles[i*3]=i;
			triangles[i*3+1]=i+1;
			triangles[i*3+2]=i+2;
			triangles[i*3+3]=i+2;
			triangles[i*3+4]=i+1;
			triangles[i*3+5]=i+3;
		}
				
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.normals = normals;
		mesh.colors = colors;
		mesh.uv = uvs;

		capStart.position = startPoint;
		capEnd.position = endPoint;
	}

	public int GetIndex(){
		return index;
	}

	public void SetIndex(int index){
		this.index = index;
	}

	public void SetLineWidth(float lineWidth){
		this.lineWidth = lineWidth;
	}

	public void LineIsActive(bool b){
		renderer.material = (b) ? activeMaterial : inactiveMaterial;
		capStart.renderer.material = (b) ? activeMaterial : inactiveMaterial;
		capEnd.renderer.material = (b) ? activeMaterial : inactiveMaterial;
	}

	/// <summary>
	/// Clears only the geometry; the caps and materials stay as they are.
	/// </summary>
	public void Drop(){
		mesh.Clear();
	}
}
