/*
 * Builds an eight-sided cylinder from colliderSize and uses it for the existing MeshCollider. The
 * same mesh is also a convex trigger on a child object that passes input to this object's
 * InputHandler.
 */
using UnityEngine;

public class WellController : Prop {

	public Vector3 colliderSize = Vector3.zero;

	private void Awake()
	{
		// colliderSize.x and z are treated as diameters and halved; y is the height.
		Mesh cylinderMesh = Cylinder.CreateCylinder(8, colliderSize.x * 0.5f, colliderSize.z * 0.5f, colliderSize.y);
		MeshCollider collider = gameObject.GetComponent<MeshCollider>();
		collider.sharedMesh = cylinderMesh;

		CreateInputMesh(cylinderMesh);
	}

	private void CreateInputMesh(Mesh cylinderMesh)
	{
		GameObject inputCollider = new GameObject("InputMesh");
		inputCollider.layer = LayerMask.NameToLayer("RaycastOnly");
		inputCollider.tag = "IgnoreInputArea";
		inputCollider.transform.parent = transform;
		inputCollider.transform.localPosition = Vector3.zero;
		inputCollider.transform.localScale = Vector3.one;

		MeshCollider meshCollider = inputCollider.AddComponent<MeshCollider>();
		meshCollider.convex = true;
		meshCollider.isTrigger = true;
		meshCollider.sharedMesh = cylinderMesh;

		InputCollider input = inputCollider.AddComponent<InputCollider>();
		input.handler = GetComponent<InputHandler>();
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.2f, 0.7f, 0.833f);
		// The gizmo uses the same halved sizes times the local scale, drawn with 16 sides, and
		// restores white afterwards.
		float radius = colliderSize.x * 0.5f * transform.localScale.x;
		float height = colliderSize.y * transform.localScale.y;
		float depth = colliderSize.z * 0.5f * transform.localScale.z;
		Helper.DrawCylinder(new Vector3(radius, height, depth), transform.position, 16);
		Gizmos.color = new Color(1f, 1f, 1f);
	}

	/// <summary>
	/// Returns x 1.2 for babies and 1.75 otherwise, with y 0.3 in both cases.
	/// </summary>
	public override Vector2 GetOffset(bool isBaby)
	{
		return new Vector2(isBaby ? 1.2f : 1.75f, 0.3f);
	}
}
