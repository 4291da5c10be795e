/*
 * Exposes the cloud's position, size, drift velocity and tap-achievement flag as SaveGameValue
 * properties, each reading from or writing to the matching component on the same object so that
 * the save system can store and restore them.
 */
using UnityEngine;

namespace Cloud
{
    public class SaveLoadCloud : MonoBehaviour, ISavegameSerializeable
    {
        [SaveGameValue]
        public Vector3 CloudPosition
        {
            get
            {
                return transform.position;
            }
            set
            {
                transform.position = value;
            }
        }

        [SaveGameValue]
        public int Size
        {
            get
            {
                return GetComponent<CloudData>().size;
            }
            set
            {
                // Size is read from CloudData but restored through CloudSizeController.SetSize
                // rather than written to the data field directly.
                GetComponent<CloudSizeController>().SetSize(value);
            }
        }
        [SaveGameValue]
        public float Velocity
        {
            get
            {
                return GetComponent<CloudDrifting>().GetVelocity();
            }
            set
            {
                GetComponent<CloudDrifting>().SetVelocity(value);
            }
        }
        [SaveGameValue]
        public bool TapAchievementTriggered
        {
            get
            {
                return GetComponent<CloudData>().tapAchievementTriggered;
            }
            set
            {
                GetComponent<CloudData>().tapAchievementTriggered = value;
            }
        }

        public void OnLoad()
        {
            
        }
    }
}
