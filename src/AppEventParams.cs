/*
 * Pairs an event name with a hashtable of its parameters.
 */
using System.Collections;
using UnityEngine;

public class AppEventParams {
	public string name;
	public Hashtable param;
}
