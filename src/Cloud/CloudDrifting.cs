/*
 * Moves a cloud sideways under the CloudMaster's wind, accelerating up to a maximum speed and
 * braking above it. It lifts the cloud back when it sinks below the layer floor and removes it
 * once it drifts 7 units past either world edge. A velocity passed to SetVelocity before Start
 * replaces the wind-based start speed.
 */
using UnityEngine;

namespace Cloud
{
	[AddComponentMenu("CloudsAndSheep/Clouds/CloudDrifting")]
	public class CloudDrifting : MonoBehaviour, IResetable
	{
		private WorldConstraints mConstraints;
		private CloudMaster mMaster;

		private CloudDrifting.DriftDirection mDriftDirection;

		private float mFloatingVelocity;
		private bool mVelocityWasSet;

		private bool mStopMovement;

		private float mMinPosY;

		private CloudSizeController mCloudSizeCon;
		private ShadowMeshGenerator mShadowMeshGen;
		private CloudData mData;

		public enum DriftDirection
		{
			kLeft,
			kRight
		}

		public void SetVelocity(float v)
		{
			mFloatingVelocity = v;
			mVelocityWasSet = true;
		}

		public void ForceStop()
		{
			mStopMovement = true;
		}
		
		public float GetVelocity()
		{
			return mFloatingVelocity;
		}

		void Start()
		{
			mConstraints = GlobalGameObjects.WorldConstraints;
			mMaster = GlobalGameObjects.CloudMaster;
			mData = GetComponent<CloudData>();

			float layerBase = mConstraints.GetCloudLayerBase();
			float layerGradient = mConstraints.GetCloudLayerGradient();
			
			// Lowest allowed y, taken from the layer line at worldMin.y.
			mMinPosY = layerGradient * mConstraints.worldMin.y + layerBase;

			if(!mVelocityWasSet)
			{
				if(mCloudSizeCon == null)
					mCloudSizeCon = GetComponent<CloudSizeController>();

				int size = mCloudSizeCon.GetSize();

				float velocity = 0.1f;
				if(mMaster != null && size > 0)
				{
					// Smaller clouds start faster: size 4 gives 0.0125 times the wind force.
					float velocityFactor = 0.01f + 0.01f / size; 
					velocity = velocityFactor * mMaster.windForce;
				}

				mFloatingVelocity = velocity;
			}
		}

		void Update()
		{
			if(mStopMovement)
			{
				// ForceStop skips exactly one frame of movement.
				mStopMovement = false;
				return;
			}

			if(mData.userControlled)
				return;

			if(mConstraints == null)
				mConstraints = GlobalGameObjects.WorldConstraints;
			if(mMaster == null)
				mMaster = GlobalGameObjects.CloudMaster;

			float maxSpeed = mMaster.GetCloudMaxSpeed();
			if(Mathf.Abs(mFloatingVelocity) < maxSpeed)
			{
				float velocityFactor = 0.02f;

				if(mCloudSizeCon == null)
					mCloudSizeCon = GetComponent<CloudSizeController>();

				int size = mCloudSizeCon.GetSize();
				// Added once per frame rather than scaled by deltaTime; size 1 adds 0.002 times
				// the wind force.
				velocityFactor = 0.001f + 0.001f / size; 

				mFloatingVelocity += velocityFactor * mMaster.windForce;
			}
			else
			{
				// Each frame removes cloudBrakeForce as a fraction of the velocity.
				mFloatingVelocity = mFloatingVelocity - ( mFloatingVelocity * mMaster.cloudBrakeForce );
			}

			Vector3 posDiff = Vector3.zero;

			Transform trans = transform;
			Vector3 pos = trans.position;

			if(Mathf.Abs (mFloatingVelocity) > mMaster.cloudMinSpeed)
			{
				posDiff.x += mFloatingVelocity * Time.deltaTime;

				if(mShadowMeshGen == null)
					mShadowMeshGen = GetComponent<ShadowMeshGenerator>();

				mShadowMeshGen.SetDirty();
			}

			if(!mData.userControlled && pos.y < mMinPosY)
			{
				float deepDist = mMinPosY - pos.y;
				// Lift grows with depth below the floor: 0.5 under rises at 8 units per second.
				posDiff.y += 16 * deepDist * Time.deltaTime;
			}

			float horizonLimitation = 7f;
			if(pos.x > mConstraints.worldMax.x + horizonLimitation || pos.x < mConstraints.worldMin.x - horizonLimitation)
			{
				// Removal does not stop this frame's move below.
				mMaster.RemoveCloud(gameObject);
			}

			if(posDiff.sqrMagnitude > 0)
			{
				trans.position = trans.position + posDiff;
			}
		}

		public void Reset()
		{
			// Also marks the velocity as set, so a pending Start keeps zero.
			SetVelocity(0f);
		}
	}
}
