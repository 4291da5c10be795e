/*
 * Makes an object squash and stretch whenever it is tapped, clicked or pressed with a gamepad,
 * since every input hook calls TriggerBounce. For user input, TriggerBounce also sends the nearest
 * available PlanController within 2 units that can reach this Item off to fetch it, and plays the
 * optional sound group. The bounce itself is a linear tween whose callback UpdateScale rescales
 * the object and any mesh shadow, measured from the scale captured in Awake.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/BounceOnTap")]
public class BounceOnTap : IInputModule
{
	/// <summary>
	/// Captured in Awake, which runs before Start, so every bounce scales from the resting size;
	/// SetDefaultScale can replace it later.
	/// </summary>
	private Vector3 mDefaultScale = Vector3.zero;

	private MeshGenerator mMeshGenerator;

	private float shadowSizeY;
	private TweenComponent mTweenComponent;
	private float mBounceDuration;
	private float mBounceScale;

	public string soundGroup = string.Empty;
	
	protected override void Start()
	{
		base.Start();
		mMeshGenerator = gameObject.GetComponent<MeshGenerator>();
		if(mMeshGenerator != null) {
			shadowSizeY = mMeshGenerator.shadowSize.y;
		}
		mTweenComponent = GetComponent<TweenComponent>();
		if(mTweenComponent == null) {
			mTweenComponent = gameObject.AddComponent<TweenComponent>();
		}
	}
	
	void Awake() {
		mDefaultScale = transform.localScale;
	}
	
	public void TriggerBounce(bool byUserInteraction, float duration = 0.25f, float maxScale = 1.1f)
	{
		// Stops a bounce that is still running, so only one tween writes localScale at a time.
		StopAllCoroutines();
		
		mBounceDuration = duration;
		mBounceScale = maxScale;
		
		if(byUserInteraction)
		{
			Item item = GetComponent<Item>();
			if (item != null)
			{
				Collider[] cols = Physics.OverlapSphere(transform.position, 2f);
				PlanController pCtrl = null;
				float minDist = float.MaxValue;
				Vector3 aspiringPos = Vector3.zero;
	
				foreach(Collider col in cols) {
					PlanController pController = col.GetComponent<PlanController>();
					if(pController != null && pController.IsAvailable()) {
						float dist = (transform.position - pController.transform.position).sqrMagnitude;
						// Squared distances are enough for this comparison, and short-circuiting
						// means GetTargetPosition is only asked about controllers closer than the
						// best so far.
						if(dist < minDist && item.GetTargetPosition(pController, ref aspiringPos)) {
							minDist = dist;
							pCtrl = pController;
						}
					}
				}

				if (pCtrl != null)
				{
					pCtrl.InterruptPlan(new TargetedItem<Item>(item, aspiringPos));
				}
			}

			if(!string.IsNullOrEmpty(soundGroup)) {
				MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, transform.position);
			}

		}

		if(mMeshGenerator != null) {
			shadowSizeY  = mMeshGenerator.GetDefaultSize().y;
		}
		if(mTweenComponent == null) {
			mTweenComponent = gameObject.AddComponent<TweenComponent>();
		}
		
		mTweenComponent.destroyOnFinish = false;
		StartCoroutine(mTweenComponent.Run(new Tween[] {
			new TweenValueCustom(UpdateScale, mBounceDuration, Tween.TweenType.kTweenLinear)
		}));
	}
	
	private void UpdateScale(float value)
	{
		// The tween value goes from 0 to 1 and traces a cosine bump: with maxScale 1.1, value 0.5
		// gives 1 + 0.1 * 2 / 2 = 1.1, while values 0 and 1 give 1.0, so the object ends back at
		// its default size.
		float scale = 1.0f + (mBounceScale - 1.0f) * (1.0f - Mathf.Cos(value * 2 * Mathf.PI)) / 2;
		// X keeps its default scale; only Y and Z stretch.
		transform.localScale = new Vector3(1.0f * mDefaultScale.x, scale * mDefaultScale.y, scale * mDefaultScale.z);
		
		if(mMeshGenerator != null) {
			mMeshGenerator.shadowSize.y = scale * shadowSizeY;
			mMeshGenerator.SetDirty();
		}
	}
	
	public override void HitTouch( int fingerId )
	{
		TriggerBounce(true);
	}

	public override void HitControllerInput(int number)
	{
		TriggerBounce(true);
	}

	public override void HitMouseInput(int buttonNumber)
	{
		TriggerBounce(true);
	}

	public override bool GamePadBegin(int index)
	{
		TriggerBounce(true);
		return false;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		TriggerBounce(true);
		return false;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		TriggerBounce(true);
		return false;
	}
	public void SetDefaultScale(Vector3 scale)
	{
		mDefaultScale = scale;
	}
}
