/*
 * Groups Meta assets in an array along with a localization ID.
 */
using UnityEngine;

public class MetaList : ScriptableObject
{
	public Meta[] allMetas;
	public int localizationID;
}
