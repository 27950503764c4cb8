/*
 * Draws skid marks under each transform in tireEffects by creating a new quad mesh object every
 * frame. For each tire, SkidMesh casts a ray downward and, on a hit, builds a quad from the two
 * edge points computed now and the two stored for that tire on the previous frame, so successive
 * quads join into a strip. The first frame only makes a short standalone quad to seed those stored
 * points, and then m_skidding switches to 1 and stays there. Every mark object gets the skid
 * material and an AutoDestroy component.
 */
using UnityEngine;
using ELNONEX.Service;
using ELNONEX.RB.Data;

public class TireEffectManager : MonoBehaviour
{
	public Transform[] tireEffects=null; //four wheel sketch instances 
	public Material skidMaterial;//skid material
	public float skidAt = 0.5f;//near distance to show sketch
	private WheelHit m_wheelHit;//four wheel ralate
	private float m_currentFrictionValue;//friction value
	private float m_skidding = 0;//show sketch or not
	public float markWidth = 0.025f; //width onto ground
	private Vector3[] m_lastPos; // the last point to mark car trace
	public float markHeight = 0.001f;//height onto ground

    void Start(){
		// Two entries per tire: index 2*i holds tire i's left edge point and 2*i+1 its right edge
		// point.
		m_lastPos= new Vector3[tireEffects.Length * 2];
    }


    // Update is called once per frame
	void Update ()
	{
		CreateSkidMesh();//for each frame to make sketch
	}

	void CreateSkidMesh(){
		for(int i = 0; i < tireEffects.Length; i++) {
			SkidMesh(i, tireEffects[i]);
		}
		// Flipped only after all tires are processed, so every tire takes the seeding branch on
		// the first frame only.
		if(m_skidding == 0)
			m_skidding = 1;

	}

	void SkidMesh(int count, Transform tireTransform) {
		RaycastHit raycastHit;
		// The ray reaches 1 unit down; with no ground in that range no mark is made and this
		// tire's stored points are not updated.
		if(!Physics.Raycast (tireTransform.position, Vector3.down,out raycastHit,1))
			return;
		// Pins the hit to markHeight; the vertex offsets below add markHeight again, so with the
		// default the quad sits at 0.002.
		raycastHit.point=new Vector3(raycastHit.point.x,markHeight,raycastHit.point.z);
		GameObject l_skidSign = new GameObject("TireEffect");
		MeshFilter l_meshFilter = l_skidSign.AddComponent< MeshFilter>();
		l_skidSign.AddComponent< MeshRenderer>();
		Mesh l_mesh = new Mesh();
		Vector3[] vertices = new Vector3[4];
		int[] triangles=new int[6];

		if(m_skidding==0){
            // Edges are offset by markWidth sideways and 0.01 forward or back, rotated by this
            // object's yaw rather than the tire's; with the defaults the seed quad is 0.05 wide
            // and 0.02 long.
            vertices[0] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(-markWidth, markHeight, 0.01f);
            vertices[1] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(markWidth, markHeight, 0.01f);
            vertices[2] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(markWidth, markHeight, -0.01f);
            vertices[3] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(-markWidth, markHeight, -0.01f);

            m_lastPos[ 2*count]=vertices[0];
			m_lastPos[ 2*count+1]=vertices[1];
		}else{
			vertices[0] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(-markWidth, markHeight, 0.01f);
			vertices[1] = raycastHit.point + Quaternion.Euler(0, transform.eulerAngles.y, 0) * new Vector3(markWidth, markHeight, 0.01f);
            // The back edge reuses last frame's front edge in swapped order, so the four vertices
            // run around the quad and triangles 0-1-2 and 2-3-0 cover it.
            vertices[2] = m_lastPos[2 * count + 1];
            vertices[3] = m_lastPos[2 * count];
            m_lastPos[ 2*count]=vertices[0];
			m_lastPos[ 2*count+1]=vertices[1];
		}

		triangles = new int[]{ 0, 1, 2, 2, 3, 0 };
		l_mesh.vertices = vertices;
		l_mesh.triangles = triangles;
		l_mesh.RecalculateNormals ();
		Vector2[] uvs = new Vector2[4];
		uvs [0] = new Vector2 (0, 1);
		uvs [1] = new Vector2 (1, 1);
		uvs [2] = new Vector2 (1, 0);
		uvs [3] = new Vector2 (0, 0);
		l_mesh.uv = uvs;
		l_meshFilter.mesh = l_mesh;
		l_skidSign.GetComponent<Renderer>().material = skidMaterial;
		l_skidSign.AddComponent<AutoDestroy> ();
	}

}
