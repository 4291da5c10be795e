/*
 * Holds the play area, the ground area and the cloud heights, and answers bounds and cloud-height
 * queries. The Vector2 corners use y for world z. The cloud layer is a straight slope from
 * cloudFrontHeight at worldMin.y to cloudBackHeight at worldMax.y.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/WorldConstraints")]
public class WorldConstraints : MonoBehaviour {
        public Vector2 worldMin = new Vector2(-10, 0);  //Bottom left corner
        public Vector2 worldMax = new Vector2(10, 10);  //Top right corner

        public Vector2 groundMin = new Vector2(-15, -5);
        public Vector2 groundMax = new Vector2(15, 10);

        public float cloudFrontHeight = 2;   //World height at the closest point to the camera
        public float cloudBackHeight = 6;    //World height at the farthest point from the camera
        public float worldHeight = 5;

        //Clamps the vector to the area
        public Vector3 ClampToBounds(Vector3 inputVector) {
            // Leaves y unchanged and clamps inclusively, so a clamped point on an edge still fails
            // IsInWorldBounds, which uses strict comparisons.
            return new Vector3(Mathf.Clamp(inputVector.x, worldMin.x, worldMax.x), inputVector.y, Mathf.Clamp(inputVector.z, worldMin.y, worldMax.y));
        }

    //Draw debug boundaries
    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;

        Vector2 size = new Vector2(worldMax.x - worldMin.x, worldMax.y - worldMin.y);

        // Centers the box on the play area, spanning from the ground up to worldHeight.
        Vector3 pos = new Vector3(worldMin.x + 0.5f * size.x, 0.5f * worldHeight, worldMin.y + 0.5f * size.y);
        Vector3 box = new Vector3(size.x, worldHeight, size.y);
        Gizmos.DrawWireCube(pos, box);

        Vector3 posGround = new Vector3((groundMin.x + groundMax.x) * 0.5f, 0.0f, (groundMin.y + groundMax.y) * 0.5f);
        Vector3 boxGround = new Vector3(groundMax.x - groundMin.x, 0.0f, groundMax.y - groundMin.y);
        Gizmos.DrawWireCube(posGround, boxGround);

        // DrawRay takes a direction, so the second vector is an offset from the start, not an end
        // point.
        Vector3 startHeight = new Vector3(0.0f, cloudFrontHeight, worldMin.y);
        Vector3 endHeight = new Vector3(0.0f, cloudBackHeight - cloudFrontHeight, worldMax.y);
        Gizmos.DrawRay(startHeight, endHeight);
    }

    public float GetCloudLayerBase() {
        float worldDeltaZ = worldMax.y - worldMin.y;
        // This is the fraction of the depth at which z is 0; with the defaults, 0 to 10, it is 0
        // and the base equals cloudFrontHeight, 2.
        float cameraWorldOffsetZ = (0 - worldMin.y) / worldDeltaZ;

        return cloudFrontHeight + cameraWorldOffsetZ * (cloudBackHeight - cloudFrontHeight);
    }

    public float GetCloudLayerGradient() {
        // The defaults give (6 - 2) / 10 = 0.4, so GetCloudLayerHeight(5) = 2 + 5 × 0.4 = 4.
        return (cloudBackHeight - cloudFrontHeight) / (worldMax.y - worldMin.y);
    }

    public float GetCloudLayerHeight(float z) {
        return GetCloudLayerBase() + z * GetCloudLayerGradient();
    }

    public bool IsInWorldBounds(Vector3 position) {
        return position.x > worldMin.x && position.x < worldMax.x && position.z > worldMin.y && position.z < worldMax.y;
    }
}
