/*
 * Declares a Pref subtype with no members; all behavior comes from Pref.
 */
using UnityEngine;

public class ZonePref : Pref
{
}
