using System;
using UnityEngine;
using Xunit;

/// <summary>
/// A sheep built from its real components. Its body (mover, animation, wool, input) stays disabled:
/// those need the sheep prefab's parts and data, so the test puts the sheep where it walks to.
/// </summary>
public class SheepPlanTests : IDisposable
{
	GameObject mManagers;
	GameObject mSheep;
	FlockSheep mFlockSheep;
	PlanController mPlanController;

	public SheepPlanTests()
	{
		mManagers = new GameObject("Managers");
		TutorialSystem tutorials = mManagers.AddComponent<TutorialSystem>();
		mManagers.AddComponent<WorldConstraints>();
		EngineLoop.RunFrames(1);
		// Needs go below -50 only after these tutorials.
		tutorials.tutorialStates = "TutorialSplitClouds,kStateDone;\nTutorialTree,kStateDone;\n";

		mSheep = new GameObject("Sheep");
		GameObject head = new GameObject("Head");
		head.AddComponent<SheepPartHead>();
		head.transform.parent = mSheep.transform;
		new GameObject("HeadSprite").transform.parent = head.transform;
		mSheep.AddComponent<Animator>();
		mFlockSheep = mSheep.AddComponent<FlockSheep>();
		mFlockSheep.food = new CriticalSheepValue();
		mFlockSheep.water = new CriticalSheepValue();
		mFlockSheep.heat = new HeatSheepValue();
		mFlockSheep.poison = new PoisonSheepValue();
		mFlockSheep.health = new HealthSheepValue();
		mFlockSheep.love = new SheepValue();
		mFlockSheep.energy = new EnergySheepValue();
		mFlockSheep.playValue = new PlaySheepValue();
		mSheep.AddComponent<SheepEventController>();
		mSheep.AddComponent<WoolSizeController>().enabled = false;
		mSheep.AddComponent<ModularInputHandler>().enabled = false;
		mSheep.AddComponent<SheepMover>().enabled = false;
		mSheep.AddComponent<SheepAnimationController>().enabled = false;
		mSheep.AddComponent<SheepStateMachine>();
		mPlanController = mSheep.AddComponent<PlanController>();
		EngineLoop.RunFrames(1);
		// The needs stay where the test puts them.
		mFlockSheep.enabled = false;
	}

	public void Dispose()
	{
		UnityEngine.Object.DestroyImmediate(mSheep);
		UnityEngine.Object.DestroyImmediate(mManagers);
	}

	[Theory]
	[InlineData(FlockSheep.Needs.kEat, typeof(PlanEatFood))]
	[InlineData(FlockSheep.Needs.kDrink, typeof(PlanDrinkWater))]
	[InlineData(FlockSheep.Needs.kHeat, typeof(PlanFindHeat))]
	[InlineData(FlockSheep.Needs.kEnergy, typeof(PlanSleep))]
	[InlineData(FlockSheep.Needs.kPlay, typeof(PlanPlayWithToy))]
	public void SheepWithALowNeedPicksItsPlan(FlockSheep.Needs need, Type planType)
	{
		Array.Find(mFlockSheep.GetSheepValues(), x => x.need == need).value = -90f;

		mPlanController.DecideNewPlan();

		Assert.IsType(planType, mPlanController.GetCurrentPlan());
	}

	[Fact]
	public void HungrySheepWalksToTheGrassAndEatsIt()
	{
		GameObject grass = new GameObject("Grass");
		grass.transform.parent = mManagers.transform;
		grass.layer = LayerMask.NameToLayer("Items");
		grass.transform.position = new Vector3(2f, 0f, 1f);
		grass.AddComponent<SphereCollider>();
		Consumable food = grass.AddComponent<GrowingConsumable>();
		food.maxConsumeValue = 10f;
		food.consumeValue = 10f;
		food.foodFactor = 1f;
		mFlockSheep.food.value = -90f;

		mPlanController.DecideNewPlan();
		EngineLoop.RunFrames(1);
		StateMove move = Assert.IsType<StateMove>(mSheep.GetComponent<SheepStateMachine>().GetCurrentState());
		// Beside the grass on the sheep's side, at the offset of a consumable.
		Assert.True((move.target - new Vector3(1.35f, 0f, 0.9f)).sqrMagnitude < 0.0001f);
		mSheep.transform.position = move.target;
		EngineLoop.RunFrames(1);

		StateEating eating = Assert.IsType<StateEating>(mSheep.GetComponent<SheepStateMachine>().GetCurrentState());
		Assert.Same(food, eating.target);
	}
}
