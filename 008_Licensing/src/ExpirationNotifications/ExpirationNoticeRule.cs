// Own code (missing from the first commit): which expiry notice ExpirationNotifier shows for an expiry
// date. The notifier holds the three notices but nothing in the first commit picks one; the rule follows
// the notifier's own flags: a trial gets the "trial expires in N days" notice with the days left, a
// subscription that has ended gets the "expired" notice, and one that ends within two weeks
// (SubscriptionExpiredInTwoWeeksShowed) gets the "expiring" notice. Each notice still shows at most
// once, as the notifier records.
using System;

namespace ExpirationNotifications
{
	internal enum ExpirationNotice
	{
		None,
		SubscriptionExpiring,
		SubscriptionExpired,
		TrialExpiring,
	}

	internal static class ExpirationNoticeRule
	{
		internal static readonly TimeSpan ExpiringWindow = TimeSpan.FromDays(14);

		internal static ExpirationNotice Choose(DateTime expiresAt, bool isTrial, DateTime now)
		{
			if (isTrial)
			{
				return ExpirationNotice.TrialExpiring;
			}
			if (expiresAt <= now)
			{
				return ExpirationNotice.SubscriptionExpired;
			}
			if (expiresAt - now <= ExpiringWindow)
			{
				return ExpirationNotice.SubscriptionExpiring;
			}
			return ExpirationNotice.None;
		}

		/// <summary>
		/// Whole days left until the expiry date (0 once it has passed).
		/// </summary>
		internal static int DaysLeft(DateTime expiresAt, DateTime now)
		{
			double days = Math.Ceiling((expiresAt - now).TotalDays);
			return days < 0 ? 0 : (int)days;
		}

		/// <summary>
		/// Shows the notice the rule picks through the notifier (which must be initialized with the
		/// product); returns the notice picked.
		/// </summary>
		internal static ExpirationNotice Notify(ExpirationNotifier notifier, DateTime expiresAt, bool isTrial, DateTime now)
		{
			if (notifier == null)
			{
				throw new ArgumentNullException("notifier");
			}
			ExpirationNotice notice = Choose(expiresAt, isTrial, now);
			switch (notice)
			{
				case ExpirationNotice.TrialExpiring:
					notifier.ShowTrialExpiredNotice(DaysLeft(expiresAt, now));
					break;
				case ExpirationNotice.SubscriptionExpired:
					notifier.ShowSubscriptionExpiredNotice();
					break;
				case ExpirationNotice.SubscriptionExpiring:
					notifier.ShowSubscriptionExpiringNotice();
					break;
			}
			return notice;
		}
	}
}
