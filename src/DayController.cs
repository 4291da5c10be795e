/*
 * Runs a looping day cycle. Each frame it advances a day fraction, maps it through a sun curve,
 * and pushes the result into the global saturation value, the sky material's two gradient colours,
 * the sun-and-moon rotation, the star alpha and an on-screen clock. Start must run first, because
 * it fetches the world constraints and the SunAndMoon transform that CreateSky, CreateStars and
 * Update depend on. The static dayTimeValue and sunChanged publish the current curve value to
 * other components; the shadow generator, for example, scales shadow opacity by it.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/World/DayController")]
public class DayController : MonoBehaviour, ISavegameSerializeable
{
	public CCText textboxLabel = null;
	public Gradient skyGradientTop = null;
	public Gradient skyGradientBottom = null;
	/// <summary>
	/// Maps the day fraction in timeValue to a daylight value. On this curve, 0.5 is treated as the
	/// sunrise and sunset threshold, and 0.3 or less counts as night.
	/// </summary>
	public AnimationCurve sunPosition = null;
	public Material starMaterial = null;
	public Material skyMaterial = null;
	public float skyHeight = 0.0f;
	public float skyHeightOffset = 0.0f;
	/// <summary>
	/// Fraction of skyHeight, measured up from the bottom edge, over which the sky texture's v
	/// coordinate runs from 1 to 0; above that band v stays at 0.
	/// </summary>
	public float skyFadePercentage = 0f;
    /// <summary>
    /// Seconds per full day. Update adds deltaTime / dayDuration, so at 300 one day lasts five
    /// minutes of game time.
    /// </summary>
    public float dayDuration = 300f;

	Transform sun = null;
	WorldConstraints mConstraints = null;

	/// <summary>
	/// Fraction of the day, kept below 1 by the wrap in Update; 0.5 shows as 12:00 on the clock.
	/// </summary>
	float _timeValue = 0.5f;	
	public int starsAmount = 50;
	GameObject mStarContainer = null;
	Color mStarColor = Color.white;

    /// <summary>
    /// Last sun-curve value applied, held in a static so other components can read it without a
    /// reference to this object.
    /// </summary>
    public static float dayTimeValue { get; private set; }
    /// <summary>
    /// True only on frames where the sun-curve value changed.
    /// </summary>
    public static bool sunChanged { get; private set; }
    /// <summary>
    /// Ceiling for timeValue while the campfire tutorial is still available; Start sets it to 0.75,
    /// which is 18:00 on the clock.
    /// </summary>
    public float maxTutorialDayTime { get; private set; }

    [SaveGameValue]
	public float timeValue
	{
		get
		{
			return _timeValue;
		}
		set
		{
			_timeValue = value;
		}
	}

    /// <summary>
    /// Day fractions where the sun curve crosses 0.5, computed once in Start.
    /// </summary>
    public float sunRise { get; private set; }
    public float sunSet { get; private set; }

    /// <summary>
    /// Curve value from the previous frame, compared with the new one so the sky and sun work runs
    /// only on a change.
    /// </summary>
    float mOldDayValue = 0f;

    void Start()
	{
		dayTimeValue = 0.5f;
        maxTutorialDayTime = 0.75f;
        sunChanged = true;

        // Must be set before CreateSky, which sizes the sky plane and star field from these
        // constraints.
        mConstraints = GlobalGameObjects.WorldConstraints;
		// Accessing .transform on a failed Find throws, so the scene needs an object named
		// SunAndMoon.
		sun = GameObject.Find("SunAndMoon").transform;
		CreateSky();

        sunRise = GetTimeForSunChange(true);
        sunSet = GetTimeForSunChange(false);
    }

	/// <summary>
	/// Finds where the sun curve crosses 0.5 by halving steps. It starts at 0.25 for sunrise or
	/// 0.75 for sunset, moves by 0.125, then 0.0625 and so on, and stops once the curve is within
	/// 0.01 of 0.5 or after 20 steps, returning the last time tried either way. For example, if the
	/// curve reads 0.3 at 0.25, the sunrise search moves to 0.375.
	/// </summary>
	float GetTimeForSunChange(bool sunRise)
	{
		float startTime = sunRise ? 0.25f : 0.75f;
		float delta = 0.125f;
		float dayDate = 0.5f;
		float epsilon = 0.01f;
		
		for (int i = 0; i < 20; i++)
		{
			float value = sunPosition.Evaluate(startTime);
	
			if (Mathf.Abs(value - dayDate) < epsilon)
			{
				break;
			}
			
			if (sunRise)
			{
				// This branches on the curve value against the 0.5 target to choose the step
				// direction.
				startTime = value > dayDate ? (startTime - delta) : (startTime + delta);
			}
			else
			{
				// Opposite direction to sunrise: a value above 0.5 moves the guess later, which
				// matches a curve falling through 0.5 here.
				startTime = value > dayDate ? (startTime + delta) : (startTime - delta);
			}
			delta *= 0.5f;
		}
		
		return startTime;
	}
	
	/// <summary>
	/// Builds a vertical sky plane from three rows of two vertices (bottom edge, fade line, top
	/// edge) forming two quads, then creates the star field. The plane is centred on the ground's x
	/// span, is 60 units wider than it, and sits at depth worldMax.y + 60.
	/// </summary>
	void CreateSky()
	{    
		// Create Mesh
		Mesh mesh = new Mesh();
		mesh.name = "SkyMesh";

		Vector3 plane_position = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
		                                     skyHeightOffset,
		                                     mConstraints.worldMax.y + 60.0f);

		Vector3 plane_scale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60.0f,
		                                  skyHeight,
		                                  0.0f);

		// Create triangles
		Vector3[] vertices = new Vector3[6];
		vertices[0] = new Vector3(plane_position.x - plane_scale.x * 0.5f, plane_position.y - plane_scale.y * 0.5f, plane_position.z);
		vertices[1] = new Vector3(plane_position.x + plane_scale.x * 0.5f, plane_position.y - plane_scale.y * 0.5f, plane_position.z);
		// Fade line: with skyHeight 20 and skyFadePercentage 0.25, it sits at centre minus 20 ×
		// 0.25, which is 5 units above the bottom edge.
		vertices[2] = new Vector3(plane_position.x - plane_scale.x * 0.5f, plane_position.y - plane_scale.y * (0.5f - skyFadePercentage), plane_position.z);
		vertices[3] = new Vector3(plane_position.x + plane_scale.x * 0.5f, plane_position.y - plane_scale.y * (0.5f - skyFadePercentage), plane_position.z);
		vertices[4] = new Vector3(plane_position.x - plane_scale.x * 0.5f, plane_position.y + plane_scale.y * 0.5f, plane_position.z);
		vertices[5] = new Vector3(plane_position.x + plane_scale.x * 0.5f, plane_position.y + plane_scale.y * 0.5f, plane_position.z);

		Vector2[] uv = new Vector2[6];
		// The bottom row gets v = 1 and both upper rows get v = 0, so the texture's gradient spans
		// only the fade band and the area above shows its v = 0 edge.
		uv[0] = new Vector2(0.0f, 1.0f);
		uv[1] = new Vector2(1.0f, 1.0f);
		uv[2] = new Vector2(0.0f, 0.0f);
		uv[3] = new Vector2(1.0f, 0.0f);
		uv[4] = new Vector2(0.0f, 0.0f);
		uv[5] = new Vector2(1.0f, 0.0f);

		int[] triangles = new int[12];
		triangles[0] = 0;
		triangles[1] = 2;
		triangles[2] = 3;

		triangles[3] = 0;
		triangles[4] = 3;
		triangles[5] = 1;

		triangles[6] = 2;
		triangles[7] = 4;
		triangles[8] = 5;

		triangles[9] = 2;
		triangles[10] = 5;
		triangles[11] = 3;

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();


		GameObject plane = new GameObject("Sky");
		plane.transform.position = Vector3.zero;

		MeshFilter mshFtr = plane.AddComponent<MeshFilter>();
		mshFtr.mesh = mesh;

		MeshRenderer mshRdr = plane.AddComponent<MeshRenderer>();
		mshRdr.material = skyMaterial;

		CreateStars();
	}

	/// <summary>
	/// UpdateStars writes alpha directly into starMaterial, so the colour captured in CreateStars
	/// is written back here, and the global saturation is reset to 0.
	/// </summary>
	void OnDestroy()
	{
		starMaterial.color = mStarColor;
		Shader.SetGlobalFloat("_Saturation", 0.0f);
	}

	void Update()
	{
        timeValue += Time.deltaTime / dayDuration;
		// While the campfire tutorial is still available, the day is held at maxTutorialDayTime,
		// so the clock cannot pass 18:00.
		if (timeValue > maxTutorialDayTime
           && TutorialSystem.GetInstance().GetTutorialState<TutorialCampfire>() == Tutorial.TutorialState.kStateAvailable)
		{
		    timeValue = maxTutorialDayTime;
		}

		float time = sunPosition.Evaluate(timeValue);
		// Exact comparison: everything below runs only when the curve output changed, so it stops
		// while timeValue is held at the tutorial limit.
		if (time != mOldDayValue)
		{
		    mOldDayValue = time;
            // shaderTime = 1 − curve value; a curve value of 0.8 gives 0.2. This single number
            // picks both gradient colours and the global saturation.
            float shaderTime = 1.0f - time;


		    Shader.SetGlobalFloat("_Saturation", shaderTime);
            skyMaterial.SetColor("_PrimaryColor", skyGradientTop.Evaluate(shaderTime));
            skyMaterial.SetColor("_SecondaryColor", skyGradientBottom.Evaluate(shaderTime));


		    if (sun != null)
		    {
		        float angle = 0;
		        // Before midday the angle climbs from 90 as the curve rises; after midday it runs
		        // the other way. The Lerp factor is half the curve value, so a curve value of 0.5
		        // in the morning gives 0.25 × 359.99 + 90 ≈ 180.
		        if (timeValue < 0.5f)
		        {
		            angle = Mathf.Lerp(0.0f, 359.99f, time*0.5f) + 90.0f;
		        }
		        else
		        {
		            angle = Mathf.Lerp(359.99f, 0.0f, time*0.5f) + 90.0f;
		        }

		        sun.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

		        // Hides the sun object when its z angle rounds to 90 or 270 degrees. This includes
		        // a curve value of 0, where the angle is 90.
		        if (Mathf.Round(Mathf.Abs(sun.rotation.eulerAngles.z - 180.0f)) == 90)
		        {
		            for (int i = 0; i < sun.childCount; i++)
		            {
		                sun.gameObject.SetActive(false);
		            }
		        }
		        else
		        {
		            for (int i = 0; i < sun.childCount; i++)
		            {
		                sun.gameObject.SetActive(true);
		                // Each child spins about its own z axis at 40 degrees per second,
		                // independent of the day rotation.
		                sun.GetChild(i).Rotate(0.0f, 0.0f, -40.0f*Time.deltaTime);
		            }
		        }
		    }

		    // Star alpha = (shaderTime − 0.5) / 0.5. A curve value of 0.2 gives shaderTime 0.8 and
		    // alpha 0.6; any curve value of 0.5 or more gives 0 or less, which hides the stars.
		    if (starsAmount > 0 && dayTimeValue != time)
		    {
		        UpdateStars((shaderTime - 0.5f)/0.5f);
		    }

		    sunChanged = true;
		    dayTimeValue = time;
		}
        else
        {
            sunChanged = false;
        }

		// Subtracting 1 rather than resetting carries any overshoot into the next day; each wrap
		// counts one finished game day in the statistics.
		if (timeValue >= 1.0f)
		{
		    timeValue -= 1;
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.GameDays, 1.0f);
		}

		UpdateUI();
	}

	public bool IsNight()
	{
		// Night is a curve value of 0.3 or below, evaluated fresh from timeValue rather than read
		// from dayTimeValue.
		return sunPosition.Evaluate(timeValue) <= 0.3f;
	}

	/// <summary>
	/// Scatters starsAmount copies of one small ellipse mesh at depth worldMax.y + 50. They spread
	/// across the ground span plus 30 units on each side, with y between −8 and 5, and are merged
	/// into a single mesh on the Stars object so they draw with one material.
	/// </summary>
	void CreateStars()
	{
		mStarContainer = new GameObject();
		mStarContainer.transform.position = Vector3.zero;
		mStarContainer.name = "Stars";

		Vector3 starPostion = new Vector3(0, 0, mConstraints.worldMax.y + 50.0f);
		Vector3 starScale = Vector3.zero;

		CachedMesh starMesh = new CachedMesh(string.Empty);
		Ellipse.CreateEllipse(8, 0.25f, 0.25f, ref starMesh);

		// Captures the material's starting colour; UpdateStars changes only its alpha, and
		// OnDestroy writes it back.
		mStarColor = starMaterial.color;

		List<CombineInstance> combines = new List<CombineInstance>();
		for (int i = 0; i < starsAmount; i++)
		{
			starPostion.x = Random.Range(mConstraints.groundMin.x - 30.0f, mConstraints.groundMax.x + 30.0f);
			starPostion.y = Random.Range(-8.0f, 5.0f);

			starScale = Vector3.one * Random.Range(0.25f, 0.4f);

			GameObject star = new GameObject();
			star.name = string.Format("Star_{0}", i);
			star.transform.position = starPostion;
			star.transform.localScale = starScale;
			star.transform.parent = mStarContainer.transform;
			star.transform.rotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);

			CombineInstance combine = new CombineInstance();
			combine.mesh = starMesh.mesh;
			// Each star's world matrix is baked into the combined vertices. This lines up because
			// the container sits at the origin with no rotation or scale.
			combine.transform = star.transform.localToWorldMatrix;
			combines.Add(combine);
		}

		MeshRenderer mshRdr = mStarContainer.AddComponent<MeshRenderer>();
		mshRdr.sharedMaterial = starMaterial;

		MeshFilter mshFtr = mStarContainer.AddComponent<MeshFilter>();
		mshFtr.mesh = new Mesh();
		mStarContainer.GetComponent<MeshFilter>().mesh.CombineMeshes(combines.ToArray(), true, true);

	}

	void UpdateStars(float value)
	{
		// A value above 0 shows the container and 0 or below hides it; SetActive is called only
		// when that state actually flips.
		mStarColor.a = value;
		starMaterial.color = mStarColor;
		if (mStarContainer.activeSelf == false && value > 0)
		{
			mStarContainer.SetActive(true);
		}
		else if (mStarContainer.activeSelf == true && value <= 0)
		{
			mStarContainer.SetActive(false);
		}
	}

	void UpdateUI()
	{
		if (textboxLabel == null)
		{
			return;
		}

		// Day fraction to clock: 0.7 × 1440 = 1008 minutes, which prints as 16:48.
		int totalMinutes = Mathf.RoundToInt(timeValue * 24.0f * 60.0f);
		int hour = totalMinutes / 60;
		int minutes = totalMinutes - (hour * 60);

		textboxLabel.Text = string.Format("Clock: {0:00}:{1:00}", hour, minutes);
	}

	public void OnLoad()
	{

	}

	void OnDrawGizmosSelected()
	{
		// Looked up again here because the editor can draw gizmos before Start has run.
		if (mConstraints == null)
		{
			mConstraints = GlobalGameObjects.WorldConstraints;
		}
		if (mConstraints == null)
		{
			return;
		}

		// Same plane and fade line as CreateSky, drawn as a wire box and a line for editing.
		Vector3 plane_position = new Vector3((mConstraints.groundMax.x + mConstraints.groundMin.x) * 0.5f,
		                                     skyHeightOffset,
		                                     mConstraints.worldMax.y + 60.0f);

		Vector3 plane_scale = new Vector3(mConstraints.groundMax.x - mConstraints.groundMin.x + 60.0f,
		                                  skyHeight,
		                                  0.0f);
		
		Gizmos.DrawWireCube(plane_position, plane_scale);

		Vector3 from = new Vector3(plane_position.x - plane_scale.x * 0.5f,
		                           plane_position.y - plane_scale.y * (0.5f - skyFadePercentage),
		                           plane_position.z);
		
		Vector3 to = new Vector3(plane_position.x + plane_scale.x * 0.5f,
		                         plane_position.y - plane_scale.y * (0.5f - skyFadePercentage),
		                         plane_position.z);
		
		Gizmos.DrawLine(from, to);
	}
}
