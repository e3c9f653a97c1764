/*
 * Draws one textured quad on a 480x800 virtual layout and keeps it placed every frame. Awake
 * caches the components and builds a four-vertex triangle-strip mesh once. Each Update then moves
 * the transform by Anchor, so that edge-anchored items follow the real screen width. It also
 * rewrites the vertices from Size and Origin, so that the quad grows out from the chosen corner,
 * edge or centre of the object's position.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
public class EL_UITexture : MonoBehaviour
{
  public const float SCREEN_WIDTH = 480f;
  public const float SCREEN_HEIGHT = 800f;
  public const float ASPECT_RATIO = 0.6f;

  public const float SCREEN_LEFT = -240.0f;
  public const float SCREEN_RIGHT = 240f;
  public const float SCREEN_UPPER = 400f;
  public const float SCREEN_LOWER = -400f;

  public EL_UIAnchor Anchor;
  public EL_UIAnchor Origin;
  public int Priority;
  public Vector2 Position;
  public Vector2 Size;
  public Vector3 Rotation;
  public int TextureID;
  public Rect TextureRect;

  Transform		mTransform;
  MeshFilter	mMeshFilter;
  MeshRenderer	mMeshRenderer;
  BoxCollider	mBoxCollider;
  Mesh			mMesh;
  Vector3		[]mVertices;
  Vector2		[]mUVs;
  int			[]mTriangles;

  Vector3 mVector3Work;
  
  void
  Awake()
  {
  	mTransform = GetComponent<Transform>();
  	mMeshFilter = GetComponent<MeshFilter>();
  	mMeshRenderer = GetComponent<MeshRenderer>();
  	mBoxCollider = GetComponent<BoxCollider>();
  	mMesh = null;
  	mVertices = null;
  	mUVs = null;
  	mTriangles = null;
  
	if( mMeshRenderer != null)
	{
	}
	
	if( mBoxCollider != null)
	{
	}
  	
  	// CreateMesh has to run before the first Update, because UpdateMesh reads mMesh without
  	// checking it.
  	CreateMesh();
  }

  void
  Update()
  {
  	CalculatePosition();
  	UpdateMesh();
  }

  void
  CalculatePosition()
  {
  	mVector3Work = Position;
  	// Priority becomes the local z, so it sets the depth order of quads.
  	mVector3Work.z = Priority;
  	
  	// This is half the width beyond 480. At a Screen.width of 640 the offset is 80, so LEFT
  	// anchors move x by -80 and RIGHT anchors by +80, which keeps their distance to the real edge.
  	// CENTER anchors and the y value are left unchanged.
  	float	offset = ( Screen.width - SCREEN_WIDTH) * 0.5f;
  	switch( Anchor)
  	{
	case EL_UIAnchor.UPPER_LEFT:
		mVector3Work.x -= offset;
		break;
	case EL_UIAnchor.UPPER_CENTER:
		break;
	case EL_UIAnchor.UPPER_RIGHT:
		mVector3Work.x += offset;
		break;
	case EL_UIAnchor.MIDDLE_LEFT:
		mVector3Work.x -= offset;
		break;
	case EL_UIAnchor.MIDDLE_CENTER:
		break;
	case EL_UIAnchor.MIDDLE_RIGHT:
		mVector3Work.x += offset;
		break;
	case EL_UIAnchor.LOWER_LEFT:
		mVector3Work.x -= offset;
		break;
	case EL_UIAnchor.LOWER_CENTER:
		break;
	case EL_UIAnchor.LOWER_RIGHT:
		mVector3Work.x += offset;
		break;
	default:
		break;
	}
	
	mTransform.localPosition = mVector3Work;
  }

  void
  UpdateMesh()
  {
  	Vector3	[]vertices;
  	// The mesh arrays are read as copies, edited, and assigned back at the end, because the mesh
  	// only takes in changes when they are assigned.
  	vertices = mMesh.vertices;
  	Vector2	[]uvs;
  	uvs = mMesh.uv;
  
  	mVector3Work = Vector3.zero;
  	
  	// This shifts the top-left corner so that the Origin point of the quad sits at the local
  	// origin.
  	switch( Origin)
  	{
	case EL_UIAnchor.UPPER_LEFT:
		break;
	case EL_UIAnchor.UPPER_CENTER:
		mVector3Work.x -= Size.x * 0.5f;
		break;
	case EL_UIAnchor.UPPER_RIGHT:
		mVector3Work.x -= Size.x;
		break;
	case EL_UIAnchor.MIDDLE_LEFT:
		mVector3Work.y += Size.y * 0.5f;
		break;
	case EL_UIAnchor.MIDDLE_CENTER:
		mVector3Work.x -= Size.x * 0.5f;
		mVector3Work.y += Size.y * 0.5f;
		break;
	case EL_UIAnchor.MIDDLE_RIGHT:
		mVector3Work.x -= Size.x;
		mVector3Work.y += Size.y * 0.5f;
		break;
	case EL_UIAnchor.LOWER_LEFT:
		mVector3Work.y += Size.y;
		break;
	case EL_UIAnchor.LOWER_CENTER:
		mVector3Work.x -= Size.x * 0.5f;
		mVector3Work.y += Size.y;
		break;
	case EL_UIAnchor.LOWER_RIGHT:
		mVector3Work.x -= Size.x;
		mVector3Work.y += Size.y;
		break;
	default:
		break;
	}
	
  	// Vertex 0 is top-left, 1 is bottom-left, 2 is top-right and 3 is bottom-right. With Size
  	// (100,50) and MIDDLE_CENTER they become (-50,25), (-50,-25), (50,25) and (50,-25).
  	vertices[0] = mVector3Work;
  	vertices[1].x = vertices[0].x;
  	vertices[1].y = vertices[0].y - Size.y;
  	vertices[2].x = vertices[0].x + Size.x;
  	vertices[2].y = vertices[0].y;
  	vertices[3].x = vertices[2].x;
  	vertices[3].y = vertices[1].y;
  	for( int i = 0; i < 4; ++i)
  	{
  		vertices[i].z = 0f;
  	}
  	
  	// The UVs follow the same corner layout, so the whole texture spans the quad upright.
  	uvs[0].x = 0f; uvs[0].y = 1f;
  	uvs[1].x = 0f; uvs[1].y = 0f;
  	uvs[2].x = 1f; uvs[2].y = 1f;
  	uvs[3].x = 1f; uvs[3].y = 0f;
  	
  	print( "----------");
  	print( vertices[0]);
  	print( vertices[1]);
  	print( vertices[2]);
  	print( vertices[3]);
  	
  	mMesh.vertices = vertices;
  	mMesh.uv = uvs;
  }

  void
  CreateMesh()
  {
  	// This guard stops a second call from replacing the mesh that the filter already uses.
  	if( mMesh != null)
  	{
  		return;
  	}
  	
  	mMesh = new Mesh();
  	
  	mVertices = new Vector3[4];
  	mUVs = new Vector2[4];
  	// The strip order 0,2,1,3 walks top-left, top-right, bottom-left, bottom-right, which gives
  	// two triangles that cover the quad.
  	mTriangles = new int[] { 0, 2, 1, 3};
  
  	mMesh.vertices = mVertices;
  	mMesh.uv = mUVs;
  	mMesh.SetTriangleStrip( mTriangles, 0);
  
  	mMeshFilter.mesh = mMesh;
  }
}
