// Stand-in for InControl's InputManager: the devices of the joysticks plugged in, as
// UnityEngine.Input reports them (Input.GetJoystickNames, which the host sets). Update attaches a
// device for each new joystick that a profile serves, detaches the devices whose joystick is gone,
// and reads every device's controls. The profiles are found as InControl finds them, among the
// classes of the program: each UnityInputDeviceProfile made with no arguments serves the joysticks
// it names, and the one made from a joystick name (UnityUnknownDeviceProfile) serves the others.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		static List<InputDevice> sDevices = new List<InputDevice>();
		static List<UnityInputDeviceProfile> sProfiles = new List<UnityInputDeviceProfile>();
		static Type sUnknownProfileType;

		public static readonly ReadOnlyCollection<InputDevice> Devices = sDevices.AsReadOnly();

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		// Finds the profiles and attaches the joysticks already plugged in.
		public static void Setup()
		{
			sDevices.Clear();
			sProfiles.Clear();
			sUnknownProfileType = null;

			Assembly standIn = typeof(InputManager).Assembly;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != standIn && !assembly.GetReferencedAssemblies().Any(a => a.Name == standIn.GetName().Name))
				{
					continue;
				}
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsAbstract || !type.IsSubclassOf(typeof(UnityInputDeviceProfile)))
					{
						continue;
					}
					if (type.GetConstructor(Type.EmptyTypes) != null)
					{
						sProfiles.Add((UnityInputDeviceProfile)Activator.CreateInstance(type));
					}
					else if (type.GetConstructor(new Type[] { typeof(string) }) != null)
					{
						sUnknownProfileType = type;
					}
				}
			}

			Update();
		}

		public static void Update()
		{
			// Unity keeps an unplugged joystick's number, with an empty name.
			string[] joystickNames = Input.GetJoystickNames();

			for (int i = sDevices.Count - 1; i >= 0; i--)
			{
				InputDevice device = sDevices[i];
				if (device.mJoystickNumber > joystickNames.Length || joystickNames[device.mJoystickNumber - 1] != device.mJoystickName)
				{
					sDevices.RemoveAt(i);
					if (OnDeviceDetached != null)
					{
						OnDeviceDetached(device);
					}
				}
			}

			for (int i = 0; i < joystickNames.Length; i++)
			{
				string joystickName = joystickNames[i];
				if (joystickName == string.Empty || sDevices.Any(d => d.mJoystickNumber == i + 1))
				{
					continue;
				}
				UnityInputDeviceProfile profile = sProfiles.FirstOrDefault(p => p.IsKnown && p.JoystickNames.Contains(joystickName));
				if (profile == null && sUnknownProfileType != null)
				{
					profile = (UnityInputDeviceProfile)Activator.CreateInstance(sUnknownProfileType, joystickName);
				}
				if (profile == null)
				{
					continue;
				}
				InputDevice device = new InputDevice(profile, i + 1, joystickName);
				sDevices.Add(device);
				if (OnDeviceAttached != null)
				{
					OnDeviceAttached(device);
				}
			}

			foreach (InputDevice device in sDevices)
			{
				device.Update();
			}
		}
	}
}
