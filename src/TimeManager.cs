/*
 * Gives the device's local date and time through DateTime.Now, not UTC.
 */
using System;

public class TimeManager {
	public static DateTime GetCurrentDateTime(){
		return DateTime.Now;
	}
}
