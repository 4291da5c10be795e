/*
 * When the main camera is enabled and F1 or the Menu key is pressed, renders that camera offscreen
 * at the configured size, encodes the image as PNG and writes it into a per-day folder. Awake
 * copies the screen size only once, so later screen size changes are not picked up.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Attach this script to an object in the scene. Press the assigned keys to save a screenshot of the main camera at the specified location.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Camera/Screenshot")]
public class Screenshot : MonoBehaviour 
{
	public string fileLocation = "Screenshots";
	public string screenshotName = "screenshot";
	public bool deviceResolution = true;
	public int resWidth = 1920;
	public int resHeight = 1080;

	private KeyCode keyToTakeScreenshot = KeyCode.F1;
	
	void Awake()
	{
		if (deviceResolution)
		{
			resWidth = Screen.width;
			resHeight = Screen.height;
		}
	}
	
	private string GetFilepath()
	{
		if (Application.isEditor)
		{
			return Application.dataPath;
		}
		else
		{
			return Application.persistentDataPath;
		}
	}
	
	private string GetScreenshotName()
	{
		string path = string.Empty;
		// The "/../" puts the folder one level above the data path.
		path += GetFilepath() + "/../";
		path += fileLocation + "/";
		path += DateTime.Now.ToString("MMM_dd") + "/";
		
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		string filename = string.Empty;
		filename += screenshotName + "_";
		// Names only go down to the second, so two captures within the same second write to the
		// same file.
		filename += DateTime.Now.ToString("HH-mm-ss") + ".png";
		
		return path + filename;
	}
	
	private void LateUpdate()
	{
		if (Camera.main.enabled)
		{
			if (Input.GetKeyDown(keyToTakeScreenshot) || Input.GetKeyDown(KeyCode.Menu))
			{
				RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 24);
				Camera.main.targetTexture = renderTexture;
				// ReadPixels copies from the active render texture, so this must be set before
				// reading. Clearing both afterwards sends the camera back to the screen.
				RenderTexture.active = renderTexture;
				Camera.main.Render();
				
				Texture2D texture = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
				texture.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
				RenderTexture.active = null;
				Camera.main.targetTexture = null;
				Destroy(renderTexture);
				
				byte[] bytes = texture.EncodeToPNG();
				Destroy(texture);
				string filename = GetScreenshotName();
				System.IO.File.WriteAllBytes(filename, bytes);
				this.Log(false, string.Format("Saved Screenshot: {0}", filename)); 
			}
		}
	}
}
