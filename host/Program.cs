// The start: does the engine's part of running the game (see README). It loads the game's scenes
// (Scenes), runs frames, prints the game's log and turns the commands read from standard input,
// one a line, into the device's input. Coordinates are screen pixels from the bottom-left corner.
using System;
using System.Collections.Generic;
using System.Globalization;
using DarkTonic.MasterAudio;
using UnityEngine;

public static class Program
{
	// The pad's buttons by the names the commands give them (stubs/InControl).
	static readonly string[] kPadButtons = { "A", "B", "X", "Y", "LB", "RB", "", "", "LS", "RS" };
	// The pad's sticks and their first axis: the second is the next one.
	static readonly string[] kPadSticks = { "left", "", "", "right", "", "dpad", "", "", "triggers" };

	public static void Main(string[] args)
	{
		Scenes.Start();
		string line;
		while (!EngineLoop.hasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int heard = MasterAudio.PlayedSounds.Count;
			try
			{
				Run(words);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("bad command: " + line);
			}
			PrintSounds(heard);
		}
		// quit, the end of input, or the game quitting itself.
		Scenes.Quit();
	}

	// What the player heard during the command: the sounds played from the given one on (the
	// sound group, and the variation where it has another name), at their volume.
	static void PrintSounds(int from)
	{
		List<string> sounds = new List<string>();
		for (int i = from; i < MasterAudio.PlayedSounds.Count; i++)
		{
			SoundGroupVariation sound = MasterAudio.PlayedSounds[i];
			string name = sound.name != sound.soundGroup ? sound.soundGroup + "/" + sound.name : sound.soundGroup;
			sounds.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00}", name, sound.volume));
		}
		if (sounds.Count > 0)
		{
			Console.WriteLine("sounds: " + string.Join(", ", sounds));
		}
	}

	static void Run(string[] words)
	{
		switch (words.Length > 0 ? words[0] : string.Empty)
		{
		case "frames":
			EngineLoop.RunFrames(Int(words, 1));
			Console.WriteLine(Scenes.Status());
			break;
		case "tap":
			Touch(Position(words, 1), Position(words, 1), 0);
			break;
		case "hold":
			Touch(Position(words, 1), Position(words, 1), Int(words, 3));
			break;
		case "drag":
			Touch(Position(words, 1), Position(words, 3), Int(words, 5));
			break;
		case "shake":
			Shake(words);
			break;
		case "key":
			Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			EngineLoop.RunFrames(2);
			break;
		case "pad":
			Pad(words);
			break;
		case "look":
			Console.WriteLine(Scenes.Look());
			break;
		case "":
			break;
		default:
			Console.WriteLine("unknown command: " + words[0]);
			break;
		}
	}

	// A finger goes down at from, stays for the frames (moving to to over them) and lifts.
	static void Touch(Vector2 from, Vector2 to, int frames)
	{
		Input.BeginTouch(0, from);
		EngineLoop.RunFrame();
		for (int i = 1; i <= frames; i++)
		{
			if (from != to)
			{
				Input.MoveTouch(0, Vector2.Lerp(from, to, (float)i / frames));
			}
			EngineLoop.RunFrame();
		}
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	// shake X Y DX DY N: a finger touches X Y, moves by DX DY and back again N times, two frames a
	// stroke, and lifts.
	static void Shake(string[] words)
	{
		Vector2 from = Position(words, 1);
		Vector2 to = from + Position(words, 3);
		Input.BeginTouch(0, from);
		EngineLoop.RunFrame();
		for (int i = 0; i < 2 * Int(words, 5); i++)
		{
			Input.MoveTouch(0, Vector2.Lerp(from, to, 0.5f));
			EngineLoop.RunFrame();
			Input.MoveTouch(0, i % 2 == 0 ? to : from);
			EngineLoop.RunFrame();
		}
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}

	// pad plug | pad BUTTON | pad BUTTON 1 (held down until pad BUTTON 0) | pad STICK X Y (the
	// stick stays there until set back to 0 0).
	static void Pad(string[] words)
	{
		int button = Array.FindIndex(kPadButtons, b => b.Equals(words[1], StringComparison.OrdinalIgnoreCase));
		int axis = Array.IndexOf(kPadSticks, words[1].ToLowerInvariant());
		if (words[1] == "plug")
		{
			Input.SetJoystick(1, "Xbox 360 Controller");
			EngineLoop.RunFrame();
		}
		else if (button >= 0 && words.Length > 2)
		{
			Input.SetJoystickButton(1, button, Int(words, 2) != 0);
			EngineLoop.RunFrame();
		}
		else if (button >= 0)
		{
			Input.SetJoystickButton(1, button, true);
			EngineLoop.RunFrame();
			Input.SetJoystickButton(1, button, false);
			EngineLoop.RunFrame();
		}
		else if (axis >= 0)
		{
			Input.SetJoystickAxis(1, axis, Float(words, 2));
			Input.SetJoystickAxis(1, axis + 1, Float(words, 3));
			EngineLoop.RunFrame();
		}
		else
		{
			Console.WriteLine("unknown pad input: " + words[1]);
		}
	}

	static Vector2 Position(string[] words, int index)
	{
		return new Vector2(Float(words, index), Float(words, index + 1));
	}

	static int Int(string[] words, int index)
	{
		return int.Parse(words[index], CultureInfo.InvariantCulture);
	}

	static float Float(string[] words, int index)
	{
		return float.Parse(words[index], CultureInfo.InvariantCulture);
	}
}
