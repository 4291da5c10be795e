using System.Collections.Generic;
using System.Linq;
using Cloud;
using UnityEngine;
using Xunit;

/// <summary>
/// The sky over the pasture, played as a player plays it: clouds dragged together and shaken
/// apart, rain and lightning held over what lies below, the day and the weather passing.
/// </summary>
public class WeatherTests
{
	// A cloud of the size drifts by over the point on the ground, at the cloud layer's height.
	static CloudData CloudOver(Vector3 ground, int size)
	{
		// The cloud takes the ground point's x and z, but its height comes from the cloud layer at
		// that z, so the ground point's own y is dropped.
		Vector3 at = new Vector3(ground.x, GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(ground.z), ground.z);
		CloudData cloud = GlobalGameObjects.CloudMaster.CreateCloud(at, size).GetComponent<CloudData>();
		// One frame runs after the cloud is made and before it is returned, so the first touch in
		// each test falls on a cloud that has already been through an update.
		EngineLoop.RunFrame();
		return cloud;
	}

	// The middle of the screen's ground, where no button lies over what is there.
	static Vector3 Middle()
	{
		// The point lies at the camera's x and at z 3, and its y is then replaced by the ground
		// height there, so the point sits on the ground wherever the camera stands.
		Vector3 middle = new Vector3(Camera.main.transform.position.x, 0f, 3f);
		middle.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(middle);
		return middle;
	}

	// A finger holds the cloud over what lies below for the frames, following it, and lifts.
	static void HoldOver(CloudData cloud, Transform below, int frames)
	{
		Input.BeginTouch(0, SheepTests.OnScreen(cloud.transform.position));
		// A frame runs after each change to the touch (begin, every move, end), so the game sees
		// the press, each position and the release in separate frames.
		EngineLoop.RunFrame();
		for (int i = 0; i < frames; i++)
		{
			// The target is worked out again each frame, keeping the cloud's current height but
			// taking the x and z of what lies below, so the finger follows a target that moves.
			Input.MoveTouch(0, SheepTests.OnScreen(new Vector3(below.position.x, cloud.transform.position.y, below.position.z)));
			EngineLoop.RunFrame();
		}
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	// A finger touches the cloud, moves by the steps, one a frame, and lifts.
	static void Move(CloudData cloud, Vector2 step, int frames)
	{
		Vector2 at = SheepTests.OnScreen(cloud.transform.position);
		Input.BeginTouch(0, at);
		EngineLoop.RunFrame();
		for (int i = 0; i < frames; i++)
		{
			// The steps add up, so after the given number of frames the finger has moved step
			// times frames from where it started.
			at += step;
			Input.MoveTouch(0, at);
			EngineLoop.RunFrame();
		}
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// Counts the objects of the type now in the pasture, so a test can compare counts taken before
	/// and after.
	/// </summary>
	static int InPasture(ObjectPool.ObjectType type)
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(type).Count;
	}

	[Fact]
	public void CloudDraggedOntoAnotherMergesIntoARainCloudAndAShakeSplitsIt()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			CloudData cloud = CloudOver(Middle() + new Vector3(-2f, 0f, 0f), 8);
			CloudData other = CloudOver(Middle() + new Vector3(2f, 0f, 0f), 8);
			Vector2 way = SheepTests.OnScreen(other.transform.position) - SheepTests.OnScreen(cloud.transform.position);

			// Twenty steps, each one twentieth of the on-screen gap between the clouds, end the
			// finger on the other cloud's screen point.
			Move(cloud, way / 20f, 20);

			// Two clouds of 8 are expected to become one of 16, which falls in the rain category,
			// while the other cloud leaves the pasture.
			Assert.Equal(16, cloud.size);
			Assert.Equal(SizeCategory.kRain, cloud.category);
			Assert.DoesNotContain(other.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud));

			// Once the merge has settled, the finger shakes it right and left.
			EngineLoop.RunFrames(30);
			Vector2 at = SheepTests.OnScreen(cloud.transform.position);
			Input.BeginTouch(0, at);
			EngineLoop.RunFrame();
			for (int i = 0; i < 8; i++)
			{
				// (i / 2) % 2 gives 0, 0, 1, 1, 0, 0, 1, 1, so the x offsets run +30, +60, +30, 0,
				// +30, +60, +30, 0: two swings of 60 pixels each way that end where the shake
				// began.
				at.x += (i / 2) % 2 == 0 ? 30f : -30f;
				Input.MoveTouch(0, at);
				EngineLoop.RunFrame();
			}
			Input.EndTouch(0);
			EngineLoop.RunFrame();

			// The parts keep the cloud's id and its size between them.
			List<CloudData> parts = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud).ConvertAll(x => x.GetComponent<CloudData>()).FindAll(x => x.cloudId == cloud.cloudId);
			Assert.True(parts.Count > 1);
			Assert.Equal(16, parts.Sum(x => x.size));
		}
	}

	[Fact]
	public void RainCloudHeldOverTheSheepDrenchesItAndOverBareGroundLeavesAPuddle()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game);
			SheepTests.ToTheMiddle(sheep);
			// The heat is read before the rain, so the test can check that the rain lowers it.
			float heat = sheep.heat.value;
			CloudData cloud = CloudOver(sheep.transform.position, 16);

			HoldOver(cloud, sheep.transform, 180);

			Assert.True(sheep.GetComponent<SheepRainTarget>().isDrenched);
			Assert.True(sheep.heat.value < heat);
			// While the sheep is under the rain, no puddle is expected to form.
			Assert.Equal(0, InPasture(ObjectPool.ObjectType.kPuddlePuddle));

			CloudData other = CloudOver(Middle() + new Vector3(-4f, 0f, 2f), 16);
			// This finger presses and stays still for 120 frames without moving, and that is
			// enough to make the cloud rain over bare ground.
			Input.BeginTouch(0, SheepTests.OnScreen(other.transform.position));
			EngineLoop.RunFrames(120);
			Input.EndTouch(0);
			EngineLoop.RunFrame();

			GameObject puddle = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
			// With a precision of 1, the puddle's x needs to match the cloud's x only once both
			// are rounded to one decimal place.
			Assert.Equal(other.transform.position.x, puddle.transform.position.x, 1);
		}
	}

	[Fact]
	public void RainPutsTheCampfireOutAndLightningLightsItAgain()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			FireController fire = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropCampfire, 0, false, true, Middle()).GetComponent<FireController>();
			EngineLoop.RunFrame();
			// The campfire is only checked after a frame has run, and it is expected to be burning
			// when placed.
			Assert.True(fire.fireIsActive);

			HoldOver(CloudOver(fire.transform.position, 16), fire.transform, 240);
			Assert.False(fire.fireIsActive);

			// A thunder cloud drifts over it and the finger taps it.
			CloudData thunder = CloudOver(fire.transform.position, 32);
			// A tap is used here rather than a drag, and 15 frames give the strike time to land.
			game.Tap(SheepTests.OnScreen(thunder.transform.position));
			EngineLoop.RunFrames(15);

			Assert.True(fire.fireIsActive);
		}
	}

	[Fact]
	public void LightningFromATappedThunderCloudShearsAndHurtsTheSheepBelow()
	{
		using (GameSession game = new GameSession())
		{
			FlockSheep sheep = SheepTests.Play(game);
			SheepTests.ToTheMiddle(sheep);
			WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
			// The wool size and the health are read before the strike, so each can be checked for
			// a drop afterwards.
			WoolSizeController.WoolSize size = wool.GetWoolSize();
			float health = sheep.health.value;
			CloudData thunder = CloudOver(sheep.transform.position, 32);
			Assert.Equal(SizeCategory.kThunder, thunder.category);

			game.Tap(SheepTests.OnScreen(thunder.transform.position));
			EngineLoop.RunFrames(15);

			Assert.True(wool.GetWoolSize() < size);
			// A single strike is expected to leave exactly one piece of wool in the pasture.
			Assert.Equal(1, InPasture(ObjectPool.ObjectType.kDefaultResourceWool));
			Assert.True(sheep.health.value < health);
		}
	}

	[Fact]
	public void LightningStrikesWoodFromATreePetalsFromAFlowerAndBurnsAMushroom()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			GameObject tree = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTree, 0, false, true, Middle() + new Vector3(-4f, 0f, 0f));
			GameObject flower = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableFlower, 0, false, true, Middle());
			GameObject mushroom = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, false, true, Middle() + new Vector3(4f, 0f, 0f));
			// Wood and petals are counted before any strike, so the checks below measure only what
			// the lightning drops.
			int wood = InPasture(ObjectPool.ObjectType.kDefaultResourceWood);
			int petals = InPasture(ObjectPool.ObjectType.kDefaultResourcePetal);

			foreach (GameObject target in new GameObject[] { tree, flower, mushroom })
			{
				// Each target gets its own thunder cloud and a tap, then 30 frames to settle
				// before the next one.
				CloudData thunder = CloudOver(target.transform.position, 32);
				game.Tap(SheepTests.OnScreen(thunder.transform.position));
				EngineLoop.RunFrames(30);
			}

			// The tree must drop exactly one piece of wood, the flower any number of petals above
			// the count taken before, and the mushroom must be gone from the pasture.
			Assert.Equal(wood + 1, InPasture(ObjectPool.ObjectType.kDefaultResourceWood));
			Assert.True(InPasture(ObjectPool.ObjectType.kDefaultResourcePetal) > petals);
			Assert.DoesNotContain(mushroom, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableMushroom));
		}
	}

	[Fact]
	public void AfterTheCampfireTutorialTheDayTurnsToNightAndANewDayIsCounted()
	{
		using (GameSession game = new GameSession())
		{
			// The session starts past the campfire tutorial, which is the case where the day is
			// expected to run on into night.
			SheepTests.Play(game, "TutorialCampfire");
			DayController day = GlobalGameObjects.DayController;
			Assert.False(day.IsNight());
			// The game was saved just before midnight.
			day.timeValue = 0.995f;

			// Starting from 0.995, sixty frames carry the time past 1, and it wraps to under 0.01.
			// It is then night, and the GameDays statistic reads "1".
			EngineLoop.RunFrames(60);

			Assert.True(day.IsNight());
			Assert.True(day.timeValue < 0.01f);
			Assert.Equal("1", GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.GameDays));
		}
	}

	[Fact]
	public void BeforeTheCampfireTutorialTheDayStopsAtDusk()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			DayController day = GlobalGameObjects.DayController;
			day.timeValue = 0.74f;

			// Starting from 0.74, the time is expected to stop exactly at maxTutorialDayTime
			// within 150 frames and not turn to night.
			EngineLoop.RunFrames(150);

			Assert.Equal(day.maxTutorialDayTime, day.timeValue);
			Assert.False(day.IsNight());
		}
	}

	[Fact]
	public void OnceItsTimeIsUpTheWeatherChangesItsCloudsAndWindAndTheCloudsDriftWithTheWind()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game, "TutorialThunderCloud");
			WeatherController weather = Object.FindObjectOfType<WeatherController>();
			Assert.Equal(WeatherController.WeatherCondition.kNormal, weather._currentWeatherCondition);
			// Setting the timer to zero makes the change fall due on the next frame.
			weather._timeToWeatherChange = 0f;

			EngineLoop.RunFrame();

			// The settings are looked up by the weather condition's integer value.
			WeatherSettings settings = weather.weatherSettings[(int)weather._currentWeatherCondition];
			Assert.NotEqual(WeatherController.WeatherCondition.kNormal, weather._currentWeatherCondition);
			// The target cloud count is the rounded product of the weather's cloudFactor and the
			// default amount. For example, a factor of 0.5 over a default of 10 gives 5.
			Assert.Equal(Mathf.RoundToInt(settings.cloudFactor * CloudDensityController.DEFAULT_CLOUD_AMOUNT), GlobalGameObjects.CloudDensityController.cloudTargetAmount);
			Assert.Equal(settings.maxWindSpeed, GlobalGameObjects.CloudMaster.maxWindForce);

			// A wind as strong as the weather lets it blow: at the weakest wind a cloud does not
			// reach the least speed it moves at. The drought's wind, the weakest weather's, takes
			// it there in about six seconds.
			CloudMaster master = GlobalGameObjects.CloudMaster;
			// The wind starts at full strength, blowing in the negative direction.
			master.windForce = -master.maxWindForce;
			CloudData cloud = CloudOver(Middle(), 4);
			float x = cloud.transform.position.x;
			EngineLoop.RunFrames(240);
			// After 240 frames, the wind's strength must lie between the minimum and maximum wind
			// force, and the cloud must have moved in the direction the wind now blows.
			Assert.InRange(Mathf.Abs(master.windForce), master.minWindForce, master.maxWindForce);
			Assert.Equal(Mathf.Sign(master.windForce), Mathf.Sign(cloud.transform.position.x - x));
		}
	}

	[Fact]
	public void BeforeTheThunderCloudTutorialTheWeatherStaysAsItIs()
	{
		using (GameSession game = new GameSession())
		{
			SheepTests.Play(game);
			WeatherController weather = Object.FindObjectOfType<WeatherController>();
			// The timer is due, but before the thunder cloud tutorial the weather stays normal and
			// the timer is set running again.
			weather._timeToWeatherChange = 0f;

			EngineLoop.RunFrame();

			Assert.Equal(WeatherController.WeatherCondition.kNormal, weather._currentWeatherCondition);
			Assert.True(weather._timeToWeatherChange > 0f);
		}
	}
}
