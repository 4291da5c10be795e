using UnityEngine;

public class MoveToGround : MonoBehaviour
{
    private Vector3 mLastPosition = Vector3.zero;

	/// <summary>
	/// Resetting forces the next Update to snap to the ground, unless the object sits exactly at
	/// the origin.
	/// </summary>
	void OnEnable()
    {
        //wird auf 0,0,0 gesetzt, damit es in jedem Falle in der Update-Methode auf die korrekte Position gesetzt wird
        mLastPosition = Vector3.zero;
    }

    void Update()
    {
        // The ground is sampled only after the position changes. Snapping to the ground also
        // changes the position, so the next frame samples once more.
        if (mLastPosition != transform.position)
        {
            mLastPosition = transform.position;

            Vector3 pos = transform.position;
            pos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(pos);
            transform.position = pos;
        }
    }
}
