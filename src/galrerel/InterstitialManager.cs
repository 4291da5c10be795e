using System;
using System.Collections.Generic;

using miberen;

namespace galrerel
{
	/// <summary>
	/// Requests and shows full-screen video ads through the interstitial backends and tells its
	/// delegates when an ad arrived, failed or was watched.
	/// </summary>
	[Plugin]
	public class InterstitialManager : AbstractManager<InterstitialManager, InterstitialConnector, InterstitialManager.Delegate>, INativeMessageReceiver
	{
		public static void RegisterPlugin()
		{
			PluginRegistry.RegisterPlugin(new PluginDescriptor("InterstitialManager", "2.0.0"));
		}

		/// <summary>
		/// False before Init and for an unknown module.
		/// </summary>
		public bool IsInterstitialReady(string moduleIdentifier = null)
		{
			if (IsInitialized)
			{
				InterstitialConnector connector = GetModule(moduleIdentifier);
				if (connector != null)
				{
					return connector.IsInterstitialReady();
				}
			}
			return false;
		}

		/// <summary>
		/// The answer comes later as a received or failed callback.
		/// </summary>
		public void RequestInterstitial(string moduleIdentifier = null)
		{
			if (IsInitialized)
			{
				InterstitialConnector connector = GetModule(moduleIdentifier);
				if (connector != null)
				{
					connector.RequestInterstitial();
				}
			}
		}

		public void ShowInterstitial(string moduleIdentifier = null)
		{
			if (IsInitialized)
			{
				InterstitialConnector connector = GetModule(moduleIdentifier);
				if (connector != null)
				{
					connector.ShowInterstitial();
				}
			}
		}

		protected override InterstitialConnector CreateDummyConnector(string moduleIdentifier)
		{
			return new InterstitialBackendDummy(moduleIdentifier);
		}

		/// <summary>
		/// Received and finished carry the reward as their first argument, in decimal text; plain
		/// interstitials send 0.
		/// </summary>
		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData)
		{
			List<Delegate> delegates = GetDelegates(moduleIdentifier);
			switch ((InterstitialConnector.CallbackMethods)messageIdentifier)
			{
				case InterstitialConnector.CallbackMethods.CALLBACK_INTERSTITIAL_RECEIVED:
				{
					int reward = Convert.ToInt32(messageArguments[0]);
					for (int i = 0, imax = delegates.Count; i < imax; ++i)
					{
						delegates[i].OnInterstitialReceived(moduleIdentifier, reward);
					}
					break;
				}

				case InterstitialConnector.CallbackMethods.CALLBACK_INTERSTITIAL_FAILED:
				{
					for (int i = 0, imax = delegates.Count; i < imax; ++i)
					{
						delegates[i].OnInterstitialFailed(moduleIdentifier);
					}
					break;
				}

				case InterstitialConnector.CallbackMethods.CALLBACK_INTERSTITIAL_FINISHED:
				{
					int reward = Convert.ToInt32(messageArguments[0]);
					for (int i = 0, imax = delegates.Count; i < imax; ++i)
					{
						delegates[i].OnInterstitialFinished(moduleIdentifier, reward);
					}
					break;
				}
			}
		}

		public interface Delegate
		{
			void OnInterstitialReceived(string moduleIdentifier, int reward);

			/// <summary>
			/// The request found no ad.
			/// </summary>
			void OnInterstitialFailed(string moduleIdentifier);

			/// <summary>
			/// The player watched the ad to its end.
			/// </summary>
			void OnInterstitialFinished(string moduleIdentifier, int reward);
		}
	}
}
