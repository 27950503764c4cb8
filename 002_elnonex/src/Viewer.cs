/*
 * At load, gives each group of four vertices of the attached mesh one random color and stores
 * random per-group values in its normals; m_isRandom draws from all four colors, otherwise
 * m_isBlue picks which pair is used.
 */
using UnityEngine;

public class Viewer : MonoBehaviour {
	[SerializeField]
	private bool m_isRandom = false ;
	[SerializeField]
	private bool m_isBlue = true ;

	public void Awake()
	{
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices ;
		Color[]   colors = new Color[vertices.Length] ;
		Vector3[] normals = new Vector3[vertices.Length] ;
		// Steps one group of four vertices at a time, so the vertex count must be a multiple of
		// four.
		for( int i=0 ; i<vertices.Length ; i+=4 )
		{
			float radian = Random.Range( 0f , 3.14159f ) ;
			float phase = Random.Range( 0f , 1f ) ;
			float amp = Random.Range( 2f , 4f ) ;
			Color color ;
			if( m_isRandom )
			{
				// Integer Random.Range excludes the maximum, so each branch has even odds.
				if( Random.Range(0,2)==0 )
				{
					if( Random.Range(0,2)==0 )
					{
						color = new Color( 0.3764706f , 0.44705883f , 0.47843137f ) ;
					}
					else
					{
						color = new Color( 0.13725491f , 0.21568628f , 0.43137255f ) ;
					}
				}
				else
				{
					if( Random.Range(0,2)==0 )
					{
						color = new Color( 0.5137255f , 0.42352942f , 0.42352942f ) ;
					}
					else
					{
						color = new Color( 0.44313726f , 0.11372549f , 0.11372549f ) ;
					}			
				}
			}
			else
			if( m_isBlue )
			{
				if( Random.Range(0,2)==0 )
				{
					color = new Color( 0.3764706f , 0.44705883f , 0.47843137f ) ;
				}
				else
				{
					color = new Color( 0.13725491f , 0.21568628f , 0.43137255f ) ;
				}
			}
			else
			{
				if( Random.Range(0,2)==0 )
				{
					color = new Color( 0.5137255f , 0.42352942f , 0.42352942f ) ;
				}
				else
				{
					color = new Color( 0.44313726f , 0.11372549f , 0.11372549f ) ;
				}			
			}

			float maxs = -999f ;
			for( int j=0 ; j<4 ; ++j )
			{
				colors[i+j] = color ;
				// Normals carry random values, not directions: x from 0 to 3.14159, y from 2 to 4,
				// z from 0 to 1.
				normals[i+j] = new Vector3( radian , amp , phase ) ;
				if( vertices[i+j].y > maxs )
				{
					maxs = vertices[i+j].y ;
				}
			}
			for( int j=0 ; j<4 ; ++j )
			{
				// Darkens to 30% any vertex more than 0.1 below the group's highest y; with y
				// values 1, 1, 0.5, 0.5 the two lower ones are darkened.
				if( vertices[i+j].y < maxs-0.1f )
				{
					colors[i+j] *= 0.3f ;
				}
			}
		}

		mesh.colors = colors ;
		mesh.uv = null ;
		mesh.normals = normals ;
	}

	//------------------------------------------------------------

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
