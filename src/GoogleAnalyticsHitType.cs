/*
 * Enumerates analytics hit kinds, valued from 0 for PAGEVIEW to 8 for SCREENVIEW.
 */
using UnityEngine;

public enum GoogleAnalyticsHitType
{
	PAGEVIEW,
	APPVIEW,
	EVENT,
	TRANSACTION,
	ITEM,
	SOCIAL,
	EXCEPTION,
	TIMING,
	SCREENVIEW,
}
