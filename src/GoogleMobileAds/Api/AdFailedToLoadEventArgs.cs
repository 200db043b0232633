/*
 * Event data for a failed ad load, holding the failure text in Message.
 */
using System;

namespace GoogleMobileAds.Api {
	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message { get; set; }
	}
}
