/*
 * Describes a payment: its ids, an optional status, URLs, a message, optional order and execution
 * times, and an item list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace TORVATRA.Unity
{
	public class Payment
	{
		public string paymentId;
		public string appId;
		public string userId;
		public int?   status;
		public string callbackUrl;
		public string finishPageUrl;
		public string transactionUrl;
		public string message;
		public DateTime? orderedTime;
		public DateTime? executedTime;
		public List<PaymentItem> paymentItems = new List<PaymentItem>();
	}
}
