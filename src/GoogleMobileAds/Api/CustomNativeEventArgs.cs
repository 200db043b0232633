/*
 * Event data that carries the reported CustomNativeTemplateAd in nativeAd.
 */
using System;

namespace GoogleMobileAds.Api {
	public class CustomNativeEventArgs : EventArgs { 
		public CustomNativeTemplateAd nativeAd { get; set; }
	}
}
