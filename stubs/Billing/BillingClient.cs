// Stand-in for the store's billing service (in-app purchases, restore, the game's store page).
// Every purchase answers unpaid (cancelled) unless a test's own call sets AnswersPaid; restore
// gives back only the products paid for through this stand-in in this run, so none by default.
// It logs what it is asked.
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class BillingClient
    {
        /// <summary>False: every purchase is cancelled. Only a test sets it, for its own purchases.</summary>
        public static bool AnswersPaid;

        /// <summary>Every product asked for, paid or not, in order.</summary>
        public static readonly List<string> Asked = new List<string>();
        /// <summary>The products paid for (what a restore gives back).</summary>
        public static readonly List<string> Paid = new List<string>();

        public static void Purchase(string productId, Action<bool> onDone)
        {
            Asked.Add(productId);
            if (AnswersPaid) Paid.Add(productId);
            UnityEngine.Debug.Log("billing: " + productId + (AnswersPaid ? " paid" : " unpaid (cancelled)"));
            onDone(AnswersPaid);
        }

        public static void Restore(Action<string[]> onDone)
        {
            UnityEngine.Debug.Log("billing: restore finds " + Paid.Count);
            onDone(Paid.ToArray());
        }

        public static void OpenStorePage(bool review)
        {
            UnityEngine.Debug.Log("billing: store page opened (" + (review ? "review" : "page") + ")");
        }
    }
}
