/*
 * Gathers every Meta from the category's lists into one list, sorts it by GetOrder from high to
 * low and writes the result back into the arrays in sequence, so items can move between lists.
 * InitCurrentMetaList must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetaCategory : ScriptableObject
{
	public int ID;

	public enum Collection {Hats = 0, Kigurumis = 1, Jobs = 3, Food = 2, Civilizations = 4, Special = 5};	
	public Collection collection;
	public MetaList[] allMetaLists;


	List<Meta> currentCategoryMeta = new List<Meta>();
	int currentCategoryMetaIndex;
	public void InitCurrentMetaList()
	{
		currentCategoryMeta.Clear();

		for(int i = 0; i < allMetaLists.Length; i++)
		{
			currentCategoryMeta.AddRange(allMetaLists[i].allMetas);
		}
	}

	public void OrderMeta()
	{
		// This is an insertion sort. Item j is removed and placed before the first earlier item
		// with a lower order, or put back at j, so equal orders keep their sequence.
		for(int j = 0; j < currentCategoryMeta.Count; j++)
		{
			int it = 0;
			bool inserted = false;
			Meta meta = currentCategoryMeta[j];
			currentCategoryMeta.RemoveAt(j);
			for(it = 0; it < j && !inserted; it++)
			{
				if(meta.GetOrder() > currentCategoryMeta[it].GetOrder())
				{
					inserted = true;
					currentCategoryMeta.Insert(it, meta);
				}
			}
			if(!inserted)
			{
				currentCategoryMeta.Insert(j, meta);
			}
		}
		currentCategoryMetaIndex = 0;

		// The array sizes must be unchanged since InitCurrentMetaList for the indexes to line up.
		for(int i = 0; i < allMetaLists.Length; i++)
		{
			for(int j = 0; j < allMetaLists[i].allMetas.Length; j++)
			{
				allMetaLists[i].allMetas[j] = currentCategoryMeta[currentCategoryMetaIndex];
				currentCategoryMetaIndex++;
			}
		}
	}
}
