/*
 * Draws a line grid over the GridLogic board as one mesh of quads. There is one quad for each of
 * the height+1 horizontal lines and one for each of the width+1 vertical lines. A checkbox
 * switches it on and off, and the choice is stored under "Grid" and applied again in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GridPainter : MonoBehaviour
{
	public Material m_Mat;

	private Mesh m_Mesh;
	private GameObject m_Obj;

	private bool FixBool( bool a_Value )
	{
		return a_Value;
	}

	public void CheckBoxChanged()
	{
		bool check = FixBool( UIToggle.current.value );
		SaveStateManager.Instance().m_ValMap["Grid"] = check.ToString();
		SetEnabled( check );
	}

	private void SetEnabled( bool a_Enabled )
	{
		// Creates the grid only if none exists and removes it only if one does, so repeated calls
		// with the same value do nothing.
		if( a_Enabled == true && m_Obj == null )
		{
			EnableGrid();
		}
		else if( a_Enabled == false && m_Obj != null )
		{
			Destroy( m_Obj );
			// The Mesh was created with new Mesh, so it is a separate object and must be destroyed
			// along with the GameObject.
			Destroy( m_Mesh );
			m_Obj = null;
			m_Mesh = null;
		}
	}

	private void EnableGrid()
	{
		GameObject grid = GameObject.Find( "GridLogic" );
		if( grid == null )
		{
			// Without a GridLogic, m_Obj stays null, so a later enable tries again.
			return;
		}
		m_Mesh = new Mesh();
		// Each quad uses this vertex order: top-left, top-right, bottom-left, bottom-right.
		Vector3[] lineVert = new Vector3[] { 
			new Vector3( -1.0f, 1.0f, 1.0f ), 
			new Vector3( 1.0f, 1.0f, 1.0f ), 
			new Vector3( -1.0f, -1.0f, 1.0f ), 
			new Vector3( 1.0f, -1.0f, 1.0f )
		};
		// The top pair's normals point down and the bottom pair's point up, facing each other
		// across the quad.
		Vector3[] lineNormal = new Vector3[] {
			new Vector3( 0.0f, -1.0f, 0.0f ),
			new Vector3( 0.0f, -1.0f, 0.0f ),
			new Vector3( 0.0f, 1.0f, 0.0f ),
			new Vector3( 0.0f, 1.0f, 0.0f ),
		};
		Vector3[] rowNormal = new Vector3[] {
			new Vector3( 1.0f, 0.0f, 0.0f ),
			new Vector3( -1.0f, 0.0f, 0.0f ),
			new Vector3( 1.0f, 0.0f, 0.0f ),
			new Vector3( -1.0f, 0.0f, 0.0f ),
		};
		GridLogic logic = grid.GetComponent<GridLogic>();
		int extentX = (int) logic.m_Width;
		int extentY = (int) logic.m_Height;
		// Half extents in floats, so a width of 5 gives a center of 2.5.
		float centerY = extentY / 2.0f;
		float centerX = extentX / 2.0f;

		List< Vector3 > vertexBuffer = new List<Vector3>();
		List< Vector3 > normalBuffer = new List<Vector3>();

		// lines

		for( int i = 0; i < extentY + 1; i++ )
		{
			Vector3[] newLine = lineVert.ToArray< Vector3 >();
			for( int j = 0; j < newLine.Length; j++ )
			{
				Vector3 v = newLine[ j ];
				v = new Vector3( v.x * centerX, v.y + i - centerY, 0.0f );
				newLine[ j ] = v;
			}
			vertexBuffer.AddRange( newLine );
			normalBuffer.AddRange( lineNormal );
		}

		// rows

		for( int i = 0; i < extentX + 1; i++ )
		{
			Vector3[] newLine = lineVert.ToArray< Vector3 >();
			for( int j = 0; j < newLine.Length; j++ )
			{
				Vector3 v = newLine[ j ];
				// Vertical line i spans y from -centerY to centerY, with x = i - centerX ± 1.
				v = new Vector3( i + v.x - centerX, v.y * centerY, 0.0f );
				newLine[ j ] = v;
			}
			vertexBuffer.AddRange( newLine );
			normalBuffer.AddRange( rowNormal );
		}


		m_Mesh.vertices = vertexBuffer.ToArray();
		m_Mesh.normals = normalBuffer.ToArray();

		// Starts four below zero because every pass adds 4 before appending. The first quad gets
		// 0,1,2,1,3,2 and the second gets 4,5,6,5,7,6.
		int[] indices = new int[]{ -4, -3, -2, -3, -1, -2 };

		List< int > indexBuffer = new List<int>( );
		// There are extentX + extentY + 2 quads, matching the lines built above.
		for( int i = 0; i < extentX + extentY + 2; i++ )
		{
			// modify the indices
			for( int j = 0; j < indices.Length; j++ )
			{
				indices[ j ] += 4;
			}
			indexBuffer.AddRange( indices );
		}
		m_Mesh.triangles = indexBuffer.ToArray();

		m_Obj = new GameObject( "Grid", typeof(MeshFilter), typeof(MeshRenderer) );
		((MeshFilter)m_Obj.GetComponent( typeof(MeshFilter) ) ).mesh = m_Mesh;
		m_Obj.GetComponent<Renderer>().material = m_Mat;
		// Offsets the centre so the lines fall on half-integer positions around cells at integer
		// coordinates. For width 4, lines land at x -0.5 to 3.5 relative to the grid.
		m_Obj.transform.position = grid.gameObject.transform.position + new Vector3( centerX - 0.5f, centerY - 0.5f, 0.0f );
	}

	private Transform RecurseFind( string a_Name, Transform a_Cur )
	{
		// Checks direct children by name first, then searches each child's subtree depth-first,
		// returning the first match.
		Transform rst = a_Cur.transform.Find( a_Name );
		if( rst != null )
		{
			return rst;
		}
		for( int i = 0; i < a_Cur.childCount; i++ )
		{
			rst = RecurseFind( a_Name, a_Cur.GetChild( i ) );
			if( rst != null )
			{
				return rst;
			}
		}
		return null;
	}

	private void Start()
	{
		SetEnabled( bool.Parse( Utility.GetOrCreate( SaveStateManager.Instance().m_ValMap, "Grid", bool.FalseString ) ) );
	}
}
