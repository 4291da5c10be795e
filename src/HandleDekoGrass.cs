/*
 * On Start this hides every DekoGrass whose collider lies within range of this object, and on
 * destroy it shows them again.
 */
using UnityEngine;

public class HandleDekoGrass : MonoBehaviour
{
    public float range = 1;
    private void Start()
    {
        HandleGrassInRange(false);
    }

    private void OnDestroy()
    {
        HandleGrassInRange(true);
    }

    private void HandleGrassInRange(bool enable)
    {
        // Only objects with colliders are found here, and a DekoGrass must sit on the same
        // GameObject as its collider.
        var colls = Physics.OverlapSphere(transform.position, range);
        foreach (var c in colls)
        {
            var g = c.GetComponent<DekoGrass>();
            if (g != null)
            {
                if (enable) g.Show();
                else g.Hide();
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Helper.DrawCircle(range, transform.position, 16);
    }
}
