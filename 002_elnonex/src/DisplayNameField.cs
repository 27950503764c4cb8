/*
 * Serializable holder of a Failures array, which stays null unless assigned.
 */
using System;

[Serializable]
public class DisplayNameField
{
	public Failures[] failures;
}
