// Stand-in for the billing (in-app purchase) service. No store stands behind it, so it answers
// unpaid: every purchase fails, unless a test has paid for the product first through Pay. It
// lists no prices and holds no earlier purchases to restore. As a store does, it answers on a
// later frame.
using System;
using System.Collections.Generic;

using UnityEngine;

namespace galrerel
{
	public class BillingManager : ServiceManager<BillingManager, BillingManager.Delegate>
	{
		public interface Delegate
		{
			void OnItemInformationReceived(string moduleIdentifier, string productIdentifier, string price);
			void OnPurchaseSucceeded(string moduleIdentifier, string productIdentifier);
			void OnPurchaseFailed(string moduleIdentifier, string productIdentifier);
			void OnTransactionsRestored(string moduleIdentifier);
		}

		/// <summary>
		/// Hands the waiting answers to the delegates on the frame after they were given.
		/// </summary>
		private class AnswerDelivery : MonoBehaviour
		{
			private void Update()
			{
				BillingManager.Instance.DeliverAnswers();
			}
		}

		private List<string> mPaidProducts = new List<string>();
		private List<Action<Delegate>> mAnswers = new List<Action<Delegate>>();
		private AnswerDelivery mDelivery = null;

		/// <summary>
		/// A test's own call: the next purchase of the product succeeds.
		/// </summary>
		public void Pay(string productIdentifier)
		{
			mPaidProducts.Add(productIdentifier);
		}

		public bool IsRestoreTransactionsAvailable(string moduleIdentifier)
		{
			return false;
		}

		/// <summary>
		/// Each product in the module's backend data ("billingmanager.consumable.item.0", ...) is
		/// answered without a price.
		/// </summary>
		public void RequestItemInformation(string moduleIdentifier)
		{
			foreach (KeyValuePair<string, string> entry in GetModule(moduleIdentifier).BackendData)
			{
				if (entry.Key.StartsWith("billingmanager."))
				{
					string productIdentifier = entry.Value;
					Answer(listener => listener.OnItemInformationReceived(moduleIdentifier, productIdentifier, string.Empty));
				}
			}
		}

		public void RequestPurchase(string productIdentifier, string moduleIdentifier)
		{
			if (mPaidProducts.Remove(productIdentifier))
			{
				Answer(listener => listener.OnPurchaseSucceeded(moduleIdentifier, productIdentifier));
			}
			else
			{
				Answer(listener => listener.OnPurchaseFailed(moduleIdentifier, productIdentifier));
			}
		}

		public void RestoreTransactions(string moduleIdentifier)
		{
			Answer(listener => listener.OnTransactionsRestored(moduleIdentifier));
		}

		private void Answer(Action<Delegate> answer)
		{
			mAnswers.Add(answer);
			if (mDelivery == null)
			{
				mDelivery = new GameObject("BillingManager").AddComponent<AnswerDelivery>();
			}
		}

		private void DeliverAnswers()
		{
			List<Action<Delegate>> answers = mAnswers;
			mAnswers = new List<Action<Delegate>>();
			for (int i = 0; i < answers.Count; ++i)
			{
				for (int j = 0; j < mDelegates.Count; ++j)
				{
					answers[i](mDelegates[j]);
				}
			}
		}
	}
}
