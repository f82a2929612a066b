// Plain stand-in for the app-store billing service (the platform's in-app purchase plugin) behind
// GameStore. No store is reached: every purchase is answered unpaid and a restore finds nothing.
// Only a test's own call to Approve lets a product's purchase be paid; a paid product is then owned.
using System;
using System.Collections.Generic;

public static class Billing {
	static readonly List<string> approved = new List<string>();
	static readonly List<string> owned = new List<string>();

	// Buys productId and answers at once with (productId, paid).
	public static void Purchase(string productId, Action<string, bool> done) {
		bool paid = approved.Contains(productId);
		if (paid && !owned.Contains(productId)) owned.Add(productId);
		done(productId, paid);
	}

	// Answers at once with every product owned.
	public static void RestorePurchases(Action<string[]> done) {
		done(owned.ToArray());
	}

	public static bool IsOwned(string productId) {
		return owned.Contains(productId);
	}

	// For tests only: purchases of productId are paid from now on.
	public static void Approve(string productId) {
		if (!approved.Contains(productId)) approved.Add(productId);
	}

	// For tests only: forgets every approval and every owned product.
	public static void Reset() {
		approved.Clear();
		owned.Clear();
	}
}
